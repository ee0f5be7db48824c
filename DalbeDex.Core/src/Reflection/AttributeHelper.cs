/*
 * Extension methods that read custom attributes of one type from members, types and assemblies as
 * typed lists. The single forms return the first match, or null when there is none. A null member,
 * type or assembly yields an empty list instead of throwing, and lookups ask reflection to include
 * inherited attributes. GetMembersByAttr narrows a type's public members to those carrying the
 * attribute.
 */
using DalbeDex.Core.Utils;
using DalbeDex.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace DalbeDex.Reflection
{
    public static class AttributeHelper
    {
        public static IEnumerable<T> GetAttributes<T>(this MemberInfo memberInfo) where T : Attribute
        {
            List<T> attrs = new List<T>();
            if (memberInfo != null)
            {
                // Filtering by typeof(T) means every returned element is a T, which is what lets
                // Cast<T> succeed.
                object[] v = memberInfo.GetCustomAttributes(typeof(T), true);
                if (!v.IsNullOrEmpty())
                {
                    attrs.AddRange(v.Cast<T>());
                }
            }
            return attrs;
        }

        public static T GetAttribute<T>(this MemberInfo propertyInfo) where T : Attribute
        {
            // FirstOrDefault gives null when there are no matches, and the first in reflection's
            // order when there are several.
            return GetAttributes<T>(propertyInfo).FirstOrDefault();
        }

        public static IEnumerable<T> GetAttributes<T>(this Type type) where T : Attribute
        {
            List<T> attrs = new List<T>();
            if (type != null)
            {
                object[] v = type.GetCustomAttributes(typeof(T), true);
                if (!v.IsNullOrEmpty())
                {
                    attrs.AddRange(v.Cast<T>());
                }
            }
            return attrs;
        }

        public static T GetAttribute<T>(this Type type) where T : Attribute
        {
            return GetAttributes<T>(type).FirstOrDefault();
        }

        public static IEnumerable<T> GetAttributes<T>(this Assembly assembly) where T : Attribute
        {
            List<T> attrs = new List<T>();
            if (assembly != null)
            {
                object[] v = assembly.GetCustomAttributes(typeof(T), true);
                if (!v.IsNullOrEmpty())
                {
                    attrs.AddRange(v.Cast<T>());
                }
            }
            return attrs;
        }

        public static T GetAttribute<T>(this Assembly type) where T : Attribute
        {
            return GetAttributes<T>(type).FirstOrDefault();
        }

        /// <summary>
        /// The underlying type of a Nullable type, else null.
        /// </summary>
        public static Type GetNullableType(this Type type)
        {
            // For example, typeof(int?) gives typeof(int), and typeof(int) gives null.
            return Nullable.GetUnderlyingType(type);
        }

        public static MemberInfo[] GetMembersByAttr<T>(this Type type, BindingFlags flags) where T : Attribute
        {
            // GetMembers returns nothing unless flags include Instance or Static. FlattenHierarchy
            // adds only the public static members of base types.
            return type.GetMembers(BindingFlags.Public | BindingFlags.FlattenHierarchy | flags).Where(m => m.GetAttribute<T>() != null).ToArray();
        }
    }
}
