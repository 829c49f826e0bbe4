// Stand-in for GameDevWare.Serialization's MsgPackWriter: writes values one after another to a stream as
// MessagePack. The bytes are made by the MessagePack package; here only objects are mapped to values:
// a class becomes a map of its public fields (and settable properties) by name, a dictionary a map,
// a list or array an array, an enum its name, null nil.
using System;
using System.Buffers;
using System.Collections;
using System.Globalization;
using System.IO;
using MessagePack;

namespace GameDevWare.Serialization.MessagePack
{
    public class MsgPackWriter
    {
        private readonly Stream _stream;

        public MsgPackWriter(Stream stream, SerializationContext context)
        {
            _stream = stream;
        }

        public void Write(int value)
        {
            WriteValue(value, typeof(int));
        }

        public void Write(long value)
        {
            WriteValue(value, typeof(long));
        }

        public void Write(string value)
        {
            WriteValue(value, typeof(string));
        }

        // The value's own type decides the encoding; type is the declared one the callers pass.
        public void WriteValue(object value, Type type)
        {
            var buffer = new ArrayBufferWriter<byte>();
            var writer = new MessagePackWriter(buffer);
            Write(ref writer, value);
            writer.Flush();
            _stream.Write(buffer.WrittenSpan);
        }

        private static void Write(ref MessagePackWriter writer, object value)
        {
            switch (value)
            {
                case null:
                    writer.WriteNil();
                    return;
                case string text:
                    writer.Write(text);
                    return;
                case bool flag:
                    writer.Write(flag);
                    return;
                case Enum item:
                    writer.Write(item.ToString());
                    return;
                case float or double or decimal:
                    writer.Write(Convert.ToDouble(value, CultureInfo.InvariantCulture));
                    return;
                case ulong number:
                    writer.Write(number);
                    return;
                case IConvertible number when value.GetType().IsPrimitive:
                    writer.Write(number.ToInt64(CultureInfo.InvariantCulture));
                    return;
                case IDictionary map:
                    writer.WriteMapHeader(map.Count);
                    foreach (DictionaryEntry entry in map)
                    {
                        Write(ref writer, entry.Key);
                        Write(ref writer, entry.Value);
                    }
                    return;
                case IList list:
                    writer.WriteArrayHeader(list.Count);
                    foreach (var item in list)
                    {
                        Write(ref writer, item);
                    }
                    return;
            }

            var members = ObjectMembers.Of(value.GetType());
            writer.WriteMapHeader(members.Length);
            foreach (var member in members)
            {
                writer.Write(member.Name);
                Write(ref writer, ObjectMembers.Get(member, value));
            }
        }
    }
}
