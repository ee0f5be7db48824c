/*
 * Data-free marker placed on PlatformSettingsModule's LuaEvent property, PropertyChanged.
 */
using System;

namespace DalbeDex.Core.Reflection.Attributes
{
    public class PlatformEventAttribute : Attribute
    {
        public PlatformEventAttribute() : base()
        {

        }
    }
}
