/*
 * Gives the short device list entry its commands and icon colour based on install state. It is
 * re-run from the generic base whenever IsInstalled changes or a DTO is translated. Installed
 * entries turn green and get no commands. Uninstalled ones turn black and, when online, get an
 * install command.
 */
using System.Windows;
using System.Windows.Media;
using System.Threading.Tasks;
using FontAwesome.WPF;
using DalbeDex.App;
using FennelinCommands = DalbeDex.Resources.LocalizableApp.Consts;

namespace DalbeDex.Core.DataContexts.Objects.Devices
{
    public class DeviceShortContext : DeviceShortContext<Services.Dtos.Objects.Devices.DeviceShortDto>
    {
        protected override void InitializeCommands()
        {
            // The command list and brush are bound to the UI, so they are rebuilt on the UI
            // thread. Clearing first stops commands piling up across repeated calls.
            UITools.Invoke(() =>
            {
                this.Commands.Clear();
                if (this.IsInstalled)
                {
                    this.Brush = Brushes.Green;
                }
                else
                {
                    // Only an explicit true adds the install command, so offline devices show no
                    // command at all.
                    if (Application.IsOnline == true)
                        this.Commands.Add(() => this.Install(), FennelinCommands.CONST_NAME_Entities_cmd_install_device, FontAwesomeIcon.Download, HorizontalAlignment.Left);
                    this.Brush = Brushes.Black;
                }
            });
        }

        /// <summary>
        /// The install itself is done by the user data, which is expected to change IsInstalled and
        /// so trigger a rebuild of these commands.
        /// </summary>
        private async Task Install()
        {
            await Application.User.Data.InstallDevice(this);
        }
    }
}
