/*
 * Exposes a property of the owner's module instance to Lua as a constant. The name is upper-cased,
 * and the value is read from Owner.Module when Register runs and is assigned under that name in
 * the Lua state.
 */
using System.Reflection;

using NLua;

using DalbeDex.Reflection.Attributes;

namespace DalbeDex.Core.Platforms.Wrappers {
    // ---
    public class ConstPropertyWrapper : MemberWrapper<PropertyInfo, PlatformConstAttribute> {
        // ---
        public ConstPropertyWrapper( ModuleWrapper owner, PropertyInfo member ) : base( owner, member ) {
        }

        // ---
        protected override string GetName() {
            return base.GetName().ToUpper();
        }

        // ---
        public override void Register( Lua lua ) {
            lua[Name] = Member.GetValue( Owner.Module );
        }
    }
}
