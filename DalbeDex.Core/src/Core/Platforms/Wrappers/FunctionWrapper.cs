/*
 * Exposes one platform module method to Lua: Register hands the module instance, the method and
 * the computed Name to LuaExportFunctionWrapper.
 */
using System.Reflection;

using NLua;

using DalbeDex.Core.Luas;
using DalbeDex.Reflection.Attributes;

namespace DalbeDex.Core.Platforms.Wrappers {
    // ---
    public class FunctionWrapper : MemberWrapper<MethodInfo, PlatformFunctionAttribute> {
        // ---
        public FunctionWrapper( ModuleWrapper owner, MethodInfo member ) : base( owner, member ) {
        }

        // ---
        public override void Register( Lua lua ) {
            LuaExportFunctionWrapper.Register( lua, Owner.Module, Member, Name );
        }
    }
}
