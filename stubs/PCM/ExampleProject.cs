// Host program stand-in: the example project the start program opens. It registers the host's
// own object types and the package's (made as the host makes them), the host tools, and builds a
// substation with one bay holding a "SPACOM Rack", and the communication structure's computer
// node with its "SPA OPC Server" and "SPA Subnetwork", made through the package's helpers. The
// plant is also seen as the node type view, where the user works, the bay, compound and class
// hierarchy views. The rack is also on the SPA subnetwork; a second rack sits behind an IEC 61850 gateway
// (IP 127.0.0.1, where stubs/Gateway serves its FTP side).
using System.IO;
using DRAVEVIO.PCM.Communication;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Framework;
using DRAVEVIO.PCM.PCMInterfaces;

namespace PCM
{
    /// <summary>
    /// The example project: kernel, structures and nodes.
    /// </summary>
    public class ExampleProject
    {
        public ExampleProject(string productID, string dataLocation)
        {
            Kernel = new PCMKernel(productID, dataLocation);
            foreach (string[] type in new string[][] {
                new string[] { "Project", "Project" }, new string[] { "Substation", "StationColumn" },
                new string[] { "Bay", "Bay" }, new string[] { "Computer Node", "ComputerNode" },
                new string[] { "SPA OPC Server", "OPCServer" }, new string[] { "SPA Subnetwork", "Communication_Subnetwork" },
                new string[] { "Module", "Module" }, new string[] { "IEC61850 GW IED", "IEC61850Dongle" } })
            {
                Kernel.RegisterObjectType(new PlainObjectType(type[0], (DataStructureObjectType)System.Enum.Parse(typeof(DataStructureObjectType), type[1])));
            }
            Kernel.RegisterObjectType(typeof(DRAVEVIO.PCM.ObjectTypes.FI.SPACOM));
            Kernel.RegisterObjectType(typeof(DRAVEVIO.PCM.ObjectTypes.FI.SPACOM_module));
            SCLImportTool sclImport = new SCLImportTool();
            Kernel.RegisterTool("SCLImport", sclImport);
            Kernel.RegisterTool("SCLHandler", sclImport);
            Kernel.RegisterTool("ParameterDataServer", new ParameterDataServer());

            Plant = Kernel.AddStructure(DataStructureType.Plant);
            IPCMNavigatorStructureObject project = Plant.CreateRoot(Kernel.GetObjectType("Project"), "Example project");
            IPCMNavigatorStructureObject substation = Plant.CreateObject(project, "Substation", "Substation");
            Bay = Plant.CreateObject(substation, "Bay", "Bay 1");
            Bay.Dso.SetPropertyValue("ProtocolName", "SPA");
            NodeTypeView = Kernel.AddView(Plant, DataStructureType.NodeTypeViewStructure);
            Kernel.AddView(Plant, DataStructureType.Bay);
            Kernel.AddView(Plant, DataStructureType.SACompoundObjectType);
            Kernel.AddView(Plant, DataStructureType.ClassHierarchyStructure);
            Rack = NodeTypeView.CreateObject(Bay, "SPACOM Rack", "SPACOM");

            Communication = Kernel.AddStructure(DataStructureType.CommunicationStructure);
            IPCMNavigatorStructureObject root = Communication.CreateRoot(Kernel.GetObjectType("Project"), "Communication");
            IPCMNavigatorStructureObject computer = Communication.CreateObject(root, "Computer Node", "Computer");
            OPCServer = new ComputerNode(computer).Install("SPA");
            Subnetwork = new OPCServerNode(OPCServer).Install("SPA Subnetwork");
            Communication.InsertObject(Rack, Subnetwork);
            Gateway = Communication.CreateObject(computer, "IEC61850 GW IED", "SPA-ZC40x");
            Gateway.Dso.SetPropertyValue("IP", "127.0.0.1");
            GatewayRack = NodeTypeView.CreateObject(Plant.InsertObject(Gateway, Bay), "SPACOM Rack", "SPACOM GW");
            NodeTypeView.SelectedObject = Rack;
            Kernel.ActiveStructure = NodeTypeView;
        }

        public PCMKernel Kernel { get; private set; }
        public PCMNavigatorStructure Plant { get; private set; }
        public PCMNavigatorStructure Communication { get; private set; }

        /// <summary>The view of the plant the user works in: the IED (node type) view.</summary>
        public PCMViewStructure NodeTypeView { get; private set; }
        public IPCMNavigatorStructureObject Bay { get; private set; }
        public IPCMNavigatorStructureObject Rack { get; private set; }
        public IPCMNavigatorStructureObject OPCServer { get; private set; }
        public IPCMNavigatorStructureObject Subnetwork { get; private set; }

        /// <summary>The IEC 61850 gateway (communication structure), with a rack behind it in the bay.</summary>
        public IPCMNavigatorStructureObject Gateway { get; private set; }
        public IPCMNavigatorStructureObject GatewayRack { get; private set; }

        /// <summary>The computer node through the package's helper: installs the protocol's OPC server once.</summary>
        private class ComputerNode : ComputerNodeObject
        {
            public ComputerNode(IPCMNavigatorStructureObject nso) : base(nso)
            {
            }

            public IPCMNavigatorStructureObject Install(string protocol)
            {
                IPCMNavigatorStructureObject server = getOPCServerNSO(protocol, false);
                if (server == null)
                {
                    server = installOPCServerNSO(protocol, false);
                    server.Dso.SetPropertyValue("ProtocolName", protocol);
                }
                return server;
            }
        }

        /// <summary>The OPC server through the package's helper: adds the subnetwork once.</summary>
        private class OPCServerNode : OPCServerObject
        {
            public OPCServerNode(IPCMNavigatorStructureObject nso) : base(nso)
            {
            }

            public IPCMNavigatorStructureObject Install(string deviceName)
            {
                IPCMNavigatorStructureObject subnetwork = getSubNetworkNSO(deviceName);
                if (subnetwork == null)
                {
                    subnetwork = nso.Kernel.Navigator.GetStructure(DataStructureType.CommunicationStructure).CreateObject(nso, "SPA Subnetwork", deviceName);
                    subnetwork.Dso.SetPropertyValue("DeviceName", deviceName);
                }
                return subnetwork;
            }
        }
    }
}
