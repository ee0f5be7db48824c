/*
 * Data-free marker, placed in these modules on static constant fields.
 */
using System;

namespace DalbeDex.Core.Reflection.Attributes
{
    public class PlatformConstAttribute : Attribute
    {
        public PlatformConstAttribute() : base()
        {
        }
    }
}
