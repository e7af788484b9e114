// Stand-in for the host's communication configuration wizard
// (DRAVEVIO.PCM.PCMConfigurationWizard): its page is the target's address page for the
// protocol the target is reached by, got through IPCMSPACOMCommunication. Below an IEC 61850
// gateway it also tells the target which gateway (by its communication-structure node) it is behind.
using Crownwood.DotNetMagic.Controls;
using DRAVEVIO.PCM.Communication;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Framework;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.PCMConfigurationWizard
{
    /// <summary>
    /// The communication part of a configuration wizard.
    /// </summary>
    public class CommunicationConfigWizard : IPCMConfigurationWizard
    {
        private IPCMNavigatorStructureObject m_nso;
        private IPCMConfigurationWizardControl m_wizardControl;

        public void SetWizardControl(IPCMConfigurationWizardControl wizardControl)
        {
            m_wizardControl = wizardControl;
        }

        public void SetTargetObject(IPCMNavigatorStructureObject nso)
        {
            m_nso = nso;
        }

        /// <summary>
        /// The target's address page: "IEC61850" below an IEC 61850 gateway, "SPA" otherwise.
        /// </summary>
        public WizardPage[] GetWizardPages()
        {
            IPCMSPACOMCommunication communication = m_nso == null ? null : m_nso.PCMObjectType as IPCMSPACOMCommunication;
            if (communication == null)
            {
                return new WizardPage[0];
            }
            string protocol = "SPA";
            SPACOMModuleDefinition[] gateway = null;
            for (IPCMNavigatorStructureObject node = m_nso.GetParent(); node != null; node = node.GetParent())
            {
                if (node.PCMObjectType.Name.Contains("IEC61850"))
                {
                    protocol = "IEC61850";
                    PCMNavigatorStructureObject communicationNode = (PCMNavigatorStructureObject)m_nso.Kernel.Navigator.GetStructure(DataStructureType.CommunicationStructure).GetObject(node.Dso);
                    gateway = new SPACOMModuleDefinition[] { new SPACOMModuleDefinition { GatewayGuid = communicationNode.Id.ToString() } };
                }
            }
            communication.SetSPACOMModuleDefinitions(gateway);
            WizardPage page = communication.GetSPAAddressPage(protocol);
            if (page != null)
            {
                // The addresses can always be confirmed: entering the page enables Next.
                page.Enter += delegate { m_wizardControl.EnableNextButton = Status.Yes; };
            }
            return page == null ? new WizardPage[0] : new WizardPage[] { page };
        }
    }
}
