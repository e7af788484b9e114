/*
 * Imports an SCL file into a navigator structure object and reads names and types out of SCL/CID
 * files. ImportFile acts only on compound object types. It first builds an import-options object
 * by reflection from the SCLHandlerCommon assembly and calls ImportSCL on the "SCLHandler" tool by
 * late binding; if that setup throws, it falls back to the IPCMSCLHandler interface call. The
 * three reader methods each load the file on their own and catch every exception, so callers get
 * an empty or partial result instead of an exception. GetCidModNameFromSCL and GetIEDTypeFromSCL
 * share the validating reader settings and the m_reader field.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Reflection;

using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.Utility.Exceptions;

namespace ObjectTypeWizard
{
    public class IEC61850Configuration
    {
        /// <summary>
        /// Holds the reader opened by the latest GetCidModNameFromSCL or GetIEDTypeFromSCL call;
        /// each call overwrites it and closes it before returning.
        /// </summary>
        private XmlReader m_reader = null;
        private XmlReaderSettings m_xmlReaderSettings = null;

        public IEC61850Configuration()
        { // IEC61850 Config Constructor
            // Built once and reused by every XmlReader this class creates.
            m_xmlReaderSettings = new XmlReaderSettings();
            m_xmlReaderSettings.ValidationType = ValidationType.Schema;
            // The handler attached here throws on any validation event, which ends the read in
            // progress.
            m_xmlReaderSettings.ValidationEventHandler += new ValidationEventHandler(xmlReaderSettings_ValidationEventHandler);
        } //end constructor

        /// <summary>
        /// Imports sclFileName into nso only when nso is a compound object type; for any other
        /// structure type the method returns without doing anything.
        /// </summary>
        internal void ImportFile(IPCMNavigatorStructureObject nso, string iedName, string sclFileName, IPCMNavigatorStructureObject commParentNso) {
            const string updateString = "Update";
            const string DontImportString = "DontImportUnknown";
            const string ConvertIEC61346String = "ConvertIEC61346";

            bool scxcConversion = false;

            // An empty name, not a null one, is treated as a cancelled operation and stops before
            // any import.
            if (iedName == "") {
                MessageBox.Show(ObjectTypeWizardMain.resourceManager.GetString("operationWasCanceled"));
                return;
            }

            if (nso.StructureType == DRAVEVIO.PCM.Data.EnumTypes.DataStructureType.SACompoundObjectType) {
                //Attempt an SCXC based import

                try {
                    #region Load Assembly, Get Parameters

                    object importOptionType = null;
                    object convertOption = null;
                    object sclImportOptions = null;
                    object techKeyDesignation = null;

                    //Load the SCLHandler common assembly
                    Assembly aSCLImportCommon = Assembly.LoadWithPartialName("DRAVEVIO.PCM.SCLHandlerCommon");

                    //Load the types stored in the common assembly
                    Type sclImportOptionType = aSCLImportCommon.GetType(@"DRAVEVIO.PCM.SCLHandlerCommon.enumImportType");
                    Type sclImportUnknownType = aSCLImportCommon.GetType(@"DRAVEVIO.PCM.SCLHandlerCommon.enumObjectTypeHandling");
                    Type techKeyDesignationType = aSCLImportCommon.GetType(@"DRAVEVIO.PCM.SCLHandlerCommon.enumTechKeyDesignation");

                    //Assign values from the common assembly to our local variables, Update is default, IEC61346 is needed
                    if (sclImportOptionType.IsEnum) { importOptionType = sclImportOptionType.GetField(updateString).GetValue(updateString); }
                    // Enum members are static fields, so GetValue ignores its argument and returns
                    // the boxed member; if a type is not an enum, its variable stays null and null
                    // goes to the constructor.
                    if (sclImportUnknownType.IsEnum) { convertOption = sclImportUnknownType.GetField(DontImportString).GetValue(DontImportString); }
                    // These three values, followed by literal null, false and true, are passed
                    // positionally to the SCLImportOptions constructor, so their order must match
                    // its parameter list.
                    if (techKeyDesignationType.IsEnum) { techKeyDesignation = techKeyDesignationType.GetField(ConvertIEC61346String).GetValue(ConvertIEC61346String); }

                    //Define the parameters that will be used to create an instance of the SCLImportOptions type, Declare & populate the parameter array
                    object[] constructorParameters = new object[] {
                            importOptionType,
                            techKeyDesignation,
                            convertOption,
                            null,
                            false,
                            true
                        };

                    //Create an instance of the import options type
                    sclImportOptions = aSCLImportCommon.CreateInstance(@"DRAVEVIO.PCM.SCLHandlerCommon.SCLImportOptions", true, BindingFlags.Default, null, constructorParameters, null, null);
                    #endregion

                    //Instantiate the SCLHandler
                    object SCLHandler = nso.Kernel.GetToolDescriptorInstance("SCLHandler");

                    if (SCLHandler == null) {
                        MessageBox.Show(ObjectTypeWizardMain.resourceManager.GetString("operationWasCanceled"));
                    }

                    try {
                        // Any relative path used during the import then resolves against the
                        // application's base directory rather than the current directory left by
                        // earlier UI actions.
                        Directory.SetCurrentDirectory(System.AppDomain.CurrentDomain.BaseDirectory);
                        
                        //Define the method parameters
                        object[] methodParameters = new object[] {
                        nso,
                        sclFileName,
                        sclImportOptions
                    };

                        //Do the import, checking for any errors.
                        SCLHandler.GetType().InvokeMember("ImportSCL",
                                                  BindingFlags.InvokeMethod,
                                                  null,
                                                  SCLHandler,
                                                  methodParameters);
                    } 
                    catch (Exception) {
                        // A failure inside ImportSCL on this route ends the method here; only
                        // failures in the setup above reach the outer catch and the legacy call.
                        MessageBox.Show(ObjectTypeWizardMain.resourceManager.GetString("operationWasCanceled"));
                        return;
                    }

                    //If everything went according to plan, leave now; otherwise pass to the legacy import function below
                    scxcConversion = true;

                } catch {
                    // Any exception while loading the assembly, reading the enum fields or
                    // creating the options lands here and selects the legacy route.
                    scxcConversion = false;
                }
                
                if (!scxcConversion) {
                    // The legacy route calls ImportSCL through the interface with only the object
                    // and the file name, without import options.
                    IPCMSCLHandler sclHandler = (IPCMSCLHandler)nso.Kernel.GetToolDescriptorInstance("SCLHandler");
                    if (sclHandler == null) {
                        MessageBox.Show(ObjectTypeWizardMain.resourceManager.GetString("operationWasCanceled"));
                        return;
                    }

                    try {
                        sclHandler.ImportSCL(nso, sclFileName);
                    }
                    catch (Exception) {
                        MessageBox.Show(ObjectTypeWizardMain.resourceManager.GetString("operationWasCanceled"));
                    }
                }
            }
        } //end ImportFile

        /// <summary>
        /// Streams the file with the validating settings and collects the inst attribute of each
        /// LDevice except LD0, in document order. For example, LDevice elements with inst LD0, CTRL
        /// and MEAS yield [CTRL, MEAS]. Any other exception, including one thrown by the validation
        /// handler, ends the scan and the names read so far are returned.
        /// </summary>
        internal List<string> GetCidModNameFromSCL(string filePath) {
            // Stores Channel Names
            List<string> moduleNames = new List<string>();
            try {
                // Read the CID file
                m_reader = XmlReader.Create(filePath, m_xmlReaderSettings);
                while (m_reader.Read()) {
                    // LocalName ignores any namespace prefix; end tags have no attributes, so each
                    // LDevice is handled once, at its start tag.
                    if ((m_reader.LocalName != "LDevice") || !m_reader.HasAttributes) { continue; }
                    try {
                        // GetAttribute returns null for a missing inst, and null differs from
                        // "LD0", so such an element adds a null entry.
                        if (m_reader.GetAttribute("inst") != "LD0") {
                            moduleNames.Add(m_reader.GetAttribute("inst"));
                        }
                    }
                    catch (ArgumentOutOfRangeException) {
                        // The exception object is constructed but not thrown, so the scan goes on
                        // with the next node.
                        new PCMToolException("Could not find the required attribute", DRAVEVIO.PCM.Utility.Logging.Category.PCMUtilityException);
                        continue;
                    }
                }
            }
            catch (Exception e) {
                // Created, not thrown; moduleNames is returned with whatever was added before the
                // failure.
                new PCMToolException(e.Message, DRAVEVIO.PCM.Utility.Logging.Category.StandardException);
            }
            finally {
                if (m_reader != null) {
                    m_reader.Close();
                }
            }
            // Returns Channel names
            return moduleNames;
        }

        /// <summary>
        /// Returns the FBRef text of component 1 in the SA object data of each non-LD0 logical
        /// device, with the last underscore and what follows it removed. It uses an XmlDocument and
        /// XPath, not the validating reader.
        /// </summary>
        internal List<string> GetModuleNamesFromSCL(string filePath) {
            // Stores Channel Names
            List<string> moduleNames = new List<string>();

            try {
                // Read the CID file
                XmlDocument doc = new XmlDocument();
                // With no resolver, external references in the file are not fetched while loading.
                doc.XmlResolver = null;
                doc.Load(filePath);
                XmlNamespaceManager manager = new XmlNamespaceManager(doc.NameTable);
                string prefix = "local";
                // XPath 1.0 has no default namespace, so the SCL namespace is bound to "local";
                // unprefixed names would match only elements in no namespace.
                manager.AddNamespace(prefix, @"http://www.iec.ch/61850/2003/SCL");
                prefix = prefix + ":";

                // In XPath, @inst!='LD0' is false when inst is missing, so LDevice elements
                // without inst are skipped here, unlike in GetCidModNameFromSCL.
                string xPath = "//" + prefix + @"LDevice[@inst!='LD0']/" + prefix + "Private/";
                prefix = "commonSA";
                manager.AddNamespace(prefix, @"commonSA.dravevio.com");
                prefix = prefix + ":";
                string temp = xPath;
                // The finished path descends from Private through SAObjects, Object, Application
                // and Components to the FBRef of the Component whose id is 1, all in the commonSA
                // namespace.
                xPath = temp + prefix + "SAObjects/" + prefix + "Object/" + prefix + "Application/" + prefix + "Components/" + prefix + "Component[@id='1']/" + prefix + "FBRef";

                try {
                    XmlNodeList nodes = doc.SelectNodes(xPath, manager);
                    foreach (XmlNode xNode in nodes) {
                        // A text without an underscore has no suffix and is taken whole.
                        int suffix = xNode.InnerXml.LastIndexOf('_');
                        // Only the last underscore splits: "REF_615_A" gives "REF_615".
                        moduleNames.Add(suffix < 0 ? xNode.InnerXml : xNode.InnerXml.Substring(0, suffix));
                    }
                }
                catch (System.Xml.XPath.XPathException) {
                    // Created, not thrown, so an invalid path leaves the list empty.
                    new PCMToolException("The Xpath is not valid to get the module names from the CID file", DRAVEVIO.PCM.Utility.Logging.Category.PCMUtilityException);
                }

            }
            catch (Exception e) {
                new PCMToolException(e.Message, DRAVEVIO.PCM.Utility.Logging.Category.StandardException);
            }
            finally {
                if (m_reader != null) {
                    m_reader.Close();
                }
            }
            // Returns Channel names
            return moduleNames;
        }

        /// <summary>
        /// Returns the type attribute of the first IED element that has attributes and stops
        /// scanning there. If no such element exists, or the file fails before one is found, the
        /// result is the empty string; an IED without a type attribute gives null.
        /// </summary>
        internal string GetIEDTypeFromSCL(string filePath) {
            string iedtype = string.Empty;
            try {
                // Read the CID file
                m_reader = XmlReader.Create(filePath, m_xmlReaderSettings);
                while (m_reader.Read()) {
                    if ((m_reader.LocalName != "IED") || !m_reader.HasAttributes) { continue; }
                    iedtype = m_reader.GetAttribute("type");
                    // Closed before the early return, so the reader is released on every way out
                    // of the method.
                    m_reader.Close();
                    return iedtype;
                }
                m_reader.Close();
            }
            catch (Exception) {
                // Created, not thrown; the method still returns a value.
                new PCMToolException("The CID File obtained from the SPA-ZC40x is not valid", DRAVEVIO.PCM.Utility.Logging.Category.StandardException);
                if (m_reader != null)
                    m_reader.Close();
            }
            return iedtype;
        }// end GetIEDInst

        private void xmlReaderSettings_ValidationEventHandler(object sender, ValidationEventArgs args) {
            // Thrown from inside the caller's Read, so the caller's catch block ends that scan.
            throw new PCMToolException("The CID file obtained from the SPA-ZC40x is not valid");
        }
    }//end class IEC61850Configuration
}
