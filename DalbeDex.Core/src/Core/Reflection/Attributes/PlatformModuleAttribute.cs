/*
 * Data-free marker placed on module classes derived from PlatformModule.
 */
using System;

namespace DalbeDex.Core.Reflection.Attributes
{
    public class PlatformModuleAttribute : Attribute
    {
        public PlatformModuleAttribute() :base()
        {

        }
    }
}
