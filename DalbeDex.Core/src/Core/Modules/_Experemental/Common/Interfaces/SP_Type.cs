namespace DalbeDex.Core.Modules._Experemental.Common.Interfaces
{
    /// <summary>
    /// A type object; scripts create objects through it.
    /// </summary>
    public interface SP_Type : SP_Object
    {
        SP_Object Create(SP_PropertyList properties);
    }
}
