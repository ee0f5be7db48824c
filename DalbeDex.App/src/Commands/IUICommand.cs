using FontAwesome.WPF;
using System.Windows;
using System.Windows.Input;

using System.ComponentModel;

using DalbeDex.App.DataContext.Common;

namespace DalbeDex.App.Commands
{
    /// <summary>
    /// WPF 控制項 Command 介面
    /// </summary>
    public interface IUICommand : ICommand, INotifyPropertyChanged
    {
        /// <summary>
        /// Command Display Name
        /// </summary>
        string DisplayName { get; set; }

        /// <summary>
        /// Icon
        /// </summary>
        FontAwesomeIcon Icon { get; set; }

        /// <summary>
        /// 對齊方式
        /// </summary>
        HorizontalAlignment Align { get; set; }
    }
}
