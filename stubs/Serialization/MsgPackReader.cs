// Stand-in for GameDevWare.Serialization's MsgPackReader: reads the MessagePack values of one frame, one
// value per call (the callers read id, name, time and then the payload). The stream's bytes are taken
// up to its end when the reader is made, so give it one frame (the callers use a MemoryStream).
// The bytes are decoded by the MessagePack package; here only values are mapped to objects:
// a map fills a class's public fields (and settable properties) by name, unknown names are skipped;
// untyped, a map is an IndexedDictionary<string, object>, an array a List<object>, an integer an int
// (a long when it does not fit), a float a double.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using MessagePack;

namespace GameDevWare.Serialization.MessagePack
{
    public class MsgPackReader
    {
        private readonly byte[] _data;
        private int _position;

        // MessagePack is big-endian by its specification, whatever endianness is given.
        public MsgPackReader(Stream stream, SerializationContext context, Endianness endianness)
        {
            var buffer = new MemoryStream();
            stream.CopyTo(buffer);
            _data = buffer.ToArray();
        }

        public int ReadInt32(bool nextToken = true)
        {
            return (int)ReadValue(typeof(int), nextToken);
        }

        public long ReadInt64(bool nextToken = true)
        {
            return (long)ReadValue(typeof(long), nextToken);
        }

        public string ReadString(bool nextToken = true)
        {
            return (string)ReadValue(typeof(string), nextToken);
        }

        // With nextToken false the value is read but stays the next one.
        public object ReadValue(Type type, bool nextToken = true)
        {
            var reader = new MessagePackReader(new ReadOnlyMemory<byte>(_data, _position, _data.Length - _position));
            var value = Read(ref reader, type);
            if (nextToken)
            {
                _position += (int)reader.Consumed;
            }
            return value;
        }

        private static object Read(ref MessagePackReader reader, Type type)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(object))
            {
                return ReadUntyped(ref reader);
            }
            if (type == typeof(string) || type.IsPrimitive || type == typeof(decimal))
            {
                return Convert.ChangeType(ReadUntyped(ref reader), type, CultureInfo.InvariantCulture);
            }
            if (type.IsEnum)
            {
                var value = ReadUntyped(ref reader);
                return value is string name ? Enum.Parse(type, name) : Enum.ToObject(type, value);
            }
            if (type.IsArray)
            {
                var array = Array.CreateInstance(type.GetElementType(), reader.ReadArrayHeader());
                for (int i = 0; i < array.Length; i++)
                {
                    array.SetValue(Read(ref reader, type.GetElementType()), i);
                }
                return array;
            }
            if (typeof(IDictionary).IsAssignableFrom(type))
            {
                var map = (IDictionary)Activator.CreateInstance(type);
                var types = type.IsGenericType ? type.GetGenericArguments() : new[] { typeof(object), typeof(object) };
                for (int count = reader.ReadMapHeader(); count > 0; count--)
                {
                    var key = Read(ref reader, types[0]);
                    map[key] = Read(ref reader, types[1]);
                }
                return map;
            }
            if (typeof(IList).IsAssignableFrom(type))
            {
                var list = (IList)Activator.CreateInstance(type);
                var itemType = type.IsGenericType ? type.GetGenericArguments()[0] : typeof(object);
                for (int count = reader.ReadArrayHeader(); count > 0; count--)
                {
                    list.Add(Read(ref reader, itemType));
                }
                return list;
            }

            var target = Activator.CreateInstance(type);
            var members = ObjectMembers.Of(type);
            for (int count = reader.ReadMapHeader(); count > 0; count--)
            {
                var name = reader.ReadString();
                var member = Array.Find(members, m => m.Name == name);
                if (member == null)
                {
                    reader.Skip();
                }
                else
                {
                    ObjectMembers.Set(member, target, Read(ref reader, ObjectMembers.TypeOf(member)));
                }
            }
            return target;
        }

        private static object ReadUntyped(ref MessagePackReader reader)
        {
            switch (reader.NextMessagePackType)
            {
                case MessagePackType.Nil:
                    reader.ReadNil();
                    return null;
                case MessagePackType.Boolean:
                    return reader.ReadBoolean();
                case MessagePackType.Integer:
                    var number = reader.ReadInt64();
                    return number >= int.MinValue && number <= int.MaxValue ? (object)(int)number : number;
                case MessagePackType.Float:
                    return reader.ReadDouble();
                case MessagePackType.String:
                    return reader.ReadString();
                case MessagePackType.Array:
                    return Read(ref reader, typeof(List<object>));
                case MessagePackType.Map:
                    return Read(ref reader, typeof(IndexedDictionary<string, object>));
                default:
                    throw new NotSupportedException("MessagePack " + reader.NextMessagePackType + " values are not read");
            }
        }
    }
}
