// Host program stand-in: the frame of a tool window: a bar of buttons, the tool's main view and a
// log, with calls from worker threads handed to the window's thread.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PCM
{
    public class ToolWindow : Form
    {
        private FlowLayoutPanel m_buttons = new FlowLayoutPanel();
        private TextBox m_log = new TextBox();

        protected ToolWindow(string title)
        {
            Text = title;
            Size = new Size(860, 540);
            m_buttons.Dock = DockStyle.Top;
            m_buttons.Height = 34;
            m_log.Dock = DockStyle.Bottom;
            m_log.Height = 120;
            m_log.Multiline = true;
            m_log.ScrollBars = ScrollBars.Vertical;
            Controls.Add(m_log);
            Controls.Add(m_buttons);
        }

        /// <summary>Places the tool's main view between the bar and the log.</summary>
        protected void SetView(Control view)
        {
            view.Dock = DockStyle.Fill;
            Controls.Add(view);
            view.BringToFront();
        }

        /// <summary>Adds a control to the bar at the top.</summary>
        protected T AddToBar<T>(T control) where T : Control
        {
            m_buttons.Controls.Add(control);
            return control;
        }

        /// <summary>Adds a button to the bar at the top.</summary>
        protected Button AddButton(string text, EventHandler click)
        {
            Button button = new Button();
            button.Text = text;
            button.AutoSize = true;
            if (click != null)
            {
                button.Click += click;
            }
            return AddToBar(button);
        }

        /// <summary>Runs the call on the window's thread; nothing once the window is gone.</summary>
        protected void Post(Delegate method, params object[] args)
        {
            try
            {
                if (!IsDisposed && IsHandleCreated)
                {
                    BeginInvoke(method, args);
                }
            }
            catch (InvalidOperationException)
            {
                // The window closed between the check and the call.
            }
        }

        /// <summary>Adds a line to the log, from any thread.</summary>
        protected void Log(string text)
        {
            if (InvokeRequired)
            {
                Post((Action<string>)Log, text);
                return;
            }
            m_log.AppendText(text + Environment.NewLine);
        }
    }
}
