// Small stand-in for Crownwood.DotNetMagic (third-party UI library), written from its callers.

using System;
using System.Drawing;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Controls;

namespace Crownwood.DotNetMagic.Forms
{
    /// <summary>
    /// A form that hosts a <see cref="WizardControl"/> filling its client area. Finish closes
    /// the form with DialogResult.OK and Cancel closes it with DialogResult.Cancel, after the
    /// control's FinishClick/CancelClick handlers have run.
    /// </summary>
    public class WizardDialog : Form
    {
        #region Member Variables

        private readonly WizardControl m_WizardControl;

        #endregion Member Variables

        #region Constructor

        /// <summary>
        /// Creates the dialog with an empty wizard.
        /// </summary>
        public WizardDialog()
        {
            m_WizardControl = new WizardControl();
            m_WizardControl.Name = "wizardControl";
            m_WizardControl.Dock = DockStyle.Fill;
            m_WizardControl.FinishClick += new EventHandler(this.WizardControl_FinishClick);
            m_WizardControl.CancelClick += new EventHandler(this.WizardControl_CancelClick);

            this.SuspendLayout();
            this.ClientSize = new Size(480, 360);
            this.StartPosition = FormStartPosition.CenterParent;
            this.Controls.Add(m_WizardControl);
            this.ResumeLayout(false);
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Gets the wizard control of the dialog. The lower-case name is the one callers use,
        /// including code outside the derived form.
        /// </summary>
        public WizardControl wizardControl
        {
            get
            {
                return m_WizardControl;
            }
        }

        #endregion Properties

        #region Event Handlers

        /// <summary>
        /// Finish closes the dialog with OK.
        /// </summary>
        /// <param name="sender">wizard control</param>
        /// <param name="e">event arguments</param>
        private void WizardControl_FinishClick(object sender, EventArgs e)
        {
            CloseLater(DialogResult.OK);
        }

        /// <summary>
        /// Cancel closes the dialog with Cancel.
        /// </summary>
        /// <param name="sender">wizard control</param>
        /// <param name="e">event arguments</param>
        private void WizardControl_CancelClick(object sender, EventArgs e)
        {
            CloseLater(DialogResult.Cancel);
        }

        /// <summary>
        /// Closes the dialog once the current button event has finished, so that handlers added
        /// after this one still run on a live form.
        /// </summary>
        /// <param name="result">dialog result</param>
        private void CloseLater(DialogResult result)
        {
            if (this.IsDisposed || !this.IsHandleCreated)
            {
                return;
            }

            // A modal dialog closes when the click returns to its message loop.
            this.DialogResult = result;
            if (!this.Modal)
            {
                this.BeginInvoke(new MethodInvoker(this.CloseIfOpen));
            }
        }

        /// <summary>
        /// Closes the dialog unless a handler has already done so.
        /// </summary>
        private void CloseIfOpen()
        {
            if (!this.IsDisposed && this.Visible)
            {
                this.Close();
            }
        }

        #endregion Event Handlers
    }
}
