using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.Data;
using EnumTypes = DRAVEVIO.PCM.Data.EnumTypes;

namespace DRAVEVIO.PCM.Communication
{
    /// <summary>
    /// OPCServerObject class
    /// Created    : 2006-01-11
    /// Description: This class is the wrapper for the OPC Server structure object.
    /// </summary>
    public class OPCServerObject
    {
        #region Interface declarations

        /// <summary>
        /// protected declaration of NSO.
        /// </summary>
        protected IPCMNavigatorStructureObject nso;

        /// <summary>
        /// NSO Get/Set data method
        /// </summary>
        public IPCMNavigatorStructureObject NSO
        {
            get { return nso; }
            set { nso = value; }
        }

        #endregion

        #region "Constructors"

        /// <summary>
        /// Constructor 1. Initializes the NSO memeber variable to the object it belongs to.
        /// </summary>
        public OPCServerObject(IPCMNavigatorStructureObject OPCServerNSO)
        {
            nso = OPCServerNSO;
        }

        /// <summary>
        /// Constructor 2. Initializes the NSO member variable to null.
        /// </summary>
        public OPCServerObject()
        {
            nso = null;
        }

        #endregion

        #region "Methods"

        /// <summary>
        /// Retrieves the subnetwork NSO of the given device.
        /// </summary>
        /// <returns>Null if no matching subnetwork exists.</returns>
        protected IPCMNavigatorStructureObject getSubNetworkNSO(string deviceName)
        {
            int i;
            IDataStructureObject DevKeyDSO = null;
            IPCMNavigatorStructureObject deviceObject = null;

            // Get all subnetwork nodes. Then only select the one 
            // whose device name matches.
            System.Collections.ArrayList allNodes = null;
            // Every lookup here goes through nso, so this throws if the object was built with the
            // parameterless constructor and NSO was never set.
            allNodes = nso.Dso.GetAllNodesOnObject(EnumTypes.DataStructureType.CommunicationStructure, EnumTypes.DataStructureObjectType.Communication_Subnetwork);
            if (allNodes != null)
            {
                if (allNodes.Count > 0)
                {
                    for (i = 0; i < allNodes.Count; i++)
                    {
                        IDataStructureObject DSO = (IDataStructureObject)allNodes[i];
                        // The property value is converted with ToString, so a subnetwork with no
                        // DeviceName throws here. The comparison is ordinal and case-sensitive.
                        if (((object)DSO.GetPropertyValue("DeviceName")).ToString() == deviceName)
                        {
                            DevKeyDSO = DSO;
                            deviceObject = nso.Kernel.Navigator.GetStructure(EnumTypes.DataStructureType.CommunicationStructure).GetObject(DevKeyDSO);
                            // The first subnetwork whose DeviceName matches wins, so duplicate
                            // device names always resolve to the earliest node in the list.
                            break;
                        }
                    }
                }
            }
            // Stays null when the node list is null or empty or when no name matches.
            return deviceObject;
        }//getSubNetworkNSO

        #endregion

    }//class

}//namespace
