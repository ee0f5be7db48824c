using System.Reflection;

using NLua;

using DalbeDex.Reflection;
using DalbeDex.Reflection.Attributes;

namespace DalbeDex.Core.Platforms.Wrappers {
    // ---
    public abstract class MemberWrapper<TMember, TAttribute> where TMember : MemberInfo where TAttribute : PlatformAttribute {
        // ---
        public MemberWrapper( ModuleWrapper owner, TMember member ) {
            Owner = owner;
            Member = member;
            Attribute = member.GetAttribute<TAttribute>();
        }

        public ModuleWrapper Owner { get; }

        public TMember Member { get; }

        public TAttribute Attribute { get; }

        public string Name => GetName();

        // ---
        protected virtual string GetName() {
            // The attribute's Lua name is used as given; otherwise the module's prefix goes
            // before the member name, so SwTimerModule.Add is SWTIMER_Add.
            return Attribute.Lua ?? Owner.Prefix + Member.Name;
        }

        // ---
        public abstract void Register( Lua lua );
    }
}
