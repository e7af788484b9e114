// Stand-in for the host's configuration-wizard framework (DRAVEVIO.PCM.PCMConfigurationWizard):
// the contract between an object type's wizard and the host dialog, and the host dialog itself,
// which shows the wizard's pages in its own wizard control.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Controls;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.PCMConfigurationWizard
{
    /// <summary>
    /// The host wizard's buttons, title and picture as a wizard sees them.
    /// </summary>
    public interface IPCMConfigurationWizardControl
    {
        event CancelEventHandler NextClick;
        event CancelEventHandler BackClick;
        event EventHandler FinishClick;
        event EventHandler CancelClick;
        Status ShowFinishButton { set; }
        Status EnableFinishButton { set; }
        Status ShowNextButton { set; }
        Status EnableNextButton { set; }
        Status ShowBackButton { set; }
        Status EnableBackButton { set; }
        string Title { set; }
        Image Picture { get; set; }
    }

    /// <summary>
    /// A wizard an object type offers for its nodes.
    /// </summary>
    public interface IPCMConfigurationWizard
    {
        WizardPage[] GetWizardPages();
        void SetWizardControl(IPCMConfigurationWizardControl wizardControl);
        void SetTargetObject(IPCMNavigatorStructureObject nso);
    }

    /// <summary>
    /// An object type that hands out a configuration wizard.
    /// </summary>
    public interface IPCMConfigurationWizardBroker
    {
        IPCMConfigurationWizard GetConfigurationWizard();
    }

    /// <summary>
    /// The host's configuration-wizard dialog for a node: takes the wizard from the node's object
    /// type, hands it this dialog's controls and the node, and shows its pages.
    /// </summary>
    public class PCMConfigurationWizard : Form, IPCMConfigurationWizardControl
    {
        private WizardControl m_wizardControl = new WizardControl();

        public PCMConfigurationWizard(IPCMNavigatorStructureObject nso)
        {
            Text = nso.Caption;
            Size = new Size(720, 560);
            m_wizardControl.Dock = DockStyle.Fill;
            Controls.Add(m_wizardControl);
            m_wizardControl.CancelClick += delegate { Close(); };
            m_wizardControl.FinishClick += delegate { Close(); };
            IPCMConfigurationWizard wizard = ((IPCMConfigurationWizardBroker)nso.PCMObjectType).GetConfigurationWizard();
            wizard.SetWizardControl(this);
            wizard.SetTargetObject(nso);
            m_wizardControl.WizardPages.AddRange(wizard.GetWizardPages());
            m_wizardControl.SelectedIndex = 0;
        }

        /// <summary>The dialog's wizard control (pages and buttons).</summary>
        public WizardControl WizardControl { get { return m_wizardControl; } }

        public event CancelEventHandler NextClick { add { m_wizardControl.NextClick += value; } remove { m_wizardControl.NextClick -= value; } }
        public event CancelEventHandler BackClick { add { m_wizardControl.BackClick += value; } remove { m_wizardControl.BackClick -= value; } }
        public event EventHandler FinishClick { add { m_wizardControl.FinishClick += value; } remove { m_wizardControl.FinishClick -= value; } }
        public event EventHandler CancelClick { add { m_wizardControl.CancelClick += value; } remove { m_wizardControl.CancelClick -= value; } }
        public Status ShowFinishButton { set { m_wizardControl.ShowFinishButton = value; } }
        public Status EnableFinishButton { set { m_wizardControl.EnableFinishButton = value; } }
        public Status ShowNextButton { set { m_wizardControl.ShowNextButton = value; } }
        public Status EnableNextButton { set { m_wizardControl.EnableNextButton = value; } }
        public Status ShowBackButton { set { m_wizardControl.ShowBackButton = value; } }
        public Status EnableBackButton { set { m_wizardControl.EnableBackButton = value; } }
        public string Title { set { m_wizardControl.Title = value; } }
        public Image Picture { get { return m_wizardControl.Picture; } set { m_wizardControl.Picture = value; } }
    }
}
