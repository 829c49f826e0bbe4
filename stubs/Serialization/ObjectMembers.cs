// Part of the GameDevWare.Serialization stand-in: the members that MsgPackReader/MsgPackWriter map by name,
// the public instance fields and the public properties that can be both read and set.
using System;
using System.Linq;
using System.Reflection;

namespace GameDevWare.Serialization.MessagePack
{
    internal static class ObjectMembers
    {
        public static MemberInfo[] Of(Type type)
        {
            return type.GetFields(BindingFlags.Public | BindingFlags.Instance)
                .Cast<MemberInfo>()
                .Concat(type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .Where(p => p.CanRead && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0))
                .ToArray();
        }

        public static Type TypeOf(MemberInfo member)
        {
            return member is FieldInfo field ? field.FieldType : ((PropertyInfo)member).PropertyType;
        }

        public static object Get(MemberInfo member, object target)
        {
            return member is FieldInfo field ? field.GetValue(target) : ((PropertyInfo)member).GetValue(target);
        }

        public static void Set(MemberInfo member, object target, object value)
        {
            if (member is FieldInfo field)
            {
                field.SetValue(target, value);
            }
            else
            {
                ((PropertyInfo)member).SetValue(target, value);
            }
        }
    }
}
