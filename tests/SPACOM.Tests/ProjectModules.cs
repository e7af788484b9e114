using System.IO;
using DRAVEVIO.FI.ConfigurationWizard;
using DRAVEVIO.PCM.ObjectTypes.FI.SPACOMxx;
using DRAVEVIO.PCM.PCMInterfaces;
using PCM;

namespace SPACOM.Tests
{
    /// <summary>
    /// Module nodes of the start program's example project, made as the package makes them.
    /// </summary>
    public static class ProjectModules
    {
        /// <summary>
        /// Inserts a module under the rack of a new example project as the COM path does, puts it
        /// on the SPA subnetwork at the address, imports its pre-configuration (CID and function
        /// node) and selects it in the node type view.
        /// </summary>
        public static IPCMNavigatorStructureObject Module(int address, string moduleName)
        {
            ExampleProject project = new ExampleProject("PCM600", Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
            IPCMNavigatorStructureObject module = new COMGenerateImport(project.Rack).insertSPACOMModule(project.Rack, moduleName, 1);
            project.Communication.InsertObject(module, project.Subnetwork);
            module.Dso.SetPropertyValue("StationAddress", address);
            new Import().ImportPreConfiguration(module, 0);
            project.NodeTypeView.SelectedObject = module;
            project.Kernel.ActiveStructure = project.NodeTypeView;
            return module;
        }
    }
}
