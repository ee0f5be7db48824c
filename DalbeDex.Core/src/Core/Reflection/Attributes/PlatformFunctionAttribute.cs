/*
 * Data-free marker placed on the module methods that scripts can call.
 */
using System;

namespace DalbeDex.Core.Reflection.Attributes
{
    public class PlatformFunctionAttribute : Attribute
    {
        public PlatformFunctionAttribute() : base()
        {

        }
    }
}
