/*
 * Describes a rack object type for a navigator structure and drives how its properties show in the
 * property grid. When a hardware property changes, PropertyChange flips the Browsable attribute on
 * the stored property specs so that only the settings relevant to the chosen IED type or module
 * layout stay visible. It then writes the resulting names into the VisibleProperties and
 * HiddenProperties values, which GetProperties reads to rebuild the descriptors the next time the
 * object is shown. Verbs start import, export or one of two configuration wizards, depending on
 * the kernel's product ID. Document verbs build PDF paths under the assembly folder, falling back
 * to English. The kernel reference comes from Initialize or from ObjectCreate and is needed for
 * the language lookup.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;

using DRAVEVIO.FI.ConfigurationWizard;
using System.Drawing;
using System.IO;
using System.Threading;

using DRAVEVIO.PCM.ObjectTypes;
using DRAVEVIO.PCM.ObjectTypes.FI.SPACOMxx;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.PCMInterfaces.Tools;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Communication;

using Crownwood.DotNetMagic.Controls;
using System.Reflection;

namespace DRAVEVIO.PCM.ObjectTypes.FI
{
    /// <summary>
    ///		Summary description for SPACOM.
    /// </summary>
    public class SPACOM : GlobalizedObject, IPCMObjectType, IPCMStructureHooks, IDisposable, DRAVEVIO.PCM.PCMConfigurationWizard.IPCMConfigurationWizardBroker, IPCMCommunicationMode, DRAVEVIO.PCM.Communication.IPCMSPACOMCommunication, DRAVEVIO.PCM.ObjectTypes.IPCMObjectAccess, DRAVEVIO.PCM.PCMInterfaces.Tools.IPCMDocumentViewer
    {
        #region Private Fields
        /// <summary>
        /// The path for the catalog folder. The name of the folder will be set 
        /// to the culture string. 
        /// </summary>
        private const string PATH_DOC_FILES = "Documents";

        /// <summary>
        /// Shared by every instance and by LocalizableCategoryAttribute, and passed to the base
        /// constructor. It resolves the keys used in this class, such as "description", "group",
        /// "import", "export", "startwizard" and "toolException".
        /// </summary>
        private static System.Resources.ResourceManager resourceManager = new System.Resources.ResourceManager("SPACOM.Dyn_SPACOM", System.Reflection.Assembly.GetExecutingAssembly());

        /// <summary>
        /// Both pages stay null until GetConfigurationWizard finds them by name in a new wizard.
        /// GetSPAAddressPage then hands them out by protocol name.
        /// </summary>
        Crownwood.DotNetMagic.Controls.WizardPage passSPAWizardPage = null;
        Crownwood.DotNetMagic.Controls.WizardPage passIEC61850WizardPage = null;

        /// <summary>
        /// A new wizard is created on each GetConfigurationWizard call and replaces this reference.
        /// Dispose clears it.
        /// </summary>
        ObjectTypeWizard.ObjectTypeWizardMain otw = null;
        PCMConfigurationWizard.PCMConfigurationWizard configWizard = null;
        /// <summary>
        /// Backs ConfiguredRack. GetDocumentVerbs reads that property back from the data object to
        /// decide whether an IED manual verb is offered.
        /// </summary>
        bool m_configured = false;
      
        /// <summary>
        /// These defaults are what a new object shows. IEDType SPACOM300 matches the constant
        /// VisibleProperties list, which names only Spacom300 as visible.
        /// </summary>
        private SPACOMType  spacomType  = SPACOMType.SPACOM300;
        private SPACOM100 spacom100 = SPACOM100.SPAJ_140C;
        private SPACOM300 spacom300 = SPACOM300.SPAD_346C;
        private SACO      saco          = SACO.SACO_16D1;

        /// <summary>
        /// The count fields hold enum members, not plain integers. PropertyChange turns a member
        /// name such as "Four" into 4 by parsing the name and converting it.
        /// </summary>
        private SACOModuleNumber sacoModuleNumber = SACOModuleNumber.Four;
        private SPACOMModuleNumber spacomModuleNumber  = SPACOMModuleNumber.Three;

        private ModuleType moduleType = ModuleType.SPACOM;

        private SPACOMModules spacomModule = SPACOMModules.SPCD3D53;
        private SACOModules sacoModule = SACOModules.SACO16D2B;
        private string m_imagePath = string.Empty;

        /// <summary>
        /// A single helper serves both the import verb and the export verb for the object's
        /// lifetime.
        /// </summary>
        Import import = new Import();
        /// <summary>
        /// Stays null until SetSPACOMModuleDefinitions is called. The getter hands back the same
        /// array reference that was stored.
        /// </summary>
        SPACOMModuleDefinition[] ModuleDefinitions = null;
        /// <summary>
        /// Overwritten on every GetProperties call with the collection that call rebuilds.
        /// </summary>
        PropertyDescriptorCollection properties = null;

        /// <summary>
        /// Set by Initialize and again by ObjectCreate after work on a new node. GetLanguage reads
        /// it, and its failures fall back to "EN" when the kernel is missing.
        /// </summary>
        IPCMKernel kernel = null;
        /// <summary>
        /// An empty caption means Caption reports "SPACOM". A null assignment is not equal to
        /// string.Empty, so the getter then returns null.
        /// </summary>
        private string m_caption = string.Empty;
        #endregion

        #region Localizable category
        /// <summary>
        /// CategoryAttribute asks GetLocalizedString for the display text of its category name.
        /// Here the name is used as a key into the shared resource manager. A null lookup result
        /// makes CategoryAttribute keep the name it was given.
        /// </summary>
        [AttributeUsage(AttributeTargets.Property)]
        internal class LocalizableCategoryAttribute : CategoryAttribute
        {
            public LocalizableCategoryAttribute(string name)
                : base(name)
            {
            }

            protected override string GetLocalizedString(string val)
            {
                // A key that is missing from the resources gives null here.
                return SPACOM.resourceManager.GetString(val);
            }
        }
        #endregion

        #region Public enum types
        /// <summary>
        /// Defines the types of the IED's available with SPACOM. 
        /// eg. SPACOM1xx, SPACOM3xx, SPACOM5xx, SACO
        /// </summary>
        [Flags, Editor(typeof(SingleChoiceEditor), typeof(ListboxEditor))]        
        public enum SPACOMType
        {
            /// <summary>
            /// Non Applicable case
            /// </summary>
            NA = 0,
            /// <summary>
            /// SPACOM100
            /// </summary>
            SPACOM100 = 1,
            /// <summary>
            /// SPACOM300
            /// </summary>
            SPACOM300 = 2, 
            /// <summary>
            /// SACO
            /// </summary>
            SACO = 5,
        }

        /// <summary>
        /// Defines the actual type of the SPACOM100 available with SPACOM.            
        /// </summary>
        [Flags, Editor(typeof(SingleChoiceEditor), typeof(ListboxEditor))]
        public enum SPACOM100
        {
            /// <summary>
            /// Non Applicable case
            /// </summary>
            NA = 0,
            /// <summary>
            /// SPAJ_140C
            /// </summary>
            SPAJ_140C = 1,
            /// <summary>
            /// SPAJ_141C
            /// </summary>
            SPAJ_141C = 2,
            /// <summary>
            /// SPAJ_142C
            /// </summary>
            SPAJ_142C = 3,
            /// <summary>
            /// SPAJ_144C
            /// </summary>
            SPAJ_144C = 4
        }

        /// <summary>
        /// IEC61850 and TransparentSPA share the value 0, so a value of 0 cannot tell the two names
        /// apart. Parsing either name yields the same value.
        /// </summary>
        [Flags, Editor(typeof(SingleChoiceEditor), typeof(ListboxEditor))]
        public enum FileTransferModeEnum // For backwards compatibility.. i.e .BUG GUI does not show properties from PCMInterfaces
        {
            IEC61850 = 0,
            TransparentSPA = 0,
            LONFileTransfer = 1
        }

        /// <summary>
        /// Defines the actual type of the SPACOM300 available with SPACOM.            
        /// </summary>
        [Flags, Editor(typeof(SingleChoiceEditor), typeof(ListboxEditor))]
        public enum SPACOM300
        {
            /// <summary>
            /// Non Applicable case
            /// </summary>
            NA = 0,
            /// <summary>
            /// SPAD_346C
            /// </summary>
            SPAD_346C = 1,
            /// <summary>
            /// GetRackName turns these member names into document file names by dropping
            /// underscores and upper-casing them, so SPAD_346C1 becomes "SPAD346C1".
            /// </summary>
            SPAD_346C1 = 2,              
            SPAD_346C2 = 3,            
            SPAD_346C3 = 4,            
            SPAD_346C4 = 5,            
            SPAD_346C5 = 6,            
            SPAD_346C6 = 7             
        }
        /// <summary>
        /// PropertyChange recognises data-object properties named SPACOM500 and SPACOM600 by their
        /// name text alone.
        /// </summary>
        [Flags, Editor(typeof(SingleChoiceEditor), typeof(ListboxEditor))]
        public enum SPACOM500
        {
            NA = 0,
            SPAC_531C1 = 1,
            SPAC_531C3 = 2,
            SPAC_531C5 = 3,
            SPAC_531C7 = 4,
            SPAC_533C = 5,
            SPAC_533C1 = 6,
            SPAC_533C4 = 7,
            SPAC_533C5 = 8,
            SPAC_534C = 9,
            SPAC_534C1 = 10,
            SPAC_534C2 = 11,
            SPAC_534C3 = 12,
            SPAC_534C4 = 13,
            SPAC_534C5 = 14,
            SPAC_534C6 = 15,
            SPAC_535C1 = 16,
            SPAC_535C3 = 17,
            SPAC_535C5 = 18,
            SPAC_536C1 = 19,
            SPAC_536C3 = 20,
            SPAC_536C5 = 21,
            SPAC_537C1 = 22,
            SPAC_537C3 = 23,
            SPAC_538C = 24,
            SPAC_538C1 = 25,
            SPAC_538C2 = 26,
            SPAC_538C3 = 27,
            SPAC_539C = 28,
            SPAC_539C1 = 29,
            SPAC_539C2 = 30,
            SPAC_539C3 = 31,
            SPAC_539C4 = 32,
            SPAC_539C5 = 33
        }

        [Flags, Editor(typeof(SingleChoiceEditor), typeof(ListboxEditor))]
        public enum SPACOM600
        {
            NA = 0,
            SPAC_631C1 = 1,
            SPAC_631C3 = 2,
            SPAC_631C5 = 3,
            SPAC_631C7 = 4,
            SPAC_633C = 5,
            SPAC_633C1 = 6,
            SPAC_633C4 = 7,
            SPAC_633C5 = 8,
            SPAC_6534C = 9,
            SPAC_634C1 = 10,
            SPAC_634C2 = 11,
            SPAC_634C3 = 12,
            SPAC_634C4 = 13,
            SPAC_634C5 = 14,
            SPAC_634C6 = 15
        }
        /// <summary>
        /// Defines the number of slots for SPACOM300 modules available.
        /// </summary>
        [Flags, Editor(typeof(SingleChoiceEditor), typeof(ListboxEditor))]
        public enum SPACOMModuleNumber
        {
            /// <summary>
            /// One module
            /// </summary>
            One = 1,
            /// <summary>
            /// Two modules
            /// </summary>
            Two = 2,
            /// <summary>
            /// Three modules
            /// </summary>
            Three = 3,
            /// <summary>
            /// Four modules
            /// </summary>
            Four = 4
        } 

        /// <summary>
        /// Defines the actual type of the SPACOM Module available with SPACOM.            
        /// </summary>
        public enum SPACOMModules
        {            
            /// <summary>
            /// Supports IEC61850 protocol. Uses SPA protocol for LON interfaces
            /// </summary>
            SPCD3D53 = 0,

            /// <summary>
            /// Supports IEC61850 and SPA protocol 
            /// </summary>
            SPCD2D55 = 1,

            /// <summary>
            /// Supports SPA protocol
            /// </summary>
            SPCJ4D28 = 2,

            /// <summary>
            /// Supports SPA protocol
            /// </summary>
            SPCJ4D29 = 3,

            /// <summary>
            /// Supports IEC61850 protocol (Internally first IEC 61850 to LON -> LON -> LON to SPA)        
            /// </summary>
            SPCJ4D24 = 4
        }        

        /// <summary>
        /// Defines the Type of module supported by the SPACOM1xx/3xx i.e. SACO/SPACOM.
        /// </summary>
        [Flags, Editor(typeof(SingleChoiceEditor), typeof(ListboxEditor))] 
        public enum ModuleType  // BUG 3129
        {
            /// <summary>
            /// The member text is used to build property names. TypeOfModule SACO leads
            /// PropertyChange to read "SACONumberOfModules" and to show slot properties starting
            /// with "SACOMODULE".
            /// </summary>
            SPACOM,
            SACO
        }
   
        /// <summary>
        /// Defines the type of SPACOM-SACO module available.
        /// </summary>
        [Flags, Editor(typeof(SingleChoiceEditor), typeof(ListboxEditor))]
        public enum SACO  // Added for LON/SPACOM
        {
            /// <summary>
            /// Non Applicable case
            /// </summary>
            NA = 0,
            /// <summary>
            /// These members take the implicit values 1, 2 and 3 after NA.
            /// </summary>
            SACO_16D1    ,
            SACO_16D3    ,
            SACO_64D4    
        }

        /// <summary>
        /// Defines the number of module for a SACO Module. 
        /// </summary>
        [Flags, Editor(typeof(SingleChoiceEditor), typeof(ListboxEditor))]
        public enum SACOModuleNumber
        {               
            /// <summary>
            /// The member names, not their numbers, are what PropertyChange matches against the
            /// incoming value. Only the text "One" to "Four" yields a slot count above zero.
            /// </summary>
            One = 1,
            Two = 2,
            Three = 3,
            Four = 4
        }

        /// <summary>
        /// Defines the actual type of the SACO Module available with SACO.            
        /// </summary>
        [Flags, Editor(typeof(SingleChoiceEditor), typeof(ListboxEditor))] // Changed the CD to correct ASCII Character BUG 5443
        public enum SACOModules
        {
            /// <summary>
            /// Type of the SACO module
            /// </summary>
            SACO16D2B = 0
        } 
        #endregion
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public SPACOM()
            : base(resourceManager)
        {
        } 
        #endregion

        /// <summary>
        /// Stores the kernel so later calls can reach the navigator and the user management tool.
        /// ObjectCreate may replace it later with the parent node's kernel.
        /// </summary>
        public void Initialize(IPCMKernel ker)
        {
            kernel = ker;
        }

        #region IPCMObjectType Implementation
        // IPCMObjectType
        [Browsable(false)]
        public string[] DataServers
        {
            get
            {
                return null;
            }
        }

        [LocalizableCategory("Appearance")]
        public string Description
        {
            get
            {
                // Each read of Description and Group looks the text up again in the shared
                // resources.
                return resourceManager.GetString("description");
            }
        }

        [Browsable(false)]
        public bool Visible 
        {
            get
            {
                return true;
            }
        }

        [LocalizableCategory("Appearance")]
        public string Caption
        {
            get
            {
                // Falls back to the fixed caption only for an exactly empty string.
                if (m_caption == string.Empty) return "SPACOM";
                else return m_caption;
            }
            set
            {
                m_caption = value;
            }
        }

        /// <summary>
        /// Rebuilds the grid descriptors from two backslash-separated name lists held on the data
        /// object. VisibleProperties names get Browsable true and HiddenProperties names get
        /// Browsable false. The hidden pass runs second, so a name listed in both ends up hidden.
        /// Each named descriptor is replaced by a new one created from it, with the adjusted
        /// attribute array.
        /// </summary>
        public PropertyDescriptorCollection GetProperties(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject nso)
        {
            properties = base.GetProperties();
            if (nso.Dso.HasProperty("VisibleProperties"))
            {
                // A stored value such as "Spacom300\\" splits into "Spacom300" and a trailing
                // empty entry, and the empty-name check below skips that entry.
                string[] visibleProperties = nso.Dso.GetPropertyValue("VisibleProperties").ToString().Split('\\');
                string propName;
                for (int i = 0; i < visibleProperties.Length; i++)
                {
                    propName = visibleProperties[i];
                    if (propName != null && propName != String.Empty && propName != "")
                    {
                        // The array matches the descriptor's attribute count, so each existing
                        // attribute fills exactly one slot.
                        Attribute[] attributes = new Attribute[properties[propName].Attributes.Count];
                        int attrCnt = 0;
                        foreach (Attribute attr in properties[propName].Attributes)
                        {
                            if (attr.GetType() == typeof(BrowsableAttribute))
                            {
                                // CreateProperty merges the given attributes over those of the old
                                // descriptor. This new BrowsableAttribute therefore replaces the
                                // one the old descriptor carried.
                                attributes[attrCnt] = new BrowsableAttribute(true);
                            }
                            else
                            {
                                // Attributes other than Browsable are passed as
                                // GlobalizedPropertyAttribute instances, each built from the full
                                // type name of the attribute it stands for.
                                attributes[attrCnt] = new GlobalizedPropertyAttribute(attr.GetType().ToString());
                            }
                            attrCnt++;
                        }
                        PropertyDescriptor newProps = TypeDescriptor.CreateProperty(properties[propName].ComponentType, properties[propName], attributes);
                        // Removing before adding keeps one descriptor per property name in the
                        // collection.
                        properties.Remove(properties[propName]);
                        properties.Add(newProps);
                    }
                }
            }
            if (nso.Dso.HasProperty("HiddenProperties"))
            {
                // Same rebuild as the visible pass, but the Browsable flag is forced to false.
                string[] hiddenProperties = nso.Dso.GetPropertyValue("HiddenProperties").ToString().Split('\\');
                string propName;
                for (int i = 0; i < hiddenProperties.Length; i++)
                {
                    propName = hiddenProperties[i];
                    if (propName != null && propName != String.Empty && propName != "")
                    {
                        Attribute[] attributes = new Attribute[properties[propName].Attributes.Count];
                        int attrCnt = 0;
                        foreach (Attribute attr in properties[propName].Attributes)
                        {
                            if (attr.GetType() == typeof(BrowsableAttribute))
                            {
                                attributes[attrCnt] = new BrowsableAttribute(false);
                            }
                            else
                            {
                                attributes[attrCnt] = new GlobalizedPropertyAttribute(attr.GetType().ToString());
                            }
                            attrCnt++;
                        }
                        PropertyDescriptor newProps = TypeDescriptor.CreateProperty(properties[propName].ComponentType, properties[propName], attributes);
                        properties.Remove(properties[propName]);
                        properties.Add(newProps);
                    }
                }
            }
            return properties;
        }

        /// <summary>
        /// Builds a new verb set on every call, so handlers are never shared between calls. Import
        /// and export are always present. For products "PCM600" and "PCMFRAME", import is hidden
        /// and a wizard verb leads to StartWizard. Any other product gets a "Generate
        /// Configuration" verb that leads to StartCOM610Wizard.
        /// </summary>
        public PCMVerbCollection GetVerbs(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject nso)
        {
            PCMVerbCollection pcmVerbs = new PCMVerbCollection();
            PCMVerb importVerb = new PCMVerb(resourceManager.GetString("import"));
            PCMVerb exportVerb = new PCMVerb(resourceManager.GetString("export"));

            importVerb.Click += new PCMVerbEventHandler(import_Click);
            exportVerb.Click += new PCMVerbEventHandler(export_Click);

            pcmVerbs.Add(importVerb);
            pcmVerbs.Add(exportVerb);
            // The product ID comes from the node's own kernel, not from the stored kernel field.
            if (nso.Kernel.ProductID == "PCM600" || nso.Kernel.ProductID == "PCMFRAME")
            {
                importVerb.Visible = false;
                PCMVerb verbWizard = new PCMVerb(resourceManager.GetString("startwizard"));
                verbWizard.Click += new PCMVerbEventHandler(wizard_Click);
                pcmVerbs.Add(verbWizard);
            }
            else
            {
                PCMVerb verbWizard = new PCMVerb("Generate Configuration");
                verbWizard.Click += new PCMVerbEventHandler(COM_610Wizard_Click);
                pcmVerbs.Add(verbWizard);
            }
            
            
            return pcmVerbs;
        }
        [Browsable(false)]
        public string Name
        {
            get
            {
                // GetSPACOMImage uses this name to build the image file name "SPACOM Rack.jpg".
                return "SPACOM Rack";
            }
        }

        [Browsable(false),PCMPropertyAppendContent(true)]
        public string[] ObjectTools
        {
            get
            {
                if (kernel != null)
                {
                    if (kernel.Navigator.ActiveStructure.StructureType == DataStructureType.PluginDesign)
                        return null;
                    if (kernel.Navigator.ActiveStructure.StructureType == DataStructureType.Labelling)
                        return null;
                    return null;
                }
                return null;
            }
        }
        [Browsable(false)]
        public DataStructureObjectType Type
        {
            get
            {
                return DataStructureObjectType.SPAFTNetwork;
            }
        }
        public string GetMemberObjectType(IPCMNavigatorStructureObject nso)
        {
            return "SPA Rack";
        }
        [Browsable(false)]
        public bool ParentControlByTypeEnabled
        {
            get
            {
                return true;
            }
        }
        [Browsable(false)]
        public bool ParentControlByNameEnabled
        {
            get
            {
                return true;
            }
        }

        [Browsable(false)]
        public string Group
        {
            get
            {
                return resourceManager.GetString("group"); 
            }
        }
        [Browsable(false)]
        public Image Icon
        {
            get
            {
                // Loads Icons\SPACOM.ico under the folder found by GetAssemblyFolderPath on every
                // read. Image.FromFile throws FileNotFoundException when the file is absent.
                string assemblyFolderPath = Path.Combine(this.GetAssemblyFolderPath(), "Icons");
                return Image.FromFile(Path.Combine(assemblyFolderPath, "SPACOM" + ".ico"));
            }
        }
        /// <summary>
        /// In plugin design the rack may sit under a SPA subnetwork, an IEC61850 dongle or a bay.
        /// In labelling it may sit only under CT_VT. Other structure types get null.
        /// </summary>
        public DataStructureObjectType[] GetAcceptedParentsByType(DRAVEVIO.PCM.Data.EnumTypes.DataStructureType dst)
        {
            if (dst.Equals(DataStructureType.PluginDesign))
            {
                DataStructureObjectType[] childNodes = { DataStructureObjectType.SPASubnetwork, DataStructureObjectType.IEC61850Dongle, DataStructureObjectType.Bay }; // Added the bay as per the request from FI
                return childNodes;
            }
            else if (dst.Equals(DataStructureType.Labelling))
            {
                DataStructureObjectType[] childNodes = { DataStructureObjectType.CT_VT };
                return childNodes;
            }
            else
                return null;
        }
        public string[] GetAcceptedParentsByName(DRAVEVIO.PCM.Data.EnumTypes.DataStructureType dst)
        {
            // Unlike the type-based list, the accepted parent names do not depend on dst. The same
            // four names come back for every structure type.
            string[] parentNames = new string[4];
            parentNames[0] = "SPA Subnetwork";
            parentNames[1] = "IEC61850 Dongle";
            parentNames[2] = "IEC61850 Dongle 1.1.1";
            parentNames[3] = "Bay"; // Added the bay as per the request from FI

            return parentNames;
        }
        #endregion

        #region IPCMStructureHooks Implementation


        public void ObjectCaptionChange(IPCMNavigatorStructureObject selectedNso, string currentCaption, string newCaption)
        {
        }

        /// <summary>
        /// Reacts to one changed property by name. IEDType, the hardware-choice properties,
        /// TypeOfModule, the two module counts and the eight module slots each have their own
        /// block, and each block recomputes visibility and coerces the stored value to its enum.
        /// Every change except one to the list properties themselves ends by rewriting
        /// VisibleProperties and HiddenProperties from the current Browsable flags.
        /// </summary>
        public void PropertyChange(string tableName, string propertyName, object oldPropertyValue, object newPropertyValue, DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject selectedNso)
        {
            if (propertyName == "IEDType")
            {
                // A value that does not already have the enum type, such as text, is matched
                // case-insensitively against SPACOMType names and written back as the parsed
                // member. With no match, the spec's default value is written and any failure doing
                // so is swallowed.
                if (newPropertyValue.GetType() != typeof(SPACOMType))
                {
                    object objType = null;
                    bool isValidValue = false;
                    foreach (string strValue in Enum.GetNames(typeof(SPACOMType)))  
                    {
                        if (String.Compare(strValue.ToUpperInvariant(), (newPropertyValue.ToString()).ToUpperInvariant(), true, System.Globalization.CultureInfo.InvariantCulture).Equals(0))
                        {
                            objType = Enum.Parse(typeof(SPACOMType), strValue, true);
                            isValidValue = true;
                            break;
                        }
                    }
                    if (isValidValue)
                        selectedNso.Dso.SetPropertyValue(propertyName, objType);
                    else
                    {

                        new PCMToolException(newPropertyValue.ToString() + resourceManager.GetString("isNotValidPropertyFor") + resourceManager.GetString("IEDType"));
                        try
                        {

                            selectedNso.Dso.SetPropertyValue(propertyName, selectedNso.Dso.GetPropertySpec(propertyName).DefaultValue);
                        }
                        catch { }
                    }
                }
                else
                {
                    int k = 0;
                    foreach (PropertySpec ps in selectedNso.Dso.GetPropertyTable().Properties)
                    {
                        k++;
                        string propName = ps.Name.ToUpperInvariant();
                        // Only the hardware-related specs are touched. Of these, only the one
                        // whose upper-cased name equals the new IEDType text stays visible. For
                        // example, IEDType SPACOM300 shows Spacom300 and hides Spacom100, Saco,
                        // TypeOfModule, both counts and all eight slots.
                        if (propName == "SPACOM300" || propName == "SPACOM100" || propName == "SPACOM500" || propName == "SACO" ||
                            propName == "SPACOM600" || propName.EndsWith("NUMBEROFMODULES") || propName == "TYPEOFMODULE" ||
                            propName.StartsWith("SPACOMMODULE") || propName.StartsWith("SACOMODULE"))
                        {
                            if (newPropertyValue.ToString().ToUpperInvariant() == propName)
                            {
                                SetBrowsableAttribute(ps, true);
                            }
                            else
                                SetBrowsableAttribute(ps, false);


                            // With IEDType NA, the module layout is shown instead of a hardware
                            // choice. TypeOfModule, the count property of the current module type
                            // and the slots up to that count become visible.
                            if (newPropertyValue.ToString().ToUpperInvariant() == "NA")
                            {
                                string spacom_saco = string.Empty;
                                if (selectedNso.Dso.HasProperty("TypeOfModule"))
                                {
                                    spacom_saco = selectedNso.Dso.GetPropertyValue("TypeOfModule").ToString();
                                }
                                // With no count property for the current module type, the count
                                // stays 0 and every slot of that type is hidden.
                                int  moduleNumbers = 0;
                                if (selectedNso.Dso.HasProperty(spacom_saco + "NumberOfModules"))
                                {
                                    moduleNumbers = Convert.ToInt32(selectedNso.Dso.GetPropertyValue(spacom_saco + "NumberOfModules"));
                                }

                                // Dropping the last character turns "SPACOM" into "SPACO" and
                                // "SACO" into "SAC". The length test above 9 leaves out names of
                                // exactly nine characters such as SPACOM300, so "SPACOMMODULE3"
                                // counts as a slot and "SPACOM300" does not. This step relies on
                                // TypeOfModule holding a non-empty value, since an empty one makes
                                // Substring(0, -1) throw.
                                if (propName.Length > 9 && propName.StartsWith(spacom_saco.Substring(0, spacom_saco.Length - 1).ToUpperInvariant()) && (!propName.EndsWith("NUMBEROFMODULES")))
                                {
                                    // The slot number is the last character of the spec name, so
                                    // slot property names must end in a single digit. With a count
                                    // of Two, slot 3 is hidden and slot 2 is shown.
                                    int moduleNumber = Convert.ToInt32(ps.Name.Substring(ps.Name.Length - 1, 1));
                                    if (moduleNumber <= moduleNumbers)
                                    {
                                        SetBrowsableAttribute(ps, true);
                                    }
                                    else
                                        SetBrowsableAttribute(ps, false);
                                }
                                else
                                {
                                    // Among the non-slot specs, the count property of the current
                                    // module type stays visible, and so does TypeOfModule.
                                    if (((propName == "SPACOMNUMBEROFMODULES") && (spacom_saco == "SPACOM")) || ((propName == "SACONUMBEROFMODULES") && (spacom_saco == "SACO")) || (propName == "TYPEOFMODULE"))
                                    {
                                        SetBrowsableAttribute(ps, true);
                                    }
                                    else
                                        SetBrowsableAttribute(ps, false);
                                        
                                }
                            }

                         }
                    }

                    // The chosen type's text is mirrored into SCLIedType whenever the data object
                    // has that property.
                    if (selectedNso.Dso.HasProperty("SCLIedType"))
                        selectedNso.Dso.SetPropertyValue("SCLIedType", newPropertyValue.ToString());            
                    
                }
            }
            if (propertyName.ToUpperInvariant() == "SPACOM300" || propertyName.ToUpperInvariant() == "SPACOM100" || propertyName.ToUpperInvariant() == "SPACOM500"
                || propertyName.ToUpperInvariant() == "SACO" || propertyName.ToUpperInvariant() == "SPACOM600")
            {
                // The current value of the matching class property is used only for its enum type,
                // which SetPropertyValue needs in order to coerce the incoming value.
                object objType = null;
                switch (propertyName.ToUpperInvariant())
                { 
                    case "SPACOM100": 
                        objType = Spacom100;
                        break;
                    case "SPACOM300":
                        objType = Spacom300;
                        break;
                    case "SPACOM500":
                        break;
                    case "SAPCOM600":
                        break;
                    case "SACO":
                        objType = Saco;
                        break;
                }
                SetPropertyValue(objType, propertyName, newPropertyValue, selectedNso);
            }
            if (propertyName.ToUpperInvariant() == "TYPEOFMODULE")
            {
                // The count is read back from the data object, not from this class's fields. It is
                // read from the property named after the new type, so for SACO it comes from
                // "SACONumberOfModules".
                int moduleNumbers = 0;
                string spacom_Saco = newPropertyValue.ToString();
                if (selectedNso.Dso.HasProperty(spacom_Saco + "NumberOfModules"))
                {
                    moduleNumbers = Convert.ToInt32(selectedNso.Dso.GetPropertyValue(spacom_Saco + "NumberOfModules"));
                }

                foreach (PropertySpec ps in selectedNso.Dso.GetPropertyTable().Properties)
                {
                    if ((ps.Name.ToUpperInvariant().StartsWith("SPACOMMODULE") || ps.Name.ToUpperInvariant().StartsWith("SACOMODULE")))
                    {
                        // A slot is shown only if its name starts with the new module type and its
                        // trailing digit is within the count. With SPACOM and Three, SPACOMModule1
                        // to 3 are shown, while SPACOMModule4 and all SACO slots are hidden.
                        int moduleNumber = Convert.ToInt32(ps.Name.Substring(ps.Name.Length - 1, 1));
                        if (ps.Name.ToUpperInvariant().StartsWith(newPropertyValue.ToString().ToUpperInvariant()) && moduleNumber <= moduleNumbers)
                        {
                            SetBrowsableAttribute(ps, true);
                        }
                        else
                            SetBrowsableAttribute(ps, false);
                    }
                    if ((ps.Name.ToUpperInvariant().StartsWith("SPACOMNUMBER") || ps.Name.ToUpperInvariant().StartsWith("SACONUMBER")))
                    {
                        // Of the two count properties, only the one for the new module type stays
                        // visible.
                        if ((ps.Name.ToUpperInvariant().StartsWith("SPACOMNUMBER") && spacom_Saco == "SPACOM") || ((ps.Name.ToUpperInvariant().StartsWith("SACONUMBER") && spacom_Saco == "SACO")))
                        {
                            SetBrowsableAttribute(ps, true);

                        }
                        else
                        {    SetBrowsableAttribute(ps, false);
                        }
                    }
                }
                // TypeOfModule's current value supplies the ModuleType enum that SetPropertyValue
                // parses against.
                object objType = TypeOfModule;
                SetPropertyValue(objType, propertyName, newPropertyValue, selectedNso);
            }

            if (propertyName.ToUpperInvariant().EndsWith("NUMBEROFMODULES"))
            {
                object objType = null;
                int moduleNumbers = 0;
                // The enum matching the changed count property is used to turn the new count into a
                // number. The foreach has no break, but enum names are distinct, so at most one
                // entry matches. With no match, moduleNumbers stays 0 and every slot is hidden.
                if (propertyName.ToUpperInvariant().StartsWith("SPACOM"))
                {
                    foreach (string strValue in Enum.GetNames(typeof(SPACOMModuleNumber)))  
                    {
                        if (String.Compare(strValue.ToUpperInvariant(), (newPropertyValue.ToString()).ToUpperInvariant(), true, System.Globalization.CultureInfo.InvariantCulture).Equals(0))
                        {                        
                            moduleNumbers = Convert.ToInt32(Enum.Parse(typeof(SPACOMModuleNumber), strValue, true));  
                        }
                    }
                    objType = SPACOMNumberOfModules;
                }
                else
                {
                    foreach (string strValue in Enum.GetNames(typeof(SACOModuleNumber)))  
                    {
                        if (String.Compare(strValue.ToUpperInvariant(), (newPropertyValue.ToString()).ToUpperInvariant(), true, System.Globalization.CultureInfo.InvariantCulture).Equals(0))
                        {
                            moduleNumbers = Convert.ToInt32(Enum.Parse(typeof(SACOModuleNumber), strValue, true));                           
                        }
                    }
                    objType = SACONumberOfModules;
                }
                // Slot visibility is recomputed from the module type stored on the data object and
                // the newly parsed count. With type SPACOM and count Two, SPACOMModule1 and 2 are
                // shown, and SPACOMModule3, 4 and every SACO slot are hidden.
                foreach (PropertySpec ps in selectedNso.Dso.GetPropertyTable().Properties)
                {
                    if ((ps.Name.ToUpperInvariant().StartsWith("SPACOMMODULE") || ps.Name.ToUpperInvariant().StartsWith("SACOMODULE")))
                    {
                        int moduleNumber = Convert.ToInt32(ps.Name.Substring(ps.Name.Length - 1, 1));
                        string TypeOfModuleValue = string.Empty;
                        // Without a TypeOfModule value the prefix is empty, and every name starts
                        // with an empty string, so slots of both module types are judged by their
                        // digit alone.
                        if (selectedNso.Dso.HasProperty("TypeOfModule"))
                        {
                            TypeOfModuleValue = selectedNso.Dso.GetPropertyValue("TypeOfModule").ToString();
                        }
                        if (ps.Name.ToUpperInvariant().StartsWith(TypeOfModuleValue.ToUpperInvariant()) && moduleNumber <= moduleNumbers)
                        {
                            SetBrowsableAttribute(ps, true);
                        }
                        else
                            SetBrowsableAttribute(ps, false);
                    }
                }
                SetPropertyValue(objType, propertyName, newPropertyValue, selectedNso);
            }

            // Each slot getter is read only to learn the enum type the incoming value must be
            // parsed into.
            if (propertyName.ToUpperInvariant() == "SPACOMMODULE1" || propertyName.ToUpperInvariant() == "SPACOMMODULE2" ||
                propertyName.ToUpperInvariant() == "SPACOMMODULE3" || propertyName.ToUpperInvariant() == "SPACOMMODULE4")
            {
                object objType = null;
                switch (propertyName.ToUpperInvariant())
                { 
                    case "SPACOMMODULE1":
                        objType = spacomModule1;
                        break;
                    case "SPACOMMODULE2":
                        objType = spacomModule2;
                        break;
                    case "SPACOMMODULE3":
                        objType = spacomModule3;
                        break;
                    case "SPACOMMODULE4":
                        objType = spacomModule4;
                        break;
                }
                SetPropertyValue(objType, propertyName, newPropertyValue, selectedNso);
            }

            if (propertyName.ToUpperInvariant() == "SACOMODULE1" || propertyName.ToUpperInvariant() == "SACOMODULE2" ||
                propertyName.ToUpperInvariant() == "SACOMODULE3" || propertyName.ToUpperInvariant() == "SACOMODULE4")
            {
                object objType = null;
                switch (propertyName.ToUpperInvariant())
                {
                    case "SACOMODULE1":
                        objType = sacoModule1;
                        break;
                    case "SACOMODULE2":
                        objType = sacoModule2;
                        break;
                    case "SACOMODULE3":
                        objType = sacoModule3;
                        break;
                    case "SACOMODULE4":
                        objType = sacoModule4;
                        break;
                }
                SetPropertyValue(objType, propertyName, newPropertyValue, selectedNso);
            }
            // The Browsable state of every property is snapshotted back into the object, so
            // GetProperties can restore it the next time the object is shown.
            if (propertyName.ToUpperInvariant() != "VISIBLEPROPERTIES")
            {
                string VisibleProperties = string.Empty;
                foreach (PropertySpec ps in selectedNso.Dso.GetPropertyTable().Properties)
                {
                    {
                        if (ps.Attributes != null)
                        {
                            foreach (System.Attribute attr in ps.Attributes)
                            {
                                if (attr.GetType() == typeof(BrowsableAttribute))
                                {
                                    // This is reference equality on the shared
                                    // BrowsableAttribute.Yes instance. Specs changed by
                                    // SetBrowsableAttribute are matched because it assigns that
                                    // same instance.
                                    if (attr == BrowsableAttribute.Yes)
                                    {
                                        VisibleProperties = VisibleProperties + ps.Name + "\\";
                                    }
                                }
                            }
                        }
                    }
                }
                // Nothing is written when no property is visible. Nothing is written either when
                // the change itself is to HiddenProperties, so a change to either list never
                // rewrites the other.
                if ((VisibleProperties != null) && (VisibleProperties != "") && (VisibleProperties != string.Empty) && (propertyName.ToUpperInvariant() != "HIDDENPROPERTIES"))
                {
                    selectedNso.Dso.SetPropertyValue("VisibleProperties", VisibleProperties);
                }
            }
            if (propertyName.ToUpperInvariant() != "HIDDENPROPERTIES")
            {
                string HiddenProperties = string.Empty;
                foreach (PropertySpec ps in selectedNso.Dso.GetPropertyTable().Properties)
                {
                    {
                        if (ps.Attributes != null)
                        {
                            foreach (System.Attribute attr in ps.Attributes)
                            {
                                if (attr.GetType() == typeof(BrowsableAttribute))
                                {
                                    // As above, only the shared BrowsableAttribute.No instance is
                                    // matched.
                                    if (attr == BrowsableAttribute.No)
                                    {
                                        HiddenProperties = HiddenProperties + ps.Name + "\\";
                                    }
                                }
                            }
                        }
                    }
                }
                // Nothing is written when nothing is hidden, or when the change itself is to
                // VisibleProperties.
                if ((HiddenProperties != null) && (HiddenProperties != "") && (HiddenProperties != string.Empty) && (propertyName.ToUpperInvariant() != "VISIBLEPROPERTIES"))
                {
                    selectedNso.Dso.SetPropertyValue("HiddenProperties", HiddenProperties);
                }
            }
        }

        public void ObjectDelete(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject parentNso, DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject sentencedToDeathNso, DRAVEVIO.PCM.PCMInterfaces.HookPhase phase)
        {
        }

        // Check for the object creation fromt he navigator.
        public void ObjectCreate(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject parentNso, DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject newNso, DRAVEVIO.PCM.PCMInterfaces.HookPhase phase)
        {
            // Only the post-work phase is handled. The new object's kernel is taken from its
            // parent node.
            if (phase == HookPhase.PostWork)
            {
                kernel = parentNso.Kernel;
            }
        }

        public void ObjectCopy(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject sourceNso, DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject newParentNso, DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject newNso, DRAVEVIO.PCM.PCMInterfaces.HookPhase phase)
        {
        }

        public void ObjectMove(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject toBeMovedNso, DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject sourceParentNso, DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject targetParentNso, DRAVEVIO.PCM.PCMInterfaces.HookPhase phase)
        {
        }

        public void ObjectInsert(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject toBeMovedNso, DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject sourceParentNso, DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject targetParentNso, DRAVEVIO.PCM.PCMInterfaces.HookPhase phase)
        {
        }

        #endregion

        #region Local Properties

        [LocalizableCategory("Hardware")]
        public SPACOMType IEDType  // Add on for LON/SPACOM
        {
            get
            {
                return spacomType;
            }
            set
            {
                spacomType = value;
            }
        }

        [Browsable(false), LocalizableCategory("Hardware")]
        public SPACOM100 Spacom100  // Add on for LON/SPACOM
        {
            get
            {
                return spacom100;
            }
            set
            {
                spacom100 = value;
            }
        }

        [Browsable(true), LocalizableCategory("Hardware")]
        public SPACOM300 Spacom300  // Add on for LON/SPACOM
        {
            get { return spacom300; }
            set { spacom300 = value; }
        }

        [Browsable(false), LocalizableCategory("Hardware")]
        public SACO Saco
        {
            get { return saco; }
            set { saco = value; }
        }

        /// <summary>
        /// Both count properties share the display label "NumberOfModules". PropertyChange keeps at
        /// most one of them visible, matching TypeOfModule.
        /// </summary>
        [Browsable(false),LocalizableCategory("Hardware"), DisplayName("NumberOfModules")]
        public SPACOMModuleNumber SPACOMNumberOfModules  // Add on for LON/SPACOM
        {
            get
            {
                return spacomModuleNumber;
            }
            set
            {
                spacomModuleNumber = value;
            }
        }

        [Browsable(false),LocalizableCategory("Hardware"), DisplayName("NumberOfModules")]
        public SACOModuleNumber SACONumberOfModules  // Add on for LON/SPACOM
        {
            get
            {
                return sacoModuleNumber;
            }
            set
            {
                sacoModuleNumber = value;
            }
        }
        /// <summary>
        /// Added new property on SPACOMRack (i.e. typeOfModule <ModuleType>)
        /// </summary>
        [Browsable(false), LocalizableCategory("Hardware")]
        public ModuleType TypeOfModule
        {
            get { return moduleType; }
            set { moduleType = value; }
        }

        [Browsable(false), LocalizableCategory("Hardware"), DisplayName("Module1")]
        public SPACOMModules spacomModule1  // Add on for LON/SPACOM
        {
            get
            {
                return spacomModule;
            }
            set
            {
                spacomModule = value;
            }
        }

        [Browsable(false), LocalizableCategory("Hardware"), DisplayName("Module2")]
        public SPACOMModules spacomModule2  // Add on for LON/SPACOM
        {
            get
            {
                return spacomModule;
            }
            set
            {
                spacomModule = value;
            }
        }
        [Browsable(false), LocalizableCategory("Hardware"), DisplayName("Module3")]
        public SPACOMModules spacomModule3  // Add on for LON/SPACOM
        {
            get
            {
                return spacomModule;
            }
            set
            {
                spacomModule = value;
            }
        }

        [Browsable(false), LocalizableCategory("Hardware"), DisplayName("Module4")]
        public SPACOMModules spacomModule4  // Add on for LON/SPACOM
        {
            get
            {
                return spacomModule;
            }
            set
            {
                spacomModule = value;
            }
        }

        [Browsable(false), LocalizableCategory("Hardware"), DisplayName("Module1")]
        public SACOModules sacoModule1  // Add on for LON/SPACOM
        {
            get
            {
                return sacoModule;
            }
            set
            {
                sacoModule = value;
            }
        }

        [Browsable(false), LocalizableCategory("Hardware"), DisplayName("Module2")]
        public SACOModules sacoModule2  // Add on for LON/SPACOM
        {
            get
            {
                return sacoModule;
            }
            set
            {
                sacoModule = value;
            }
        }
        [Browsable(false), LocalizableCategory("Hardware"), DisplayName("Module3")]
        public SACOModules sacoModule3  // Add on for LON/SPACOM
        {
            get
            {
                return sacoModule;
            }
            set
            {
                sacoModule = value;
            }
        }

        [Browsable(false), LocalizableCategory("Hardware"), DisplayName("Module4")]
        public SACOModules sacoModule4  // Add on for LON/SPACOM
        {
            get
            {
                return sacoModule;
            }
            set
            {
                sacoModule = value;
            }
        }

        /// <summary>
        /// These constant lists give the initial grid layout for the default IEDType SPACOM300.
        /// After a change, PropertyChange stores fresh lists on the data object, and GetProperties
        /// reads those.
        /// </summary>
        [Browsable(false)]
        public string VisibleProperties
        {
            get
            {
                return "Spacom300\\";
            }
        }

        [Browsable(false)]
        public string HiddenProperties
        {
            get
            {
                // Names here must match the class property names exactly as GetProperties looks
                // them up, including case, for example "spacomModule1".
                return "Spacom100\\" + "Saco\\TypeOfModule\\SPACOMNumberOfModules\\SACONumberOfModules\\" +
                        "spacomModule1\\" + "spacomModule2\\" + "spacomModule3\\" + "spacomModule4\\" +
                        "sacoModule1\\" + "sacoModule2\\" + "sacoModule3\\" + "sacoModule4\\";
            }
        }

        [Browsable(false)]
        public bool ConfiguredRack
        {
            get { return m_configured; }
            set { m_configured = value; }
        }
        [Browsable(false)]
        public string FolderPath
        {
            get
            {
                return this.GetAssemblyFolderPath();
            }
        }
        #endregion

        #region Local Methods

        /// <summary>
        /// Replaces the first BrowsableAttribute in the spec's own array with the shared Yes or No
        /// instance. A spec with a null array, or with no BrowsableAttribute, is left unchanged, so
        /// this can hide or show only properties that already carry one.
        /// </summary>
        private static void SetBrowsableAttribute(PropertySpec ps, bool visibleValue)
        {
            if (ps.Attributes != null)
            {
                for (int i = 0; i < ps.Attributes.Length; i++)
                {
                    if (ps.Attributes[i].GetType() == typeof(BrowsableAttribute))
                    {
                        ps.Attributes[i] = (visibleValue) ? BrowsableAttribute.Yes : BrowsableAttribute.No;
                        break;
                    }
                }                
            }
        }

        /// <summary>
        /// objType supplies only an enum type. If the new value already has that type, nothing is
        /// written. Otherwise its text is matched case-insensitively against the enum's names, so
        /// "spad_346c2" becomes SPACOM300.SPAD_346C2 and is written back. A numeric string such as
        /// "3" matches no name, and the spec default is written instead, with any failure
        /// swallowed.
        /// </summary>
        void SetPropertyValue(object objType, string propertyName, object newPropertyValue, IPCMNavigatorStructureObject selectedNso)
        {
            if (newPropertyValue.GetType() != objType.GetType())
            {
                object typeInstance = null;
                bool isValidValue = false;
                foreach (string strValue in Enum.GetNames(objType.GetType()))
                {
                    if (String.Compare(strValue.ToUpperInvariant(), (newPropertyValue.ToString()).ToUpperInvariant(), true, System.Globalization.CultureInfo.InvariantCulture).Equals(0))
                    {
                        typeInstance = Enum.Parse(objType.GetType(), strValue, true); 
                        isValidValue = true;
                        break;
                    }
                }
                if (isValidValue)
                    selectedNso.Dso.SetPropertyValue(propertyName, typeInstance);
                else
                {

                    new PCMToolException(newPropertyValue.ToString() + resourceManager.GetString("isNotValidPropertyFor") + resourceManager.GetString("IEDType"));
                    try
                    {

                        selectedNso.Dso.SetPropertyValue(propertyName, selectedNso.Dso.GetPropertySpec(propertyName).DefaultValue);
                    }
                    catch { }
                }
            }

        }



        /// <summary>
        /// Climbs from the node through its parents until a node's object type reads "IED". If
        /// GetParent throws, the climb stops at the last node reached. If anything else throws,
        /// such as reading Dso on a null parent, the selected node itself is returned.
        /// </summary>
        private DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject GetParentIEDNso(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject selectedNso)
        { 
            DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject parentNso = selectedNso;
            try
            {
                while (parentNso.Dso.DataStructureObjectType.ToString() != "IED")
                {
                    try
                    {
                        parentNso = parentNso.GetParent();
                    }
                    catch
                    {
                        break;
                    }
                }
            }
            catch
            { 
                parentNso = selectedNso;
            }
            return parentNso;
        }

        /// <summary>
        /// Takes the first two letters of the user management culture name, so "de-DE" gives "de".
        /// A missing kernel or tool, or a culture name shorter than two characters, throws inside
        /// the try, and the result falls back to "EN".
        /// </summary>
        private string GetLanguage()
        {
            string language = string.Empty;
            try
            {
                IPCMUserManagement ums = (IPCMUserManagement)kernel.GetToolDescriptorInstance("UMS");
                
                language  = ums.GetCurrentCulture().Name.Substring(0, 2);
            }
            catch { }
            if (language == string.Empty || language == null || language == "")
            { 
                 language = "EN";
            }
            return language;
        }

        /// <summary>
        /// Gets the version of standard
        /// </summary>
        /// <returns></returns>
        private string GetStandard()
        {
            // The returned text becomes a subfolder name in the document paths built by
            // GetDocumentVerbs.
            return "IEC";
        }

        /// <summary>
        /// Checks the open tools for the list of subsequent nodes of the Original node.
        /// </summary>
        /// <param name="nso"></param>
        /// <returns></returns>
        private bool CheckForOpenTools(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject nso)
        {
            // Walks every node under nso and checks the running tools of that node's kernel. It
            // stops at the first tool named "PST", "DRHToolPCM600" or "Signal Monitoring". With no
            // nodes, or no such tool, the result is false.
            bool toolOpen = false;
            DRAVEVIO.PCM.PCMInterfaces.IPCMTool pcmTool;

            foreach (DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject childNso in nso.GetAllNodesOnObject())
            {
                foreach (DRAVEVIO.PCM.PCMInterfaces.IPCMTool tool in childNso.Kernel.GetRunningTools())
                {
                    pcmTool = (DRAVEVIO.PCM.PCMInterfaces.IPCMTool)tool;
                    if (pcmTool.Name == "PST" || pcmTool.Name == "DRHToolPCM600" || pcmTool.Name == "Signal Monitoring")
                    {
                        toolOpen = true;
                        break;
                    }
                }
                if (toolOpen)
                    break;
            }
            return toolOpen;
        }

        /// <summary>
        /// Finds which hardware-choice property to read from the IEDType text. "SPACOM300" is
        /// lowered to "spacom300", and replacing "s" with "S" gives "Spacom300", the property name.
        /// A stored value of SPAD_346C1 then yields "SPAD346C1". An IEDType of NA, or no IEDType
        /// property, yields an empty string.
        /// </summary>
        private string GetRackName(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject nso)
        {
            string rackTypeName = string.Empty;
            string rackName = string.Empty;
            if (nso.Dso.HasProperty("IEDType"))
            {
                rackTypeName = (((DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject)nso).Dso.GetPropertyValue("IEDType")).ToString().ToLowerInvariant();
                if (rackTypeName.ToUpperInvariant() != "NA")
                {
                    rackTypeName = rackTypeName.Replace("s", "S");

                    rackName = (((DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject)nso).Dso.GetPropertyValue(rackTypeName)).ToString();
                    rackName = rackName.Replace("_", "").ToUpperInvariant();
                }
            }
            return rackName;
        }
        #endregion

        #region Object Tool Methods

        /// <summary>
        /// Calls the import fucntionality for the given node
        /// </summary>
        private void import_Click(object sender, PCMVerbEventArgs e)
        {
            import.ImportFile(e.Nso);
        }

        /// <summary>
        /// Export goes through the same Import helper instance as the import verb.
        /// </summary>
        private void export_Click(object sender, PCMVerbEventArgs e)
        {
            import.ExportFile(e.Nso);
        }

        private void wizard_Click(object sender, PCMVerbEventArgs e)
        {
            StartWizard(e.Nso);
        }

        private void COM_610Wizard_Click(object sender, PCMVerbEventArgs e)
        {
            StartCOM610Wizard(e.Nso);
        }
       
        #endregion

        #region IPCMConfigurationWizard Implementation
        /// <summary>
        /// Configuration wizard object for the SPACOM object type.
        /// </summary>
        /// <returns></returns>
        public PCMConfigurationWizard.IPCMConfigurationWizard GetConfigurationWizard()
        {
            // Builds a new wizard on each call and keeps its SPA and IEC61850 address pages,
            // matched by upper-cased page name. A page whose name is not found leaves its field
            // holding whatever an earlier call stored.
            otw = new ObjectTypeWizard.ObjectTypeWizardMain();
            foreach (WizardPage wp in otw.wizardControl.WizardPages)
            {
                if (wp.Name.ToUpperInvariant() == "SPAADRESS")
                    passSPAWizardPage = wp;
                else if (wp.Name.ToUpperInvariant() == "IEC61850ADRESS")
                    passIEC61850WizardPage = wp;
            }
            return otw;
        }

        public void StartWizard(IPCMNavigatorStructureObject nso)
        {
            // The wizard is blocked while any of the tools listed in CheckForOpenTools is running
            // on a node under this rack. In that case a tool message is logged and a message box
            // is shown.
            if (!CheckForOpenTools(nso))
            {

                configWizard = new DRAVEVIO.PCM.PCMConfigurationWizard.PCMConfigurationWizard(nso);
                configWizard.EnableNextButton = Status.Default;
                configWizard.MinimizeBox = false;
                configWizard.MaximizeBox = false;

                // Manual start position makes the fixed screen location below take effect.
                configWizard.StartPosition = FormStartPosition.Manual;
                configWizard.Location = new System.Drawing.Point(250, 85);
                configWizard.Anchor = AnchorStyles.Bottom;

                // ShowDialog blocks until the wizard closes. The form is disposed right after
                // that.
                configWizard.ShowDialog();
                configWizard.TopMost = true;
                configWizard.Dispose();
            }
            else
            {
                new PCMToolMessage(resourceManager.GetString("toolException"), Category.Exception);
                MessageBox.Show(resourceManager.GetString("toolException"), "Configuration Wizard", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

            }
        }
        #endregion
        /// <summary>
        /// Shows the configuration dialog, and only an OK result goes further. Selected modules are
        /// inserted under the rack with their preconfiguration by ImportToCOM. For product
        /// "CET_SPAZC40X", the modules are inserted again under the rack's parent, the rack and its
        /// nodes are deleted, and each new module gets a CID import. For "COM_610" and "COM600",
        /// the dialog's property bag is uploaded. The dialog is disposed whatever the result.
        /// </summary>
        public void StartCOM610Wizard(IPCMNavigatorStructureObject nso)
        {
            ArrayList selectModules = new ArrayList();
            COM610Configuration com610_wizard = new COM610Configuration(nso);
            com610_wizard.StartPosition = FormStartPosition.CenterScreen;
            if (com610_wizard.ShowDialog() == DialogResult.OK)
            {
                selectModules = com610_wizard.SelectedModules;

                if (selectModules.Count > 0)
                {
                    this.ImportToCOM(nso, selectModules);
                }

                if (selectModules.Count > 0 && nso.Kernel.ProductID == "CET_SPAZC40X")
                {
                    Import sclinput = new Import();
                    // The CID files are looked up in the "FIConPackImportedCID" folder under the
                    // kernel's data location.
                    string importFilePath = Path.Combine(nso.Kernel.PCMDataLocation, "FIConPackImportedCID");
                    COMGenerateImport comgInput = new COMGenerateImport(nso);
                    ArrayList moduleNSO = new ArrayList();
                    foreach (string module in selectModules)
                    {
                        // The modules are inserted under the rack's parent, so they remain after
                        // the rack below is deleted.
                        moduleNSO.Add(comgInput.insertSPACOMModule(nso.GetParent(), module, 1));
                    }

                    try
                    {
                        // Thread.Sleep activates the Deletion of unwanted nodes in the Structure and Navigator View.
                        Thread.Sleep(1000);
                        // Deletes every node under the rack, including those ImportToCOM just
                        // inserted, and then the rack itself. The parent is selected before the
                        // rack goes.
                        foreach (DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject DelNso in nso.GetAllNodesOnObject())
                        {
                            nso.Kernel.Navigator.ActiveStructure.DeleteObject(DelNso);
                        }
                        nso.Kernel.Navigator.ActiveStructure.SelectedObject = nso.GetParent();
                        nso.Kernel.Navigator.ActiveStructure.DeleteObject(nso);

                    }
                    catch
                    {
                        // Any delete failure is replaced by this exception, and the original
                        // exception is not kept.
                        throw new PCMToolException("Could not delete the NSO Objects", Category.ExternalModuleFailure);
                    }
                    if (moduleNSO.Count > 0)
                    {
                        foreach (DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject moduleNso in moduleNSO.ToArray(typeof(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject)))
                        {
                            try
                            {
                                // The file name is the module caption, an underscore, the module's
                                // protocol and ".cid". For example, caption "M1" with protocol "P"
                                // gives M1_P.cid.
                                string importFile = Path.Combine(importFilePath, moduleNso.Caption + "_" + sclinput.GetProtocol(moduleNso) + ".cid");
                                sclinput.COMImport(moduleNso, importFile);
                            }
                            catch
                            {
                                // The first module whose import fails ends the loop, and its error
                                // is replaced by this exception.
                                throw new PCMToolException("SCLImport Failed", Category.ExternalCommunicationFailure);
                            }
                        }
                    }
                }
                if (nso != null)
                {
                    if (nso.Kernel != null)
                    {
                        if ((nso.Kernel.ProductID == "COM_610") || (nso.Kernel.ProductID == "COM600"))
                        {
                            com610_wizard.UplaodPropertyBag(); 
                        }
                    }
                
                }
            }
            com610_wizard.Dispose();

        }

        /// <summary>
        /// This function imports the preconfiguration file and inserts nodes into the 
        /// navigator and structure view.            
        /// /// <param name="nso"></param>
        /// </summary>   
        public void ImportToCOM(IPCMNavigatorStructureObject nso, ArrayList selectedModules)
        {           
            //Obtains the instance of the COMGenerate class.
            COMGenerateImport generateNSO = new COMGenerateImport(nso);
            //Deletes the existing nodes from the structure view
            IPCMNavigatorStructureObject[] nsos = nso.GetAllNodesOnObject();
            generateNSO.DeleteNodes(nsos);
            DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject insertedNso = null;
            Import currentImport = new Import();
            int moduleCount = 0;
            int firstOccurrence;
            foreach (string selectedModule in selectedModules)
            {
                insertedNso = generateNSO.insertSPACOMModule(nso, selectedModule, 1);
                firstOccurrence = 0;
                //Finding the location from where to import                                
                for (int finalOccurence = 0; selectedModules.IndexOf(selectedModule, firstOccurrence) >= 0; ++finalOccurence, firstOccurrence = selectedModules.IndexOf(selectedModule, firstOccurrence + 1))
                {
                    if (moduleCount == selectedModules.IndexOf(selectedModule, firstOccurrence))
                    {
                        currentImport.ImportPreConfiguration(insertedNso, finalOccurence);
                        break;
                    }
                }
                // moduleCount tracks the list position of the module being handled, and the loop
                // above compares positions against it.
                moduleCount++;
            }
        }

        public Image GetSPACOMImage()
        {           
            // Looks for "SPACOM Rack.jpg" in the assembly folder and returns null when the file is
            // absent.
            if (System.IO.File.Exists(Path.Combine(GetAssemblyFolderPath(),Name+ ".jpg")))
            {                
                Image objImage = System.Drawing.Image.FromFile(Path.Combine(GetAssemblyFolderPath(),Name + ".jpg"));
                return objImage;
            }
            return null;
        }
        public SPACOMModuleDefinition[] GetSPACOMModuleDefinitions()
        {
            return ModuleDefinitions;
        }

        public void SetSPACOMModuleDefinitions(SPACOMModuleDefinition[] spacomModuleDef)
        {
            ModuleDefinitions = spacomModuleDef;
        }


        /// <summary>
        /// Only the exact strings "SPA" and "IEC61850" select a page. Any other text, or a call
        /// made before GetConfigurationWizard, gives null.
        /// </summary>
        public WizardPage GetSPAAddressPage(string selectedProtocol)
        {
            Crownwood.DotNetMagic.Controls.WizardPage wizardSelectedPage = null;
            if (selectedProtocol == "SPA")
                wizardSelectedPage= passSPAWizardPage;
            else if (selectedProtocol == "IEC61850")
                wizardSelectedPage= passIEC61850WizardPage;
            return wizardSelectedPage;
        
        }

        #region IPCMCommunicationMode Members
        /// <summary>
        /// Defines the list of protocol supported by the SPACOM object 
        /// at the moment. 
        /// </summary>
        [Browsable(false)]
        public PCMProtocolDefinition[] SupportedProtocols
        {
            get
            {
                // Declares a single protocol, SPA. A new array is built on every read.
                PCMProtocolDefinition prd = new PCMProtocolDefinition("SPA", 100, "V203", FileTransferType.HTTP, ParameterAccessType.FTP);
                PCMProtocolDefinition[] avp = { prd };
                return avp;
            }

        } 
        #endregion
        #region IPCMChildStructureHooks Members

        public bool AcceptChildDelete(IPCMNavigatorStructureObject nso)
        {
            // Child deletes, copies, moves and caption changes are never refused.
            return true; 
        }

        public bool AcceptChildCopy(IPCMNavigatorStructureObject nso)
        {
            return true;
        }

        public bool AcceptChildMove(IPCMNavigatorStructureObject nso)
        {
            return true;
        }

        public bool AcceptChildCaptionChange(IPCMNavigatorStructureObject nso)
        {
            return true;
        }

        #endregion

        private string GetAssemblyFolderPath()
        {
            // CodeBase is a file URI. Taking LocalPath and then its directory gives the folder
            // that holds the assembly.
            string codeBase = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
            if(codeBase.Contains("PCMFrame"))
            {
                // Cuts the path from the first, case-sensitive occurrence of "PCMFrame" to the
                // end. A path such as X\PCMFrame\Bin becomes X\, so documents and icons resolve
                // against the folder above it.
                codeBase = codeBase.Remove(codeBase.IndexOf("PCMFrame"), codeBase.Length - codeBase.IndexOf("PCMFrame"));
            }
            return codeBase;
        }

        /// <summary>
        /// Always adds a user guide verb. Its path is &lt;assembly
        /// folder&gt;\Documents\&lt;language&gt;\IEC\ followed by a file name that embeds the
        /// language code. If that file is missing, the English path is used even if it is missing
        /// too. An IED manual verb is added only for a configured rack with a rack name, and only
        /// if a language-specific or English file exists.
        /// </summary>
        public PCMDocumentVerbCollection GetDocumentVerbs(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject nso)
        {
          
            PCMDocumentVerbCollection verbCollection = new PCMDocumentVerbCollection();

            string language = GetLanguage();
            string fileName = Path.Combine(Path.Combine(Path.Combine(this.GetAssemblyFolderPath(), PATH_DOC_FILES), language), GetStandard()
                + Path.DirectorySeparatorChar + "FI_ConnPack_755312" + language + "g_IEC_200307.pdf");
            if (!File.Exists(fileName))
            {
                language = "EN";
                fileName = Path.Combine(Path.Combine(Path.Combine(this.GetAssemblyFolderPath(), PATH_DOC_FILES), language), GetStandard()
                    + Path.DirectorySeparatorChar + "FI_ConnPack_755312" + language + "g_IEC_200307.pdf");
            }
            PCMDocumentVerb userGuideverb = new PCMDocumentVerb("Connectivity Package User's Guide", fileName);
            verbCollection.Add(userGuideverb);

            // An empty rack name, from IEDType NA or a missing IEDType, means no IED manual is
            // offered.
            string rackName = GetRackName(nso);

            bool isConfiguredRack = false;
            if (nso.Dso.HasProperty("ConfiguredRack"))
            {
                isConfiguredRack = Convert.ToBoolean(nso.Dso.GetPropertyValue("ConfiguredRack"));
            }

            if (rackName != string.Empty && isConfiguredRack)
            {
                language = GetLanguage();
                // With rackName SPAD346C1 and language "de", this gives
                // Documents\de\IEC\SPAD346C1de.pdf under the assembly folder.
                fileName = Path.Combine(Path.Combine(Path.Combine(this.GetAssemblyFolderPath(), PATH_DOC_FILES), language), GetStandard() + Path.DirectorySeparatorChar + rackName + language + @".pdf");
                if (!File.Exists(fileName))
                {
                    // The English fallback is added only when that file exists, unlike the user
                    // guide fallback.
                    language = "EN";
                    fileName = Path.Combine(Path.Combine(Path.Combine(this.GetAssemblyFolderPath(), PATH_DOC_FILES), language), GetStandard() + Path.DirectorySeparatorChar + rackName + language + @".pdf");
                    if (File.Exists(fileName))
                    {
                        PCMDocumentVerb deviceverb = new PCMDocumentVerb("IED Manual", fileName);
                        verbCollection.Add(deviceverb);
                    }
                }
                else
                {
                    PCMDocumentVerb deviceverb = new PCMDocumentVerb("IED Manual", fileName);
                    verbCollection.Add(deviceverb);
                }
            }
            return verbCollection;
        }

        #region IDisposable Members

        public void Dispose()
        {
            // Only drops references and disposes none of the objects it clears. With the kernel
            // cleared, GetLanguage falls back to "EN" through its catch.
            otw = null;
            configWizard = null;
            import = null;
            kernel = null;
            
        }

        #endregion
    }
}
