using System.Windows.Input;

namespace DalbeDex.Core.Modules._Experemental.UI.Interfaces
{
    /// <summary>
    /// A control whose mouse release SPUIClickableMediator turns into OnClick.
    /// </summary>
    public interface ISPUIClickableControl : ISPUIControl
    {
        event MouseButtonEventHandler PreviewMouseUp;
    }
}
