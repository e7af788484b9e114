/*
 * Builds a fixed-size, non-resizable password prompt with a masked text box and OK and Cancel
 * buttons. GetPassword returns the text typed into the box.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ParameterDispatcher
{
    /// <summary>
    /// Asks the user for the password that opens remote setting of the module.
    /// </summary>
    public class PasswordDialog : Form
    {
        private TextBox m_passwordBox;
        private Button m_okButton;
        private Button m_cancelButton;

        /// <summary>
        /// Creates the dialog with an empty password field, OK and Cancel.
        /// </summary>
        public PasswordDialog()
        {
            Label label = new Label();
            label.Text = "Password:";
            label.Location = new Point(12, 15);
            label.AutoSize = true;

            // The text box is kept as a field so GetPassword can read it later.
            m_passwordBox = new TextBox();
            m_passwordBox.Name = "passwordBox";
            // Each typed character is shown as an asterisk, but Text still holds the real
            // characters.
            m_passwordBox.PasswordChar = '*';
            m_passwordBox.Location = new Point(90, 12);
            m_passwordBox.Width = 120;

            m_okButton = new Button();
            m_okButton.Text = "OK";
            // A click on a button with DialogResult set closes a modal dialog with that result,
            // with no Click handler needed.
            m_okButton.DialogResult = DialogResult.OK;
            m_okButton.Location = new Point(54, 48);

            m_cancelButton = new Button();
            m_cancelButton.Text = "Cancel";
            m_cancelButton.DialogResult = DialogResult.Cancel;
            m_cancelButton.Location = new Point(135, 48);

            Text = "Parameter Dispatcher";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(225, 83);
            // Enter presses OK and Escape presses Cancel.
            AcceptButton = m_okButton;
            CancelButton = m_cancelButton;
            Controls.Add(label);
            Controls.Add(m_passwordBox);
            Controls.Add(m_okButton);
            Controls.Add(m_cancelButton);
        }

        /// <summary>
        /// The password as typed.
        /// </summary>
        public string GetPassword()
        {
            // Returns the text unchanged, with no trimming or check, so it is empty if nothing was
            // typed.
            return m_passwordBox.Text;
        }
    }
}
