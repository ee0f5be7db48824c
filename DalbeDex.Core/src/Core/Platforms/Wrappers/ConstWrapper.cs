/*
 * Exposes a field to Lua as a constant under its upper-cased name. GetValue(null) reads the field
 * with no instance, so only static fields can be registered this way.
 */
using System.Reflection;

using NLua;

using DalbeDex.Reflection.Attributes;

namespace DalbeDex.Core.Platforms.Wrappers {
    // ---
    public class ConstWrapper : MemberWrapper<FieldInfo, PlatformConstAttribute> {
        // ---
        public ConstWrapper( ModuleWrapper owner, FieldInfo member ) : base( owner, member ) {
        }

        // ---
        protected override string GetName() {
            return base.GetName().ToUpper();
        }

        // ---
        public override void Register( Lua lua ) {
            lua[Name] = Member.GetValue( null );
        }
    }
}
