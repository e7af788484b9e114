using System;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.Data;
using EnumTypes = DRAVEVIO.PCM.Data.EnumTypes;

namespace DRAVEVIO.PCM.Communication
{
    /// <summary>
    /// ComputerNodeObject class
    /// Created    : 2006-01-11
    /// Description: This class is the wrapper for the ComputerNode structure object.
    /// </summary>
    public class ComputerNodeObject
    {
        #region Interface declarations
        /// <summary>
        /// protected declaration of NSO.
        /// </summary>
        protected IPCMNavigatorStructureObject nso;
        /// <summary>
        /// NSO Get/Set data method. Used to retrieve the NSO encapsulated in this object.
        /// </summary>
        public IPCMNavigatorStructureObject NSO
        {
            get { return nso; }
            set { nso = value; }
        }
        #endregion

        #region "Constructors"

        /// <summary>
        /// Constructor 1
        /// </summary>
        public ComputerNodeObject()
        {
            nso = null;
        } //constructor

        /// <summary>
        /// Constructor 2. Initializes the NSO member variable.
        /// </summary>
        public ComputerNodeObject(IPCMNavigatorStructureObject	ComputerNodeNSO)
        {
            nso = ComputerNodeNSO;
        } //constructor

        #endregion

        #region "Methods"

        /// <summary>
        /// Retrieves the OPC server NSO.
        /// </summary>
        /// <returns>Null if no server exists.</returns>
        public IPCMNavigatorStructureObject getOPCServerNSO(string protocol, bool nonPCMVersion)
        {
            int i, index;
            IDataStructureObject OPCDSO = null;
            IDataStructureObject OPCDSO2;
            IPCMNavigatorStructureObject serverObject = null;

            // Get all OPC server nodes. Then only select the one 
            // with the given protocol and matching ProgID kind.
            System.Collections.ArrayList allNodes = null;
            allNodes = nso.Dso.GetAllNodesOnObject(EnumTypes.DataStructureType.CommunicationStructure, EnumTypes.DataStructureObjectType.OPCServer);
            if (allNodes != null)
            {
                if (allNodes.Count > 0)
                {
                    for (i = 0; i < allNodes.Count; i++)
                    {
                        OPCDSO2 = (IDataStructureObject)allNodes[i];
                        // A protocol match alone is not enough, because a PCM and a non-PCM server
                        // can share one protocol name. The ProgID check below tells them apart.
                        string proto = (string)OPCDSO2.GetPropertyValue("ProtocolName");
                        if (proto == protocol)
                        {
                            string progid = (string)OPCDSO2.GetPropertyValue("ProgID");
                            // Servers with no ProgID are never returned, whichever kind is asked
                            // for.
                            if (progid != null)
                            {
                                // A ProgID counts as the PCM kind only when ".PCM." appears after
                                // its first character. "DRAVEVIO.PCM.X_OPC_DA_Server.Instance[1]"
                                // gives index 8, while "DRAVEVIO.X_OPC_DA_Server.Instance[1]"
                                // gives -1.
                                index = progid.IndexOf(".PCM.");
                                // A PCM ProgID is taken only when the PCM kind was asked for.
                                // Otherwise the loop moves on to look for a non-PCM entry.
                                if (index > 0 && nonPCMVersion == false)
                                {
                                    OPCDSO = (IDataStructureObject)allNodes[i];
                                    serverObject = nso.Kernel.Navigator.GetStructure(EnumTypes.DataStructureType.CommunicationStructure).GetObject(OPCDSO);
                                    break;
                                }
                                else if (index < 0)
                                {
                                    if (nonPCMVersion == true)
                                    {
                                        OPCDSO = (IDataStructureObject)allNodes[i];
                                        serverObject = nso.Kernel.Navigator.GetStructure(EnumTypes.DataStructureType.CommunicationStructure).GetObject(OPCDSO);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }	// End of if allNodes.Count > 0
            }	// End of if allNodes != null
            // Null when no server matches both the protocol and the kind, so callers can decide to
            // create one with installOPCServerNSO.
            return serverObject;
        }//getOPCServerNSO


        /// <summary>
        /// Creates OPC Server object. 
        /// </summary>
        /// <param name="protocol">OPC Server name, which is displayed in the GUI</param>
        /// <param name="nonPCMVersion">Use the ProgID without the PCM part</param>
        /// <returns>created opc object</returns>
        protected IPCMNavigatorStructureObject installOPCServerNSO(string protocol, bool nonPCMVersion)
        {
            IPCMNavigatorStructureObject OPCServerNSO = null;

            // The new server is created under this computer node and named from the protocol. A
            // protocol of "IEC" gives the name "IEC OPC Server".
            OPCServerNSO = nso.Kernel.Navigator.GetStructure(EnumTypes.DataStructureType.CommunicationStructure).CreateObject(nso, (protocol + " OPC Server"));
            // The ProgID written here follows the rule getOPCServerNSO checks. The PCM form
            // contains ".PCM." after "DRAVEVIO" and the other form does not, so a server created
            // in either mode is found again by a lookup in the same mode.
            if (!nonPCMVersion)
                OPCServerNSO.Dso.SetPropertyValue("ProgID", ("DRAVEVIO.PCM." + protocol + "_OPC_DA_Server.Instance[1]"));
            else
                OPCServerNSO.Dso.SetPropertyValue("ProgID", ("DRAVEVIO." + protocol + "_OPC_DA_Server.Instance[1]"));

            return OPCServerNSO;

        }//installOPCServerNSO
        #endregion

    }//class
}//namespace
