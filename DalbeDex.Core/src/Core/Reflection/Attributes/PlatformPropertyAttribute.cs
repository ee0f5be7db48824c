/*
 * Marks module properties; Getter and Setter default to true and can be switched off, as with
 * Setter = false.
 */
using System;

namespace DalbeDex.Core.Reflection.Attributes
{
    public class PlatformPropertyAttribute : Attribute
    {
        public PlatformPropertyAttribute() : base()
        {
            Getter = true;
            Setter = true;
        }

        public bool Getter { get; set; }
        public bool Setter { get; set; }
    }
}
