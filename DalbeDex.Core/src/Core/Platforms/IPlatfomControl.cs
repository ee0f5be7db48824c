/*
 * Exposes the platform's two SPGridControl grids and the ISPUIMessageControl through which script
 * messages are shown.
 */
using DalbeDex.Core.Modules._Experemental.UI.Controls.Grids;
using DalbeDex.Core.Modules._Experemental.UI.Interfaces;

namespace DalbeDex.Core.Platforms {
    // ---
    public interface IPlatfomControl {
        SPGridControl RootGrid { get; }

        SPGridControl SecondGrid { get; }

        ISPUIMessageControl Messages { get; }
    }
}
