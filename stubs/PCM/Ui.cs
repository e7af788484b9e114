// Host program stand-in: hands a call from a worker thread to a window's thread.
using System;
using System.Windows.Forms;

namespace PCM
{
    public static class Ui
    {
        /// <summary>Runs the call on the control's thread; nothing once the control is gone.</summary>
        public static void Post(Control control, Delegate method, params object[] args)
        {
            try
            {
                if (!control.IsDisposed && control.IsHandleCreated)
                {
                    control.BeginInvoke(method, args);
                }
            }
            catch (InvalidOperationException)
            {
                // The window closed between the check and the call.
            }
        }
    }
}
