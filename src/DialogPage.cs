/*
 * Base class for dialog pages: CloseMe, called by a subclass or on the Escape key, raises
 * RequestClose for the host and does nothing when nobody has subscribed; Close(forced) is a
 * virtual hook that returns true unless overridden.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace DradeTia
{
    public class DialogPage : Page
    {
        public delegate void RequestCloseHandler();

        public bool CloseAfterHide = true;

        public event RequestCloseHandler RequestClose;

        protected void CloseMe()
        {
            if (RequestClose != null)
                RequestClose();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Key == Key.Escape)
            {
                this.CloseMe();
                e.Handled = true;
            }
        }

        public virtual bool Close(bool forced)
        {
            return true;
        }
    }
}
