/*
 * Marks a platform constant, ordered by an explicit value or by its attribute's source line.
 */
using System.Runtime.CompilerServices;

namespace DalbeDex.Reflection.Attributes
{
    public class PlatformConstAttribute : PlatformAttribute
    {
        public PlatformConstAttribute([CallerLineNumber] int order = 0) : base(order)
        {
        }
    }
}
