/*
 * Marks a platform module, ordered by an explicit value or by its attribute's source line.
 */
using System.Runtime.CompilerServices;

namespace DalbeDex.Reflection.Attributes
{
    public class PlatformModuleAttribute : PlatformAttribute
    {
        public PlatformModuleAttribute([CallerLineNumber] int order = 0) : base(order)
        {
        }
    }
}
