/*
 * A named, untyped value that property lists enumerate and objects expose.
 */
namespace DalbeDex.Core.Modules._Experemental.Common.Interfaces
{
    public interface SP_Property
    {
        string Name { get; }
        object Value { get; set; }
    }
}
