namespace DalbeDex.Core.Modules._Experemental.UI.Interfaces
{
    /// <summary>
    /// A control that holds child controls (grid, panel).
    /// </summary>
    public interface ISPUIControlContainer : ISPUIControl
    {
        void Add(ISPUIControl control);

        void Remove(ISPUIControl control);
    }
}
