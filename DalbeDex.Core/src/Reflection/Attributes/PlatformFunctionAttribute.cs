/*
 * Marks a platform function, ordered by an explicit value or by the attribute's source line. Type
 * defaults to Custom, and SwitchName and SwitchValue stay unset unless given.
 */
using System;
using System.Runtime.CompilerServices;
using DalbeDex.Core.Platforms.Attributes;

namespace DalbeDex.Reflection.Attributes
{
    public class PlatformFunctionAttribute : PlatformAttribute
    {
        public PlatformFunctionAttribute([CallerLineNumber] int order = 0) : base(order)
        {
            Type = PlatformFunctionType.Custom;
        }

        public PlatformFunctionType Type { get; set; }
        public string SwitchName { get; set; }
        public object SwitchValue { get; set; }
    }
}
