using System.ComponentModel;

namespace DalbeDex.App.DataContext.Common
{
    /// <summary>
    /// ViewModel 基類
    /// </summary>
    public class ModelBase : INotifyPropertyChanged
    {
        /// <summary>
        /// 通知 UI 更新
        /// </summary>
        protected virtual void OnPropertyChanged(string name)
        {
            // With no subscribers the event is null, so raising it without this check would throw
            // NullReferenceException.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// 通知 UI 更新事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
