/*
 * Turns a mouse release on the control into the OnClick event property registered under
 * SPUIModule.ON_CLICK, and raises it with the parent object's handle value.
 */
namespace DalbeDex.Core.Modules._Experemental.UI.Objects.Mediators
{
    using Common.Interfaces;
    using System.Windows;
    using UI.Interfaces;

    public class SPUIClickableMediator : SPUIMediator<ISPUIClickableControl>
    {
        private readonly SP_ObjectEventProperty _onClick;

        public SPUIClickableMediator(SPUIObject parent) : base(parent)
        {
            _onClick = RegisterEventProperty("OnClick", SPUIModule.ON_CLICK);
            // PreviewMouseUp fires for any mouse button, before the control itself handles the
            // release.
            Control.PreviewMouseUp += Control_Click;
        }

        private void Control_Click(object sender, RoutedEventArgs e)
        {
            _onClick.Raise(null, Parent.Hndl.Value);
        }

        public SP_ObjectEventProperty OnClick
        {
            get
            {
                return _onClick;
            }
        }
    }
}
