using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Xml;
using System.Xml.XPath;

using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

namespace SPACOM.Properties
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources
    {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SPACOM.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }
    }
}

namespace DRAVEVIO.PCM.ObjectTypes.FI.SPACOMxx
{
    /// <summary>
    /// class with the public method import
    /// </summary>
    public class Import
    {
        private const string PATH_COMMUNICATION_DESCRIPTION = @"Communication";
        private const string PATH_SYSTEMFUNCTION_DESCRIPTION = "System Functions";
        public const string APPLICATION_FUNCTIONS_PROPERTY = "ApplicationFunctions";
        public const string FI_OBJECTTYPE_PROPERTY_TABLE = "FiObjectType";
        private const string PATH_PARAMETER_DESCRIPTION = "Parameters";
        public const string PARAMETER_DESCRIPTIONS_PROPERTY = "ParameterDescriptionFiles";

        private ResourceManager resourceManager;

        private System.Collections.ArrayList functionBlocks = new System.Collections.ArrayList();
        private System.Collections.ArrayList paramDescFiles = new System.Collections.ArrayList();

        private string m_commDescriptionPath = string.Empty;
        private string m_paramDescriptionPath = string.Empty;

        public string m_iedType = string.Empty;
        public string m_moduleType = string.Empty;

        /// <summary>
        /// Constructor
        /// </summary>
        public Import()
        {
            resourceManager = new ResourceManager("SPACOM.Dyn_FIObjectTypeCommon", Assembly.GetExecutingAssembly());
        }

        /// <summary>
        /// Method to set function blocks and setting path for them
        /// </summary>
        /// <param name="moduleNames"></param>
        private void SetCommunicationFiles(System.Collections.ArrayList moduleNames)
        {
            functionBlocks.Clear();
            foreach (string module in moduleNames)
                functionBlocks.Add(Path.Combine(m_commDescriptionPath, module + ".xml"));
            return;
        }

        /// <summary>
        /// method helps to find the language which the user has selected before importing
        /// </summary>
        /// <param name="selectedNso"></param>
        /// <returns></returns>
        private string GetLanguage(IPCMNavigatorStructureObject selectedNso)
        {
            string language = string.Empty;

            try
            {
                IPCMUserManagement umDescriptor = (IPCMUserManagement)selectedNso.Kernel.GetToolDescriptorInstance("UMS");
                language = umDescriptor.GetCurrentCulture().Name.Substring(0, 2);
            }
            catch
            {

            }

            if (language == string.Empty || language == null || language == "")
            {
                language = "EN";
            }

            return language;
        }

        /// <summary>
        /// Method to determine the standard adopted for import
        /// </summary>
        /// <returns></returns>
        private string GetStandard()
        {
            return "IEC";
        }

        /// <summary>
        /// Method to set parameter description files and setting path for them
        /// </summary>
        /// <param name="moduleNames"></param>
        private void SetParameterDescriptions(System.Collections.ArrayList moduleNames)
        {
            paramDescFiles.Clear();

            foreach (string module in moduleNames)
            {
                string[] paramfiles = Directory.GetFiles(m_paramDescriptionPath, module + "*.xml");
                if (paramfiles.Length > 0)
                {
                    foreach (string paramfile in paramfiles)
                    {
                        string[] fname = paramfile.Split("\\".ToCharArray());
                        string slice = fname[fname.GetLength(0) - 1].ToString().Replace(".xml", "");
                        paramDescFiles.Add(Path.Combine(m_paramDescriptionPath, slice + ".xml"));
                    }
                }
            }

            return;
        }

        /// <summary>
        /// method to get the protocol communication of a module
        /// </summary>
        /// <param name="nso"></param>
        /// <returns></returns>
        internal string GetProtocol(IPCMNavigatorStructureObject nso)
        {
            return "Spa";
        }

        /// <summary>
        /// Method used to import the SPACOM Communication block.
        /// This method sets the communication and parameter description files of the module,
        /// stores them in the object's property table and then creates the child objects.
        /// </summary>
        public void ImportPreConfiguration(IPCMNavigatorStructureObject nso, int moduleCount)
        {
            // Get the Device Type of the selected IED..
            String protocol_type_name = string.Empty;
            try
            {
                m_iedType = nso.GetParent().Dso.GetPropertyValue("IEDType").ToString().ToLowerInvariant();
                if (m_iedType.Length > 2)
                {
                    string t = m_iedType.Replace("s", "S");
                    m_moduleType = nso.GetParent().Dso.GetPropertyValue(t).ToString();
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(resourceManager.GetString("operationWasCanceled") + "\n\n" + Helper.GetInnerErrors(e),
                    resourceManager.GetString("import"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                return;
            }
            protocol_type_name = GetProtocol(nso);
            //  Get the folder where the protocol structure should exist.
            m_commDescriptionPath = Path.Combine(Path.Combine(nso.Dso.GetPropertyValue("FolderPath").ToString(), PATH_COMMUNICATION_DESCRIPTION), protocol_type_name);

            if (Directory.Exists(Path.Combine(nso.Dso.GetPropertyValue("FolderPath").ToString(), PATH_PARAMETER_DESCRIPTION)))
                m_paramDescriptionPath = Path.Combine(nso.Dso.GetPropertyValue("FolderPath").ToString(), PATH_PARAMETER_DESCRIPTION);
            else
            {
                PCMToolException ex = new PCMToolException(resourceManager.GetString("noFunctions"));
                return;
            }
            m_commDescriptionPath = Path.Combine(Path.Combine(nso.Dso.GetPropertyValue("FolderPath").ToString(), PATH_COMMUNICATION_DESCRIPTION), protocol_type_name);
            m_paramDescriptionPath = Path.Combine(nso.Dso.GetPropertyValue("FolderPath").ToString(), PATH_PARAMETER_DESCRIPTION);

            System.Collections.ArrayList moduleNames = new System.Collections.ArrayList();
            string trm = nso.Dso.GetPropertyValue("Module-Name").ToString();
            moduleNames.Add(trm);


            SetCommunicationFiles(moduleNames);
            SetParameterDescriptions(moduleNames);

            PropertySpec prpSpcApplicationFunctions = new PropertySpec(APPLICATION_FUNCTIONS_PROPERTY, typeof(Object));
            PropertySpec prpSpcParameterDescriptionFiles = new PropertySpec(PARAMETER_DESCRIPTIONS_PROPERTY, typeof(Object));

            try
            {
                bool tableExists = false;
                String[] ObjstructureTables = nso.Dso.GetPropertyTableNames();
                for (int i = 0; i < ObjstructureTables.Length; i++)
                {
                    String OsbtructureTable = ObjstructureTables[i];
                    if (OsbtructureTable == FI_OBJECTTYPE_PROPERTY_TABLE)
                    {
                        tableExists = true;
                        break;
                    }
                }
                if (!tableExists)
                    nso.Dso.CreatePropertyTable(FI_OBJECTTYPE_PROPERTY_TABLE);
                if (nso.Dso.HasProperty(APPLICATION_FUNCTIONS_PROPERTY, FI_OBJECTTYPE_PROPERTY_TABLE))
                    nso.Dso.SetPropertyValue(APPLICATION_FUNCTIONS_PROPERTY, FI_OBJECTTYPE_PROPERTY_TABLE, functionBlocks);
                else
                    nso.Dso.CreatePropertySpec(prpSpcApplicationFunctions, FI_OBJECTTYPE_PROPERTY_TABLE, functionBlocks);
            }
            catch (Exception e)
            {
                MessageBox.Show(Helper.GetInnerErrors(e),
                    resourceManager.GetString("import"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }

            try
            {
                bool tableExists = false;
                String[] ObjstructureTables = nso.Dso.GetPropertyTableNames();
                for (int i = 0; i < ObjstructureTables.Length; i++)
                {
                    String OsbtructureTable = ObjstructureTables[i];
                    if (OsbtructureTable == FI_OBJECTTYPE_PROPERTY_TABLE)
                    {
                        tableExists = true;
                        break;
                    }
                }
                if (!tableExists)
                    nso.Dso.CreatePropertyTable(FI_OBJECTTYPE_PROPERTY_TABLE);

                if (nso.Dso.HasProperty(PARAMETER_DESCRIPTIONS_PROPERTY, FI_OBJECTTYPE_PROPERTY_TABLE))
                    nso.Dso.SetPropertyValue(PARAMETER_DESCRIPTIONS_PROPERTY, FI_OBJECTTYPE_PROPERTY_TABLE, paramDescFiles);
                else
                    nso.Dso.CreatePropertySpec(prpSpcParameterDescriptionFiles, FI_OBJECTTYPE_PROPERTY_TABLE, paramDescFiles);
            }
            catch (Exception e)
            {
                MessageBox.Show(Helper.GetInnerErrors(e),
                    resourceManager.GetString("import"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }

            CreateChildObjects(nso, moduleCount);
        }


        /// <summary>
        /// Method used to create child objects and 'CID' file
        /// </summary>
        /// <param name="navObj">IPCMNavigatorStructureObject</param>
        /// <param name="modulesCount">Integer</param>
        public void CreateChildObjects(IPCMNavigatorStructureObject navObj, int modulesCount)
        {
            System.Collections.ArrayList functionBlocks;
            System.Collections.ArrayList paramDescription;

            try
            {
                functionBlocks = (System.Collections.ArrayList)navObj.Dso.GetPropertyValue(APPLICATION_FUNCTIONS_PROPERTY, FI_OBJECTTYPE_PROPERTY_TABLE);
                paramDescription = (System.Collections.ArrayList)navObj.Dso.GetPropertyValue(PARAMETER_DESCRIPTIONS_PROPERTY, FI_OBJECTTYPE_PROPERTY_TABLE);
            }
            catch
            {
                return;
            }

            if (functionBlocks == null)
                functionBlocks = new System.Collections.ArrayList();

            if (paramDescription == null)
                paramDescription = new System.Collections.ArrayList();

            String tempDataLocation = "";
            tempDataLocation = Path.Combine(navObj.Kernel.PCMDataLocation, "FIConPackTemp");

            if (Directory.Exists(tempDataLocation) == true)
            {
                Directory.Delete(tempDataLocation, true);
            }
            Directory.CreateDirectory(tempDataLocation);

            System.Collections.ArrayList filteredFunctionFiles = new System.Collections.ArrayList();

            String notFoundFunctions = "";
            String notFoundParam = "";

            foreach (string fileName in functionBlocks)
                if (File.Exists(fileName) == true)
                    filteredFunctionFiles.Add(fileName);
                else
                {
                    if (notFoundFunctions.Length > 0)
                        notFoundFunctions += ", ";
                    notFoundFunctions += Path.GetFileNameWithoutExtension(Path.GetFileName(fileName));
                }
            foreach (string fileName in paramDescription)
                if (File.Exists(fileName) == true)
                {
                    filteredFunctionFiles.Add(fileName);
                }
                else
                {
                    if (notFoundParam.Length > 0)
                    {
                        notFoundParam += ", ";
                    }
                    notFoundParam += Path.GetFileNameWithoutExtension(Path.GetFileName(fileName));
                    filteredFunctionFiles.Remove(Path.Combine(m_commDescriptionPath, Path.GetFileName(fileName)));
                    if (notFoundFunctions.IndexOf(Path.GetFileNameWithoutExtension(Path.GetFileName(fileName))) < 0)
                    {
                        if (notFoundFunctions.Length > 0)
                        {
                            notFoundFunctions += ", ";
                        }
                        notFoundFunctions += Path.GetFileNameWithoutExtension(Path.GetFileName(fileName));
                    }
                }



            if (navObj.StructureType == DataStructureType.Unit)
            {
                if (notFoundParam != "")
                {

                    MessageBox.Show(resourceManager.GetString("unknownFunctionBlocks") + "\n\n" + notFoundParam,
                                resourceManager.GetString("import"),
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Warning);
                }

            }
            else
            {
                if (notFoundFunctions != "")
                {
                    MessageBox.Show(resourceManager.GetString("unknownFunctionBlocks") + "\n\n" + notFoundFunctions,
                              resourceManager.GetString("import"),
                              MessageBoxButtons.OK,
                              MessageBoxIcon.Warning);
                }
            }



            if (filteredFunctionFiles.Count == 0)
            {
                MessageBox.Show(resourceManager.GetString("noFunctions"),
                                resourceManager.GetString("import"),
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Warning);
                return;
            }


            SCLFileGenerator.SCLFileGenerator sclFileGenerator = new SCLFileGenerator.SCLFileGenerator();
            System.Xml.XmlDocument xmlCIDDoc = null;
            String IEDConfigurationFileLocation = "";

            String[] filteredFunctionFilesStringArray = (String[])filteredFunctionFiles.ToArray(typeof(string));


            string xmlName = "";





            /////////////////****************** Generating SCL file *******************///////////////////////////

            if (filteredFunctionFiles.Count > 0)
            {
                try
                {

                    String moduleName = String.Empty;

                    if (navObj.Kernel.ProductID == "CET_SPAZC40X")
                    {
                        if (navObj.Dso.HasProperty("Module-Name"))
                        {
                            moduleName = navObj.Dso.GetPropertyValue("Module-Name").ToString();
                        }
                        else
                        {
                            moduleName = navObj.Caption;
                        }
                    }
                    else
                    {
                        moduleName = navObj.Caption;
                    }

                    xmlCIDDoc = sclFileGenerator.CreateSCLFile(
                        filteredFunctionFilesStringArray, // Function and parameter description files
                        new string[0], // List of PAR-files
                        "HeaderID", // Header reference. 
                        moduleName, // Name of the IED
                        m_iedType, // Type of the IED

                        "", // Title used in the created Header
                        m_commDescriptionPath, // Path to the communication description directory
                        navObj.PCMObjectType.Name, // Object type of the IED
                        navObj.GetParent().PCMObjectType.Name, // Object type of the parent
                        navObj.GetParent().Caption, // Caption of the parent
                        false,
                        false,
                        modulesCount);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(resourceManager.GetString("operationWasCanceled") + "\n\n" + resourceManager.GetString("unableToCreateCID") + "\n\n" + Helper.GetInnerErrors(ex),
                                        resourceManager.GetString("import"),
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Error);
                    return;
                }

                // Saving the ied configuration file
                try
                {
                    IEDConfigurationFileLocation = Path.Combine(navObj.Kernel.PCMDataLocation, "FIConPackImportedCID");

                    if (Directory.Exists(IEDConfigurationFileLocation) != true)
                        Directory.CreateDirectory(IEDConfigurationFileLocation);

                    if (navObj.Kernel.ProductID == "CET_SPAZC40X")
                        xmlCIDDoc.Save(Path.Combine(IEDConfigurationFileLocation, navObj.Caption + "_" + GetProtocol(navObj) + ".cid"));
                    else
                        xmlCIDDoc.Save(Path.Combine(IEDConfigurationFileLocation, navObj.Dso.GetPropertyValue("Module-Name").ToString() + "_" + GetProtocol(navObj) + ".cid"));


                }
                catch (System.Exception ie)
                {
                    new PCMToolException(ie.Message, Category.Error);
                }

                xmlName = Path.Combine(IEDConfigurationFileLocation, navObj.Dso.GetPropertyValue("Module-Name").ToString() + "_" + GetProtocol(navObj) + ".cid");
            }



            ////////--To Import the IED config file using the PCM Wizards--\\\\\\\\



            if (navObj.Kernel.ProductID == "PCM600" || navObj.Kernel.ProductID == "PCMFRAME")
            {
                //// for PCM600
                PCMImport(navObj, xmlName, tempDataLocation);
            }
            else
            {
                try
                {
                    Directory.Delete(tempDataLocation, true);
                }
                catch
                { }

                if (navObj.Kernel.ProductID == "COM_610" || navObj.Kernel.ProductID == "COM600")
                {
                    //// for COM600
                    COMImport(navObj, xmlName);
                }
            }
        }

        /// <summary>
        /// Method to move the imported modules to the network structure
        /// </summary>
        /// <param name="navObj"></param>
        public void MoveModules(ref IPCMNavigatorStructureObject navObj)
        {
            // move all the imported modules to the network folder
            IPCMNavigatorStructure[] networkStructures = navObj.Kernel.Navigator.GetStructures();

            IPCMNavigatorStructure newStructure = null;

            foreach (IPCMNavigatorStructure networkStructure in networkStructures)
            {
                if (networkStructure.StructureType.Equals(DataStructureType.Network))
                {
                    newStructure = networkStructure;
                }
            }

            newStructure.MoveObject(navObj, navObj.GetParent().GetParent());
        }

        /// <summary>
        /// Method to Import the ied config file using the COM600
        /// Import Wizard
        /// </summary>
        /// <param name="navObj"></param>
        public void COMImport(IPCMNavigatorStructureObject navObj, String fileLocation)
        {
            ISCLImport sclImport = (ISCLImport)navObj.Kernel.GetToolDescriptorInstance("SCLImport");
            if (sclImport == null)
            {
                MessageBox.Show("Cannot find the SCLImport tool");
                return;
            }
            try
            {
                String moduleName = navObj.Dso.GetPropertyValue("Module-Name").ToString();
                sclImport.Import(fileLocation, moduleName, navObj);
            }
            catch
            {
                MessageBox.Show("Could not Import");
            }
        }

        /// <summary>
        /// Method to Import the ied config file using the PCM600
        /// SCLHandler.
        /// </summary>
        /// <param name="navObj"></param>
        public void PCMImport(IPCMNavigatorStructureObject navObj, String fileLocation, String tempFolder)
        {
            bool bDone = false;

            if (navObj.StructureType == DataStructureType.Unit)
            {
                try
                {
                    object importOptions = null;
                    object importType = null;
                    object objectTypeHandling = null;
                    object techKeyDesignation = null;
                    object mySCLHandler = null;

                    Assembly sclHandlerCommonAssmebly = Assembly.LoadWithPartialName("DRAVEVIO.PCM.SCLHandlerCommon");

                    Type enumType = sclHandlerCommonAssmebly.GetType("DRAVEVIO.PCM.SCLHandlerCommon.enumImportType");
                    Type objTypeHandlingType = sclHandlerCommonAssmebly.GetType("DRAVEVIO.PCM.SCLHandlerCommon.enumObjectTypeHandling");
                    Type techTypeHandlingType = sclHandlerCommonAssmebly.GetType("DRAVEVIO.PCM.SCLHandlerCommon.enumTechKeyDesignation");

                    if (enumType.IsEnum)
                    {
                        importType = enumType.GetField("Update").GetValue("Update");
                    }

                    if (objTypeHandlingType.IsEnum)
                    {
                        objectTypeHandling = objTypeHandlingType.GetField("DontImportUnknown").GetValue("DontImportUnknown");
                    }

                    if (techTypeHandlingType.IsEnum)
                    {
                        techKeyDesignation = techTypeHandlingType.GetField("ConvertIEC61346").GetValue("ConvertIEC61346");
                    }

                    object[] ImportOptionsConstructorParameters = { importType, techKeyDesignation, objectTypeHandling, null, false, true };

                    importOptions = sclHandlerCommonAssmebly.CreateInstance("DRAVEVIO.PCM.SCLHandlerCommon.SCLImportOptions", true, BindingFlags.Default, null, ImportOptionsConstructorParameters, null, null);

                    mySCLHandler = navObj.Kernel.GetToolDescriptorInstance("SCLHandler");
                    if (mySCLHandler == null)
                    {
                        MessageBox.Show(resourceManager.GetString("operationWasCanceled"));
                    }

                    try
                    {
                        Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);

                        object[] SCLHandlerParameters = { navObj, fileLocation, importOptions };

                        mySCLHandler.GetType().InvokeMember("ImportSCL", System.Reflection.BindingFlags.InvokeMethod, null, mySCLHandler, SCLHandlerParameters);
                    }
                    catch (Exception)
                    {
                        MessageBox.Show(resourceManager.GetString("operationWasCanceled"));
                        return;
                    }


                    bDone = true;

                    try
                    {
                        Directory.Delete(tempFolder, true);
                    }
                    catch
                    { }
                }
                catch
                {
                    bDone = false;
                }
            }

            if (!bDone)
            {
                IPCMSCLHandler sclHandler = (IPCMSCLHandler)navObj.Kernel.GetToolDescriptorInstance("SCLHandler");

                if (sclHandler == null)
                {
                    MessageBox.Show(resourceManager.GetString("operationWasCanceled") + "\n\n" + resourceManager.GetString("sclImportToolNotFound"),
                                resourceManager.GetString("import"),
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
                }
                else
                {
                    try
                    {
                        sclHandler.ImportSCL(navObj, fileLocation);
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show(resourceManager.GetString("operationWasCanceled") + "\n\n" + Helper.GetInnerErrors(e),
                                                resourceManager.GetString("import"),
                                                MessageBoxButtons.OK,
                                                MessageBoxIcon.Error);
                    }
                    finally
                    {
                        try
                        {
                            Directory.Delete(tempFolder, true);
                        }
                        catch
                            { }
                    }
                }
            }
        }




        /// <summary>
        /// Method to export the IED
        /// </summary>
        /// <param name="nso">IPCMNavigatorStructureObject</param>
        /// <returns>
        /// Bool depending on the SCLHandler close and cancel buttons event in IED Configuration.
        /// </returns>
        public bool ExportFile(IPCMNavigatorStructureObject nso)
        {
            bool bExportSuccessfullyCompleted = true;

            IPCMSCLHandler sclHandler = (IPCMSCLHandler)nso.Kernel.GetToolDescriptorInstance("SCLHandler");

            if (sclHandler == null)
            {
                MessageBox.Show(resourceManager.GetString("operationWasCanceled") + "\n\n" + resourceManager.GetString("sclHandlerNotFound"),
                                resourceManager.GetString("export"),
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);

                return false;
            }
            else
            {
                try
                {
                    sclHandler.ExportSCL(nso);
                }
                catch (Exception e)
                {
                    MessageBox.Show(resourceManager.GetString("operationWasCanceled") + "\n\n" + Helper.GetInnerErrors(e),
                                        resourceManager.GetString("export"),
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Error);
                    bExportSuccessfullyCompleted = false;
                }
            }

            return bExportSuccessfullyCompleted;
        }



        public bool ImportFile(IPCMNavigatorStructureObject nso)
        {
            System.Windows.Forms.OpenFileDialog dlgOpen = new System.Windows.Forms.OpenFileDialog();
            dlgOpen.DefaultExt = "cid";
            dlgOpen.FilterIndex = 0;
            dlgOpen.Filter = "IED Configuration files (*.cid)|*.cid";
            dlgOpen.InitialDirectory = @"D:\";

            bool bImportSuccessfullyCompleted = true;

            if (dlgOpen.ShowDialog() == DialogResult.OK)
            {

                if (nso.Dso.HasProperty("IEDType"))
                {
                    nso.Dso.SetPropertyValue("IEDType", nso.Dso.GetPropertyValue("IEDType"));
                }


                ISCLImport import = (ISCLImport)nso.Kernel.GetToolDescriptorInstance("SCLImport");
                if (import == null)
                {
                    MessageBox.Show(resourceManager.GetString("operationWasCanceled") + "\n\n" + resourceManager.GetString("sclHandlerNotFound"),
                                resourceManager.GetString("export"),
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);

                    return false;
                }
                else
                {
                    try
                    {
                        import.Import(dlgOpen.FileName, nso.Caption, nso);
                    }
                    catch (System.Exception ie)
                    {
                        MessageBox.Show(resourceManager.GetString("operationWasCanceled") + "\n\n" + Helper.GetInnerErrors(ie),
                                                resourceManager.GetString("import"),
                                                MessageBoxButtons.OK,
                                                MessageBoxIcon.Error);
                        bImportSuccessfullyCompleted = false;
                    }
                }
            }
            else
                bImportSuccessfullyCompleted = false;

            return bImportSuccessfullyCompleted;
        }


    }

    public class WizardXML
    {
        private const string PATH_MODULE_MAPPINGS = "SPACOM_module_mappings.xml";

        private XmlTextReader xReader = null;
        private string path = string.Empty;

        internal WizardXML(string ConnectivityPackagePath)
        {
            try
            {
                path = Path.Combine(ConnectivityPackagePath, PATH_MODULE_MAPPINGS);
            }
            catch
            {
                MessageBox.Show("error");
            }
        }

        //This will operate on Modules tag and return a hashtable.
        public Hashtable GetModulesFromXML()
        {
            Hashtable moduleNames = new Hashtable();
            moduleNames.Add(string.Empty, string.Empty);

            AccessFile();

            while (xReader.Read())
            {
                if (xReader.LocalName.Equals("terminal"))
                {
                    if (xReader.NodeType == XmlNodeType.EndElement)
                        continue;
                    xReader.Read();

                    while (true)
                    {
                        if (xReader.LocalName.Equals("terminal") && xReader.NodeType == XmlNodeType.EndElement)
                            break;
                        if (xReader.LocalName.Equals("module") && xReader.NodeType != XmlNodeType.EndElement)
                        {
                            string moduleDescription = xReader.GetAttribute("description");


                            string moduleName = xReader.ReadInnerXml().ToString();
                            if (!moduleNames.Contains(moduleName))
                                moduleNames.Add(moduleName, moduleDescription);
                        }
                        else xReader.Read();
                    }
                }
            }
            xReader.Close();
            return moduleNames;
        }


        public ArrayList GetModulesFromXML(string type)
        {
            ArrayList moduleNames = new ArrayList();
            AccessFile();

            while (xReader.Read())
            {
                if (xReader.LocalName.Equals("terminal"))
                {
                    if (xReader.NodeType == XmlNodeType.EndElement)
                        continue;

                    if (xReader.GetAttribute("name").Equals(type))
                    {
                        xReader.Read();
                        while (true)
                        {
                            if (xReader.LocalName.Equals("terminal") && xReader.NodeType == XmlNodeType.EndElement)
                                break;
                            if (xReader.LocalName.Equals("module") && xReader.NodeType != XmlNodeType.EndElement)
                            {
                                moduleNames.Add(xReader.ReadInnerXml());
                            }
                            else xReader.Read();
                        }
                        break;
                    }
                }
            }
            xReader.Close();
            return moduleNames;
        }



        public Hashtable GetTypesFromXML()
        {
            Hashtable protocolTypes = new Hashtable();
            AccessFile();

            while (xReader.Read())
            {
                if (xReader.LocalName.Equals("rack"))
                {
                    if (xReader.NodeType == XmlNodeType.EndElement)
                        continue;

                    xReader.Read();
                    while (true)
                    {
                        if (xReader.LocalName.Equals("rack") && xReader.NodeType == XmlNodeType.EndElement)
                            break;
                        if (xReader.LocalName.Equals("module") && xReader.NodeType != XmlNodeType.EndElement)
                        {
                            string moduleDescription = xReader.GetAttribute("description");

                            string moduleName = xReader.ReadInnerXml().ToString();
                            if (!protocolTypes.Contains(moduleName))
                                protocolTypes.Add(moduleName, moduleDescription);
                        }
                        else xReader.Read();
                    }
                    break;
                }
            }
            xReader.Close();
            return protocolTypes;
        }


        internal ArrayList GetRackNames()
        {
            ArrayList RackNames = new ArrayList();

            AccessFile();
            while (xReader.Read())
            {
                if (xReader.LocalName.Equals("racks"))
                {
                    if (xReader.NodeType == XmlNodeType.EndElement)
                        continue;
                    xReader.Read();

                    while (true)
                    {
                        if (xReader.LocalName.Equals("racks") && xReader.NodeType == XmlNodeType.EndElement)
                            break;
                        if (xReader.LocalName.Equals("spacomrack") && xReader.NodeType != XmlNodeType.EndElement)
                        {
                            RackNames.Add(xReader.GetAttribute("name"));
                            xReader.Read();
                        }
                        else
                            xReader.Read();
                    }
                    break;
                }
            }
            xReader.Close();

            return RackNames;
        }

        private void AccessFile()
        {
            lock (this)
            {
                xReader = new XmlTextReader(path);
                xReader.XmlResolver = null;
            }
        }
    }
}
