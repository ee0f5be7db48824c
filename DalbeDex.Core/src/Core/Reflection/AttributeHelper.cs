/*
 * Extension methods that read custom attributes from members, types and assemblies. The plural
 * forms always return a list, which is empty for a null target or when nothing matches, so callers
 * can enumerate without null checks. The singular forms return the first match, or null.
 * GetMembersByAttr builds on GetAttribute to pick out the public members of a type that carry a
 * given attribute.
 */
using DalbeDex.Core.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace DalbeDex.Core.Reflection
{
    /// <summary>
    /// Provides convenience methods for getting attributes.
    /// </summary>
    public static class AttributeHelper
    {
        public static IEnumerable<T> GetAttributes<T>(this MemberInfo memberInfo) where T : Attribute
        {
            var attributes = new List<T>();
            if (memberInfo != null)
            {
                // inherit is true, so attributes declared on base-class versions of the member can
                // be included.
                object[] customAttributes = memberInfo.GetCustomAttributes(typeof(T), true);
                if (!customAttributes.IsNullOrEmpty())
                    attributes.AddRange(customAttributes.Cast<T>());
            }
            return attributes;
        }

        public static T GetAttribute<T>(this MemberInfo propertyInfo) where T : Attribute
        {
            // When several attributes match, the one returned depends on the order in which
            // reflection lists them.
            return propertyInfo.GetAttributes<T>().FirstOrDefault();
        }

        public static IEnumerable<T> GetAttributes<T>(this Type type) where T : Attribute
        {
            var attributes = new List<T>();
            if (type != null)
            {
                object[] customAttributes = type.GetCustomAttributes(typeof(T), true);
                if (!customAttributes.IsNullOrEmpty())
                    attributes.AddRange(customAttributes.Cast<T>());
            }
            return attributes;
        }

        public static T GetAttribute<T>(this Type type) where T : Attribute
        {            
            return type.GetAttributes<T>().FirstOrDefault();
        }

        public static IEnumerable<T> GetAttributes<T>(this Assembly assembly) where T : Attribute
        {
            var attributes = new List<T>();
            if (assembly != null)
            {
                object[] customAttributes = assembly.GetCustomAttributes(typeof(T), true);
                if (!customAttributes.IsNullOrEmpty())
                    attributes.AddRange(customAttributes.Cast<T>());
            }
            return attributes;
        }

        public static T GetAttribute<T>(this Assembly type) where T : Attribute
        {
            return type.GetAttributes<T>().FirstOrDefault();
        }

        public static MemberInfo[] GetMembersByAttr<T>(this Type type, BindingFlags flags) where T : Attribute
        {
            // Public and FlattenHierarchy are always added. The caller must supply Instance,
            // Static or both, or GetMembers returns nothing. With Static, inherited public static
            // members such as CoreModule's RESULT_OK field are included.
            return type.GetMembers(BindingFlags.Public | BindingFlags.FlattenHierarchy | flags)
                    .Where(m => m.GetAttribute<T>() != null)
                    .ToArray();
        }
    }
}
