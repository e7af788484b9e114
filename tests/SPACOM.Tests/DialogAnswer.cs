using System;
using System.Linq;
using System.Windows.Forms;

namespace SPACOM.Tests
{
    /// <summary>
    /// Answers the modal dialogs shown on the test's thread as a user would: a WinForms timer made
    /// on this thread ticks inside the dialogs' modal loops and hands each open modal form to the
    /// answer.
    /// </summary>
    public sealed class DialogAnswer : IDisposable
    {
        private readonly Timer m_timer = new Timer();

        public DialogAnswer(Action<Form> answer)
        {
            m_timer.Interval = 100;
            m_timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                {
                    if (!form.InvokeRequired && form.Visible && form.Modal)
                    {
                        answer(form);
                    }
                }
            };
            m_timer.Start();
        }

        public void Dispose()
        {
            m_timer.Dispose();
        }
    }
}
