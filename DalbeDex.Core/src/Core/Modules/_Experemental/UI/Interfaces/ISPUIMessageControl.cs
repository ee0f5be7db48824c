using DalbeDex.Core.Modules._Experemental.UI.Args;
using DalbeDex.Core.Modules._Experemental.UI.Objects;

namespace DalbeDex.Core.Modules._Experemental.UI.Interfaces
{
    /// <summary>
    /// The canvas part that shows script messages; SPUIModule passes the style of each kind.
    /// </summary>
    public interface ISPUIMessageControl
    {
        void ShowSuccess(SP_UI_STYLE style, SPMessageArgs args);

        void ShowInfo(SP_UI_STYLE style, SPMessageArgs args);

        void ShowWarning(SP_UI_STYLE style, SPMessageArgs args);

        void ShowError(SP_UI_STYLE style, SPMessageArgs args);
    }
}
