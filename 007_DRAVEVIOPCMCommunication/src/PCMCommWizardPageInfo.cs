/*
 * Carries a protocol name as a settable property, and IPCMCommWizardPageInfo implementers hand an
 * instance out through a read-only property.
 */
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.Communication
{
    public class PCMCommWizardPageInfo
    {
        /// <summary>
        /// Stays null until ProtocolName is set, since the constructor assigns nothing.
        /// </summary>
        protected string protocolName;

        /// <summary>
        /// Dummy constructor
        /// </summary>
        public PCMCommWizardPageInfo()
        {
        }

        /// <summary>
        /// ProtocolName
        /// </summary>
        public string ProtocolName
        {
            get
            {
                return protocolName;
            }
            set
            {
                protocolName = value;
            }
        }

    }
}
