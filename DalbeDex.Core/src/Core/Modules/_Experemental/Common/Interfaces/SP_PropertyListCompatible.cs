namespace DalbeDex.Core.Modules._Experemental.Common.Interfaces
{
    /// <summary>
    /// A class a property sets from a script table through FromList.
    /// </summary>
    public interface SP_PropertyListCompatible
    {
        void FromList(SP_PropertyList list);
    }
}
