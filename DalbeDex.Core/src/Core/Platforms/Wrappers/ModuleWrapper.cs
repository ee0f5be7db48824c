/*
 * Exposes one platform module to a Lua state. The constructor works out the name prefix once from
 * the module's runtime class name. Register then reflects over that type and gives each marked
 * constant field, constant property and function its own wrapper, which registers it under the
 * attribute's name or this prefix plus the member name.
 */
using System.Linq;
using System.Reflection;

using NLua;

using DalbeDex.Reflection;
using DalbeDex.Reflection.Attributes;

namespace DalbeDex.Core.Platforms.Wrappers {
    // ---
    public class ModuleWrapper {
        private const string MODULE = "Module";
        private const string SP = "SP";

        // ---
        public ModuleWrapper( DalbeDex.Platforms.PlatformModule module ) {
            Module = module;
            Prefix = GetPrefix();
        }

        public DalbeDex.Platforms.PlatformModule Module { get; }

        /// <summary>
        /// The class name without "Module", upper-cased, with "_" after a leading "SP" and at the
        /// end: CoreModule gives CORE_, SPModule SP_, SPFSModule SP_FS_.
        /// </summary>
        public string Prefix { get; }

        // ---
        private string GetPrefix() {
            var name = Module.GetType().Name;
            // SwTimerModule becomes SwTimer; a class named just Module becomes empty, which gives
            // the prefix "_".
            if( name.EndsWith( MODULE ) ) {
                name = name.Substring( 0, name.Length - MODULE.Length );
            }
            // The length check keeps a bare "SP" from becoming "SP__". Only an upper-case "SP"
            // matches, so SPFS becomes SP_FS, while SPModule, left as SP, ends as SP_.
            if( name.StartsWith( SP ) && name.Length > SP.Length ) {
                name = SP + "_" + name.Substring( SP.Length );
            }
            return name.ToUpper() + "_";
        }

        // ---
        public void Register( Lua lua ) {
            // FlattenHierarchy adds the public static members of base classes; public instance
            // members of base classes are returned without it.
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance | BindingFlags.FlattenHierarchy;
            var type = Module.GetType();

            // Constants first, then functions, each in the order their attributes give.
            foreach( var field in type.GetFields( flags ).Where( f => f.GetAttribute<PlatformConstAttribute>() != null ).OrderBy( f => f.GetAttribute<PlatformConstAttribute>().Order ) ) {
                new ConstWrapper( this, field ).Register( lua );
            }
            foreach( var property in type.GetProperties( flags ).Where( p => p.GetAttribute<PlatformConstAttribute>() != null ).OrderBy( p => p.GetAttribute<PlatformConstAttribute>().Order ) ) {
                new ConstPropertyWrapper( this, property ).Register( lua );
            }
            foreach( var method in type.GetMethods( flags ).Where( m => m.GetAttribute<PlatformFunctionAttribute>() != null ).OrderBy( m => m.GetAttribute<PlatformFunctionAttribute>().Order ) ) {
                new FunctionWrapper( this, method ).Register( lua );
            }
        }
    }
}
