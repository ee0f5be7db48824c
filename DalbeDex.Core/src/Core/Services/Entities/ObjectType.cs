/*
 * Enumerates the kinds of entity object, with explicit numeric codes starting at 1.
 */
namespace DalbeDex.Core.Services.Entities
{
    public enum ObjectType
    {
        Device = 1,
        Manufacturer = 2,
    }
}
