/*
 * Attribute with Getter and Setter flags, both true unless the usage sets them false.
 */
using System;

namespace DalbeDex.Reflection.Attributes
{
    public class PlatformPropertyAttribute : Attribute
    {
        public PlatformPropertyAttribute()
        {
            Getter = true;
            Setter = true;
        }

        public bool Getter { get; set; }

        public bool Setter { get; set; }
    }
}
