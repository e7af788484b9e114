using System;
using System.Collections;
using System.Globalization;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using System.Xml;
using System.IO;

using DRAVEVIO.PCM.Utility;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.PCMInterfaces.Tools.PST;
using DRAVEVIO.PCM.PCMInterfaces.Tools.DRInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces;

using DRAVEVIO.PCM;
using PST;
using DRAVEVIO.PCM.DRCON;
using SPACOMSignalMonitoringDispatcher;
using DRAVEVIO.PCM.ObjectTypes.FI.SPACOMxx;
namespace DRAVEVIO.PCM.ObjectTypes.FI
{
	/// <summary>
	/// Summary description for SPACOM_module.
	/// </summary>
	public class SPACOM_module: GlobalizedObject, DRAVEVIO.PCM.PCMInterfaces.IPCMObjectType, IPCMStructureHooks, IPCMParameterDispatcherBroker, IPCMParameterTypeDataBroker,IDisposable, IPCMDRDispatcherBroker,IPCMSignalMonitoringDispatcherBroker, IPCMGetLanguageMappedParameterDataBroker,IPCMMenuForCommunicationBroker,IPCMLanguageMappingBroker, IPCMParameterForCommunicationBroker
	{
		/// <summary>
		/// path of the language support dlls
		/// </summary>
		private static readonly string PATH_LANG_FILES = "Language Support" + Path.DirectorySeparatorChar;
		/// <summary>
		/// path of the parameter .xml files
		/// </summary>
		private static readonly string PATH_PARAMS_Files = "Parameters" + Path.DirectorySeparatorChar;

		private static System.Resources.ResourceManager resourceManager = new System.Resources.ResourceManager("SPACOM.Dyn_SPACOMModule", System.Reflection.Assembly.GetExecutingAssembly());

		[AttributeUsage(AttributeTargets.Property)]
		internal class LocalizableCategoryAttribute : CategoryAttribute
		{
			public LocalizableCategoryAttribute(string name)
				: base(name)
			{
			}

			protected override string GetLocalizedString(string val)
			{
				return resourceManager.GetString(val);
			}
		}
		#region " BasicData "

		private string m_imagePath = string.Empty;
		private IPCMKernel kernel = null;
		private IPCMNavigatorStructureObject m_Nso = null;
		private Import import = new Import();
		private PropertyDescriptorCollection properties = null;

		public SPACOM_module()
			: base(resourceManager)
		{
		}

		#region IPCMObjectType Members
		/// <summary>
		/// The Initialize function is executed before any client consumes the object type, but after the instance of the object is created through the constructor.
		/// </summary>
		/// <param name="ker">PCM Kernel that gives the new IPCMObjectType instance access to the PCM Base Services.</param>
		public void Initialize(IPCMKernel ker)
		{
			// Store the kernel for later reference
			kernel = ker;
		}

		/// <summary>
		/// Specifies a list of ParameterDataServers for which a PCMProjectDataManager MVC must have been registered
		/// in order for this node to be loaded by the PCM Base application.
		/// </summary>
		[Browsable(false)]
		public string[] DataServers
		{
			get { return null; }
		}

		/// <summary>
		/// The optional description of this node.
		/// </summary>
		[LocalizableCategory("Appearance")]
		public string Description
		{
			get
			{
				return resourceManager.GetString("description");
			}
		}

		/// <summary>
		/// True if and only if this object type is visible in the configuration wizard.
		/// </summary>
		[Browsable(false)]
		public bool Visible
		{
			get { return true; }
		}

		/// <summary>
		/// The language neutral caption of this node.
		/// </summary>
		[LocalizableCategory("Appearance")]
		public string Caption
		{
			get { return "SPACOM Module"; }
		}

		/// <summary>
		/// When getting the properties of this PCM object type and any property is depending on other properties the nso param can be used to get a hold of objects above
		/// this object in the active structure. The nso object can be used to connect a change event to the node().
		/// </summary>
		/// <param name="nso">The selected node object</param>
		/// <returns>A collection of properties to be shown in the NWSPropertyView</returns>
		public PropertyDescriptorCollection GetProperties(IPCMNavigatorStructureObject nso)
		{
			// Stores the node whose properties were last requested.
			m_Nso = nso;
			properties = base.GetProperties();

			return properties;
		}

		/// <summary>
		/// Called every time an NSO node of this type is selected. This method returns a list of PCMVerbs
		/// that will be shown in the NWSVerbPal. This method can also attach dynamic dialogs to this object.
		/// </summary>
		/// <param name="nso">The selected node object</param>
		/// <returns>Collection of verbs</returns>
		public PCMVerbCollection GetVerbs(IPCMNavigatorStructureObject nso)
		{
			PCMVerbCollection verbs = new PCMVerbCollection();

			PCMVerb importVerb = new PCMVerb(resourceManager.GetString("moduleImport"));
			importVerb.Click += new PCMVerbEventHandler(import_Click);
			// The import verb is registered so its click handler is wired up, but it is hidden
			// from the verb palette.
			importVerb.Visible = false;
			verbs.Add(importVerb);

			return verbs;
		}

		/// <summary>
		/// The unique name of this node, together with PCM Base internal ID this gives the object a unique identity.
		/// Best practise is to use an abstract of the Caption property.
		/// </summary>
		[Browsable(false)]
		public string Name
		{
			get { return "SPACOM_module"; }
		}

		/// <summary>
		/// Returns a list of strings with the names of the verbs that should always
		/// appear on the specified nodes property page.
		/// </summary>
		[Browsable(false)]
		[PCMPropertyAppendContent(true)]
		public string[] ObjectTools
		{
			// Lists the tools shown for the selected node. Disturbance recording ("DRHToolPCM600")
			// is offered only for SPCD2D55 and SPCD3D53 modules. Other modules in the node type
			// view get parameter setting and signal monitoring, and any other structure gets none.
			get
			{
				if (kernel != null)
				{
					IPCMNavigatorStructureObject selectedNso = kernel.Navigator.ActiveStructure.SelectedObject;
					// An SPCD2D55 data object gets all three tools in any structure, before the
					// structure type is checked.
					if (selectedNso.Dso.DataStructureObjectType == DataStructureObjectType.SPCD2D55)
					{
						return new string[] { "PST", "DRHToolPCM600", "Signal Monitoring" };
					}
					else
					{
						if (kernel.Navigator.ActiveStructure.StructureType == DataStructureType.NodeTypeViewStructure)
						{
							// In the node type view the module is recognized by name, because
							// there the data object type alone does not identify the module.
							if (GetNameOfModule(selectedNso) == "SPCD2D55" || GetNameOfModule(selectedNso) == "SPCD3D53")
							{
								return new string[] { "PST", "DRHToolPCM600", "Signal Monitoring" };
                            }
							else
							{
								return new string[] { "PST", "Signal Monitoring" };
							}
						}
						else
						{
							return null;
						}
					}
				}
                else
                {
					return null;
                }
			}
		}
		/// <summary>
		/// Specifies a unique identifier for this PCM data object type. This value maps a global
		/// identifier to a project specific object type ID, that is used in the binary database access layer.
		/// </summary>
		[Browsable(false)]
		public DataStructureObjectType Type
		{
			get { return DataStructureObjectType.Rack; }
		}

		/// <summary>
		/// Returns a string that defines the child type that this node allows as child according to the naming convention that is based on
		/// the unique identifier of the objecttype (IPCMObjectType plugin name).
		/// </summary>
		/// <param name="nso">The selected node object</param>
		public string GetMemberObjectType(IPCMNavigatorStructureObject nso)
		{
			string spacomOpcServer = string.Empty;
			if (nso.StructureType == DataStructureType.ClassHierarchyStructure)
			{
				IPCMNavigatorStructureObject temp = nso.GetParent();
				bool loopInside = true;
				while (loopInside)
				{
					if (temp != null)
					{
						// Reaching the root ends the walk with the SPA default. Because the node
						// is then moved to its parent, the next GetParent from the root ends the
						// loop on null.
						if (temp == nso.Kernel.Navigator.ActiveStructure.GetRoot())
						{
							spacomOpcServer = "SPA Module";
							loopInside = false;
						}
						if (temp.Dso.DataStructureObjectType == DataStructureObjectType.OPCServer)
						{
							if (temp.PCMObjectType.Name == "SPA OPC Server")
							{
								loopInside = false;
								spacomOpcServer = "SPA Module";
							}
							else if (temp.PCMObjectType.Name == "IEC61850 OPC Server")
							{
								loopInside = false;
								spacomOpcServer = "LD";
							}
						}

						// Walks up one level after each check, so a root that is itself an OPC
						// server is classified by its name, which overrides the default set just
						// above.
						temp = temp.GetParent();
					}
					else
					{
						loopInside = false;
					}
				}
			}
			return spacomOpcServer;
		}

		/// <summary>
		/// Returns true if and only if the content of the "Type" property is depending exclusively
		/// on this nodes parent nodes objecttype implementation name. A node is considered visible in the NWS if this method returns true and
		/// if it is dependent directly on one or more of its parents nodes type implementation names, as documented in the GetAcceptedParents_ByType method.
		/// </summary>
		[Browsable(false)]
		public bool ParentControlByTypeEnabled
		{
			get { return true; }
		}

		/// <summary>
		/// Returns true if and only if the content of the "Type" property is depending exclusively
		/// on this nodes parent nodes name. A node is considered visible in the NWS if this method returns true and
		/// if it is dependent directly on one or more of its parents names.
		/// </summary>
		[Browsable(false)]
		public bool ParentControlByNameEnabled
		{
			get { return true; }
		}

		/// <summary>
		/// The optional group that this type is organized under in the NetWorks Studio Toolbox window.
		/// </summary>
		[Browsable(false)]
		public string Group
		{
			get { return resourceManager.GetString("group"); }
		}

		/// <summary>
		/// Used with "Custom" objects to identify itemicon for PCM objects on tree view
		/// </summary>
		[Browsable(false)]
		public Image Icon
		{
			get
			{
				// The icon file is loaded from disk on every call and is not cached, so a missing
				// "Icons\SPA Module.ico" throws here.
				return System.Drawing.Image.FromFile(Path.Combine(Path.Combine(GetAssemblyFolderPath(), "Icons"), "SPA Module.ico"));
			}
		}

		/// <summary>
		/// Returns the object types of the parents that this node can be inserted under.
		/// </summary>
		/// <param name="dst">The type of the active structure</param>
		public DataStructureObjectType[] GetAcceptedParentsByType(DataStructureType dst)
		{
            // In the class hierarchy a module may sit under a server or a rack, and in the node
            // type view only under a server. Any other structure gives null, so no parent type is
            // accepted.
            if (dst.Equals(DataStructureType.ClassHierarchyStructure))
            {
                DataStructureObjectType[] acceptableTypes = new DataStructureObjectType[2];
                acceptableTypes[0] = DataStructureObjectType.Server;
                acceptableTypes[1] = DataStructureObjectType.Rack;
                return acceptableTypes;
            }
            else if (dst.Equals(DataStructureType.NodeTypeViewStructure))
            {
                DataStructureObjectType[] acceptableTypes = new DataStructureObjectType[1];
                acceptableTypes[0] = DataStructureObjectType.Server;
                return acceptableTypes;
            }
            else
            {
                return null;
            }
		}

		/// <summary>
		/// Returns a list of strings with the names of parents that this node can be inserted under.
		/// </summary>
		/// <param name="dst">The type of the active structure</param>
		/// <returns>Array of parent names that this node can be added to</returns>
		public string[] GetAcceptedParentsByName(DataStructureType dst)
		{
            // The same three parent names are returned for every structure type, because dst is
            // not consulted.
            string[] parentList = new string[3];
			parentList[0] = "SPACOM Rack";
			parentList[1] = "IEC61850 Dongle";
			parentList[2] = "IEC61850 IED GW";
			return parentList;
        }

		/// <summary>
		/// This method is called every time the end user has changed the "Caption" property of an NSO of this type.
		/// </summary>
		/// <param name="selectedNso"></param>
		/// <param name="currentCaption">the old caption</param>
		/// <param name="newCaption">the new caption that the end user is attempting to change to</param>
		public void ObjectCaptionChange(IPCMNavigatorStructureObject selectedNso, string currentCaption, string newCaption)
		{
		}

		/// <summary>
		/// This method is called every time any property of an NSO of this type is changed.
		/// </summary>
		/// <param name="propertyTableName">the table that this property is a member of</param>
		/// <param name="propertyName">the property that is being changed</param>
		/// <param name="oldPropertyValue">the old property value</param>
		/// <param name="newPropertyValue">the new selected property value</param>
		/// <param name="selectedNso">the NSO that has had the property change</param>
		public void PropertyChange(string propertyTableName, string propertyName, object oldPropertyValue, object newPropertyValue, IPCMNavigatorStructureObject selectedNso)
		{
		}

		/// <summary>
		/// The ObjectDelete event is triggered just before (HookPhase.Before) and just after (HookPhase.After)
		/// an object is deleted.
		/// </summary>
		/// <param name="parentNso">The parent</param>
		/// <param name="sentencedToDeathNso">The item being deleted</param>
		/// <param name="phase">Indicates if this hook is being called before or after </param>
		public void ObjectDelete(IPCMNavigatorStructureObject parentNso, IPCMNavigatorStructureObject sentencedToDeathNso, HookPhase phase)
		{
		}

		/// <summary>
		/// The ObjectCreate event is triggered just before (HookPhase.Before) and just after (HookPhase.After)
		/// an object is created.
		/// </summary>
		/// <param name="parentNso">The parent of the new object</param>
		/// <param name="newNso">The item that is being created</param>
		/// <param name="phase">Indicates if this hook is being called before or after </param>
		public void ObjectCreate(IPCMNavigatorStructureObject parentNso, IPCMNavigatorStructureObject newNso, HookPhase phase)
		{
		}

		/// <summary>
		/// The ObjectCopy event is triggered just before (HookPhase.Before) and just after (HookPhase.After)
		/// an object is copied.
		/// </summary>
		/// <param name="sourceNso">The nso being copied</param>
		/// <param name="newParentNso">The parent of the new item</param>
		/// <param name="newNso">The new nso</param>
		/// <param name="phase">Indicates if this hook is being called before or after </param>
		public void ObjectCopy(IPCMNavigatorStructureObject sourceNso, IPCMNavigatorStructureObject newParentNso, IPCMNavigatorStructureObject newNso, HookPhase phase)
		{
		}

		/// <summary>
		/// The ObjectInsert event is triggered just before (HookPhase.Before) and just after (HookPhase.After)
		/// an object is inserted.
		/// </summary>
		/// <param name="sourceNso">The source nso</param>
		/// <param name="targetParentNso">The new parent</param>
		/// <param name="insertNso">The nso being inserted</param>
		/// <param name="phase">Indicates if this hook is being called before or after </param>
		public void ObjectInsert(IPCMNavigatorStructureObject sourceNso, IPCMNavigatorStructureObject targetParentNso, IPCMNavigatorStructureObject insertNso, HookPhase phase)
		{
		}

		/// <summary>
		/// The ObjectMove event is triggered just before (HookPhase.Before) and just after (HookPhase.After)
		/// an object is moved.
		/// </summary>
		/// <param name="toBeMovedNso">The nso being moved</param>
		/// <param name="sourceParentNso">The orginal parent of the nso</param>
		/// <param name="targetParentNso">The new parent of the nso</param>
		/// <param name="phase">Indicates if this hook is being called before or after </param>
		public void ObjectMove(IPCMNavigatorStructureObject toBeMovedNso, IPCMNavigatorStructureObject sourceParentNso, IPCMNavigatorStructureObject targetParentNso, HookPhase phase)
		{
		}
		#endregion


		#region import methods

		private void import_Click(object sender, PCMVerbEventArgs e)
		{
			import.ImportPreConfiguration(e.Nso, 0);
		}
		#endregion

		#endregion

		#region " ParameterHandling "
		#region IPCMParameterDispatcherBroker Members

		public IPCMParameterDispatcher GetParameterDispatcher()
		{
			return new ParameterDispatcher.ParameterDispatcher(this.GetAssemblyFolderPath());
		}

		#endregion

		#region IPCMParameterTypeDataBroker Members

		/// <summary>
		/// Builds the parameter list for a Module node from "Parameters\&lt;FunctionID&gt;.xml" and
		/// the text resource "&lt;FunctionID&gt;_&lt;FunctionRevision&gt;.resources". The language
		/// folder is searched in the user language first, then in EN, then in EN\IEC. Returns null
		/// for other node types or when either file is missing.
		/// </summary>
		public IParameterTypeData[] GetParameters(IPCMNavigatorStructureObject nso)
		{
			XmlTextReader reader = null;
			ResourceManager rm = null;
			bool valid = false;
			string paramFile = string.Empty;
			string dir = string.Empty;
			string version = string.Empty;
			string resourceFileDir = string.Empty;
			string fName = string.Empty;
			// Only Module nodes have a description file, so every other node type gets no
			// parameters.
			if (nso.PCMObjectType.Type == DataStructureObjectType.Module)
			{

				try
				{
					if (nso.Dso.HasProperty("FunctionID"))
					{
						// Either property on its own sets valid to true, so a node that has a
						// FunctionID but no FunctionRevision goes on with an empty version. The
						// resource name then becomes "<FunctionID>_.resources" only when the
						// revision is present, and it stays the bare FunctionID when it is not.
						fName = (string)nso.Dso.GetPropertyValue("FunctionID");
						valid = true;
						dir = fName;
					}
					if (nso.Dso.HasProperty("FunctionRevision"))
					{
						version = (string)nso.Dso.GetPropertyValue("FunctionRevision");
						valid = true;
						// Example: FunctionID "SPCJ4D29" with revision "B" gives the resource file
						// "SPCJ4D29_B.resources" and the ResourceManager base name "SPCJ4D29_B".
						dir = dir + "_" + version + ".resources";
					}
				}
				catch
				{
					PCMToolException ex = new PCMToolException(resourceManager.GetString("invalidProperties"));
					valid = false;
				}
				if (valid)
				{
					paramFile = Path.Combine(GetDescriptionFileDirectory(nso), fName + ".xml");
					resourceFileDir = Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), PATH_LANG_FILES + GetLanguage()), GetStandard());
					// Falls back to the English text when the user's language has no resource file
					// for this function and revision, so the menu still shows captions.
					if (!(File.Exists(Path.Combine(resourceFileDir, dir))))
					{
						resourceFileDir = Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), PATH_LANG_FILES + "EN"), GetStandard());
						if (!(File.Exists(Path.Combine(resourceFileDir, dir))))
							resourceFileDir = Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), PATH_LANG_FILES + "EN"), "IEC");
					}
				}
				if (valid == true && File.Exists(paramFile) && File.Exists(Path.Combine(resourceFileDir, dir)))
				{
					try
					{
						// Turning off the resolver keeps the description file from pulling in
						// external DTDs or entities while it is read.
						reader = new XmlTextReader(paramFile);
						reader.XmlResolver = null;
						// CreateFileBasedResourceManager looks for "<baseName>.resources" in
						// resourceFileDir, and that file name has to match the dir string checked
						// above.
						rm = ResourceManager.CreateFileBasedResourceManager(fName + "_" + version, resourceFileDir, null);
					}
					catch (Exception e)
					{
						PCMToolException ex = new PCMToolException(resourceManager.GetString("invalidPath") + e.Message);
					}
					ArrayList paramArrayList = new ArrayList();
					// Collects only elements named "commonSA:Parameter". ReadInnerXml moves the
					// reader past the element, so a nested Parameter element is never visited
					// separately.
					try
					{
						while (reader.Read())
						{
							if (reader.Prefix.Equals("commonSA") && (reader.LocalName.Equals("Parameter")) && reader.NodeType != XmlNodeType.EndElement)
							{
								// The "cases" attribute and the element's inner XML are handed to
								// ParameterData together with the resource manager, which is used
								// there to translate texts.
								paramArrayList.Add(new PST.ParameterData(reader.GetAttribute("cases"), reader.ReadInnerXml(), rm));
							}
						}
					}
					finally
					{
						reader.Close();
					}
					rm = null;
					return (IParameterTypeData[])paramArrayList.ToArray(typeof(IParameterTypeData));
				}
				else
				{
					PCMToolException ex = new PCMToolException(resourceManager.GetString("invalidPath"));
					return null;
				}
			}
			else
				return null;
		}

		/// <summary>
		/// Builds the parameter menu tree for a Module node from the same description and resource
		/// files as GetParameters, with the same language fallback. Returns null for any other node
		/// type or when either file is missing.
		/// </summary>
		public IParameterMenu GetMenu(IPCMNavigatorStructureObject nso)
		{
			XmlDocument xml = new XmlDocument();
			ResourceManager rm = null;
			bool valid = false;
			string resourceFileDir = string.Empty;
			string version = string.Empty;
			string dir = string.Empty;
			string desFileLoc = "";
			string fName = string.Empty;
			if (nso.PCMObjectType.Type == DataStructureObjectType.Module)
			{

				try
				{
					if (nso.Dso.HasProperty("FunctionID"))
					{
						fName = (string)nso.Dso.GetPropertyValue("FunctionID");
						valid = true;
						dir = fName;
					}
					if (nso.Dso.HasProperty("FunctionRevision"))
					{
						version = (string)nso.Dso.GetPropertyValue("FunctionRevision");
						valid = true;
						dir = dir + "_" + version + ".resources";
					}
				}
				catch
				{
					PCMToolException ex = new PCMToolException(resourceManager.GetString("invalidProperties"));
					valid = false;
				}
				if (valid)
				{
					desFileLoc = Path.Combine(GetDescriptionFileDirectory(nso), fName + ".xml");
					resourceFileDir = Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), PATH_LANG_FILES + GetLanguage()), GetStandard());
					if (!(File.Exists(Path.Combine(resourceFileDir, dir))))
					{
						resourceFileDir = Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), PATH_LANG_FILES + "EN"), GetStandard());
						if (!(File.Exists(Path.Combine(resourceFileDir, dir))))
							resourceFileDir = Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), PATH_LANG_FILES + "EN"), "IEC");
					}
				}

				if (valid == true && File.Exists(desFileLoc) && File.Exists(Path.Combine(resourceFileDir, dir)))
				{
					try
					{
						xml.XmlResolver = null;
						xml.Load(desFileLoc);
						rm = ResourceManager.CreateFileBasedResourceManager(fName + "_" + version, resourceFileDir, null);
					}
					catch (Exception)
					{
						PCMToolException ex = new PCMToolException(resourceManager.GetString("invalidPath"));
						return null;
					}
				}
				else
				{
					PCMToolException ex = new PCMToolException(resourceManager.GetString("invalidPath"));
					return null;
				}
				PST.MenuBuilder mb = new PST.MenuBuilder();
				IParameterMenu menu = mb.GetMenu(xml, rm);

				//Set the caption of the root node if it is empty
				if (((((PST.ParameterMenu)menu).Caption != null) && (((PST.ParameterMenu)menu).Caption == "")))
					((PST.ParameterMenu)menu).Caption = nso.Caption;
				rm = null;
				xml = null;
				return menu;
			}
			else
				return null;
		}


		/// <summary>
		/// Returns the module type name. It comes from the "Module-Name" property when the node has
		/// one. Otherwise it is the text before the first "_" in the FunctionID of the first Module
		/// found two levels down the node's object tree.
		/// </summary>
		private String GetNameOfModule(IPCMNavigatorStructureObject selectedNso)
		{
			string dsname = string.Empty;
			if(selectedNso.Dso.HasProperty("Module-Name"))
			{
				dsname = selectedNso.Dso.GetPropertyValue("Module-Name").ToString();
			}
            else
            {
                IPCMNavigatorStructureObject[] nsos = null;
                nsos = selectedNso.GetAllNodesOnObject();
                bool breakLoop = false;
                if (nsos.Length > 0)
                {
                    foreach (IPCMNavigatorStructureObject nso in nsos)
                    {
                        IPCMNavigatorStructureObject[] childNsos = nso.GetAllNodesOnObject();
                        foreach (IPCMNavigatorStructureObject childNso in childNsos)
                        {

                            if (childNso.PCMObjectType.Type == DataStructureObjectType.Module)
                            {
                                string functionName = string.Empty;
                                if (childNso.Dso.HasProperty("FunctionID"))
                                {
                                    functionName = childNso.Dso.GetPropertyValue("FunctionID").ToString();
                                    // Example: FunctionID "SPCD2D55_1" gives "SPCD2D55". A
                                    // FunctionID with no underscore is taken whole.
                                    dsname = functionName.Split('_')[0];
                                    breakLoop = true;
                                    break;
                                }
                            }
                        }

                        // Stops the outer loop as well, so the first Module with a FunctionID wins
                        // and later children are not looked at.
                        if (breakLoop)
                            break;
                    }
                }
            }

			return dsname;
		}

		private String GetDescriptionFileDirectory(IPCMNavigatorStructureObject nso)
		{
			// Every description file and language folder used by this class is resolved under this
			// directory, so moving the Parameters folder means changing PATH_PARAMS_Files and
			// nothing else.
			string dir = "";
			try
			{
				dir = Path.Combine(GetAssemblyFolderPath(), PATH_PARAMS_Files);
			}
			catch
			{
				throw;
			}
			return dir;
		}

		/// <summary>
		/// Returns the first two letters of the current user culture, such as "de" from "de-DE", or
		/// "EN" when the user management tool cannot be reached or gives no name. A failure is
		/// swallowed on purpose, so that a missing tool falls back to English instead of breaking
		/// parameter loading.
		/// </summary>
		private string GetLanguage()
		{
			string lang = string.Empty;
			try
			{
				IPCMUserManagement pcmUM = (IPCMUserManagement)kernel.GetToolDescriptorInstance("UMS");
				// A culture name shorter than two characters, such as the invariant culture's
				// empty name, throws here and is caught, which also ends in "EN".
				lang = pcmUM.GetCurrentCulture().Name.Substring(0, 2);
			}
			catch
			{
			}
			// The fallback is upper case while a culture name is lower case, so on a file system
			// that matches case, "EN" and "en" would point to different folders.
			if ((lang == string.Empty) || (lang == null) || (lang == ""))
			{
				lang = "EN";
			}
			return lang;
		}

		/// <summary>
		/// The only standard ever used in folder lookups, which is why the last fallback to "IEC"
		/// in the lookup methods lands on the same folder as the one before it.
		/// </summary>
		private string GetStandard()
		{
			return "IEC";
		}

		#endregion
		#endregion

		#region " DRDispatcher "

		public IPCMDRDispatcher GetDRDispatcher()
		{
			// The dispatcher is bound to whichever node is selected at the moment of the call, so
			// it has to be requested again after the selection changes.
			return new DRCommDispatcher((IPCMNavigatorStructureObject)kernel.Navigator.ActiveStructure.SelectedObject);
		}

		public IPCMSignalMonitoringDispatcher GetSignalMonitoringDispatcher()
		{
			return new SignalMonitoringDispatcher();
		}
		#endregion

		#region IPCMGetLanguageMappedParameterDataBroker Members

		/// <summary>
		/// Language-mapped menu for an LN node. Unlike the Module versions, the properties are read
		/// from "DRAVEVIOParameterDataPropertyTable", and the chosen resource folder is passed out
		/// so the caller can load the same texts. It is empty whenever the properties are invalid.
		/// </summary>
		public DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer.IParameterMenu GetLanguageMappedMenusForLNs(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject nso, out string resourceFileDirectory)
		{
			XmlDocument xml = new XmlDocument();
			ResourceManager rm = null;
			string functionIdValue = "";
			resourceFileDirectory = string.Empty;
			string version = string.Empty;
			string fileLocation = string.Empty;
			string dir = string.Empty;
			bool valid = false;

			if (nso.Dso.DataStructureObjectType == DataStructureObjectType.LN)
			{
				try
				{
					if (nso.Dso.HasProperty("FunctionID", "DRAVEVIOParameterDataPropertyTable"))
					{
						functionIdValue = (string)nso.Dso.GetPropertyValue("FunctionID", "DRAVEVIOParameterDataPropertyTable");
						valid = true;
						dir = functionIdValue;
					}
					if (nso.Dso.HasProperty("FunctionRevision", "DRAVEVIOParameterDataPropertyTable"))
					{
						version = (string)nso.Dso.GetPropertyValue("FunctionRevision", "DRAVEVIOParameterDataPropertyTable");
						valid = true;
						dir = dir + "_" + version + ".resources";
					}
				}
				catch
				{
					PCMToolException ex = new PCMToolException(resourceManager.GetString("invalidProperties"));
					valid = false;
				}

				fileLocation = String.Empty;

				if (valid)
				{
					fileLocation = Path.Combine(GetDescriptionFileDirectory(nso), functionIdValue + ".xml");

					resourceFileDirectory = Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), PATH_LANG_FILES + GetLanguage()), GetStandard());
					if (!(File.Exists(Path.Combine(resourceFileDirectory, dir))))
					{
						resourceFileDirectory = Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), PATH_LANG_FILES + "EN"), GetStandard());
						if (!(File.Exists(Path.Combine(resourceFileDirectory, dir))))
							resourceFileDirectory = Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), PATH_LANG_FILES + "EN"), "IEC");
					}
				}

				if (valid == true && File.Exists(fileLocation) && File.Exists(Path.Combine(resourceFileDirectory, dir)))
				{
					try
					{
						xml.XmlResolver = null;
						xml.Load(fileLocation);
						rm = ResourceManager.CreateFileBasedResourceManager(functionIdValue + "_" + version, resourceFileDirectory, null);
					}
					catch
					{
						PCMToolException ex = new PCMToolException(resourceManager.GetString("invalidPath"));
						return null;
					}
				}
				else
				{
					PCMToolException ex = new PCMToolException(resourceManager.GetString("invalidPath"));
					// Returns null when the description or resource file is missing, instead of
					// building an empty menu the way GetMenu does.
					return null;
				}
				PST.MenuBuilder mb = new PST.MenuBuilder();
				IParameterMenu menu = mb.GetMenu(xml, rm);
				//Set the caption of the root node if it is empty
				if (((((PST.ParameterMenu)menu).Caption != null) && (((PST.ParameterMenu)menu).Caption == "")))
					((PST.ParameterMenu)menu).Caption = nso.Caption;
				rm = null;
				xml = null;
				return menu;
			}
			else
				return null;
		}

		/// <summary>
		/// Same as GetParameters, but for LN nodes. Each ParameterData also gets the node, and any
		/// node that is not an LN throws instead of returning null.
		/// </summary>
		public DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer.IParameterTypeData[] GetLanguageMappedParametersForLNs(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject nso, out string resourceFileDirectory)
		{
			XmlTextReader reader = null;
			ResourceManager rm = null;
			resourceFileDirectory = string.Empty;
			string version = string.Empty;
			string fileLocation = string.Empty;
			string resourceDirName = string.Empty;
			bool valid = false;
			string functionIdValue = "";
			if (nso.Dso.DataStructureObjectType == DataStructureObjectType.LN)
			{

				try
				{
					if (nso.Dso.HasProperty("FunctionID", "DRAVEVIOParameterDataPropertyTable"))
					{
						functionIdValue = (string)nso.Dso.GetPropertyValue("FunctionID", "DRAVEVIOParameterDataPropertyTable");
						valid = true;
						resourceDirName = functionIdValue;
					}
					if (nso.Dso.HasProperty("FunctionRevision", "DRAVEVIOParameterDataPropertyTable"))
					{
						version = (string)nso.Dso.GetPropertyValue("FunctionRevision", "DRAVEVIOParameterDataPropertyTable");
						valid = true;
						resourceDirName = resourceDirName + "_" + version + ".resources";
					}
				}
				catch
				{
					PCMToolException ex = new PCMToolException(resourceManager.GetString("invalidProperties"));
					valid = false;
				}

				fileLocation = String.Empty;

				if (valid)
				{
					fileLocation = Path.Combine(GetDescriptionFileDirectory(nso), functionIdValue + ".xml");

					resourceFileDirectory = Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), PATH_LANG_FILES + GetLanguage()), GetStandard());
					if (!(File.Exists(Path.Combine(resourceFileDirectory, resourceDirName))))
					{
						resourceFileDirectory = Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), PATH_LANG_FILES + "EN"), GetStandard());
						if (!(File.Exists(Path.Combine(resourceFileDirectory, resourceDirName))))
							resourceFileDirectory = Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), PATH_LANG_FILES + "EN"), "IEC");
					}
				}

				if (valid == true && File.Exists(fileLocation) && File.Exists(Path.Combine(resourceFileDirectory, resourceDirName)))
				{
					try
					{
						reader = new XmlTextReader(fileLocation);
						reader.XmlResolver = null;
						rm = ResourceManager.CreateFileBasedResourceManager(functionIdValue + "_" + version, resourceFileDirectory, null);
					}
					catch (Exception e)
					{
						PCMToolException ex = new PCMToolException(resourceManager.GetString("invalidPath") + e.Message);
					}
					ArrayList paramArrayList = new ArrayList();
					try
					{
						while (reader.Read())
						{
							if (reader.Prefix.Equals("commonSA") && (reader.LocalName.Equals("Parameter")) && reader.NodeType != XmlNodeType.EndElement)
							{
								paramArrayList.Add(new PST.ParameterData(reader.GetAttribute("cases"), reader.ReadInnerXml(), rm, nso));
							}
						}
					}
					finally
					{
						reader.Close();
					}
					rm = null;
					return (IParameterTypeData[])paramArrayList.ToArray(typeof(IParameterTypeData));
				}
				else
				{
					PCMToolException ex = new PCMToolException(resourceManager.GetString("invalidPath"));
					return null;
				}
			}
			else
				throw new Exception("Given nso was not of type LN.");
		}

		/// <summary>
		/// Builds the menu for an LN node the same way as the language-mapped version, and returns
		/// null for any node that is not an LN.
		/// </summary>
		public DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer.IParameterMenu GetMenusForLNs(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject nso, out string resourceFileDirectory)
		{
			XmlDocument xml = new XmlDocument();
			ResourceManager rm = null;
			string functionIdValue = "";
			resourceFileDirectory = string.Empty;
			string version = string.Empty;
			string fileLocation = string.Empty;
			string dir = string.Empty;
			bool valid = false;
			if (nso.Dso.DataStructureObjectType == DataStructureObjectType.LN)
			{
				try
				{
					if (nso.Dso.HasProperty("FunctionID", "DRAVEVIOParameterDataPropertyTable"))
					{
						functionIdValue = (string)nso.Dso.GetPropertyValue("FunctionID", "DRAVEVIOParameterDataPropertyTable");
						valid = true;
						dir = functionIdValue;
					}
					if (nso.Dso.HasProperty("FunctionRevision", "DRAVEVIOParameterDataPropertyTable"))
					{
						version = (string)nso.Dso.GetPropertyValue("FunctionRevision", "DRAVEVIOParameterDataPropertyTable");
						valid = true;
						dir = dir + "_" + version + ".resources";
					}
				}
				catch
				{
					PCMToolException ex = new PCMToolException(resourceManager.GetString("invalidProperties"));
					valid = false;
				}

				fileLocation = String.Empty;

				if (valid)
				{
					fileLocation = Path.Combine(GetDescriptionFileDirectory(nso), functionIdValue + ".xml");

					resourceFileDirectory = Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), PATH_LANG_FILES + GetLanguage()), GetStandard());
					if (!(File.Exists(Path.Combine(resourceFileDirectory, dir))))
					{
						resourceFileDirectory = Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), PATH_LANG_FILES + "EN"), GetStandard());
						if (!(File.Exists(Path.Combine(resourceFileDirectory, dir))))
							resourceFileDirectory = Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), PATH_LANG_FILES + "EN"), "IEC");
					}
				}

				if (valid == true && File.Exists(fileLocation) && File.Exists(Path.Combine(resourceFileDirectory, dir)))
				{
					try
					{
						xml.XmlResolver = null;
						xml.Load(fileLocation);
						rm = ResourceManager.CreateFileBasedResourceManager(functionIdValue + "_" + version, resourceFileDirectory, null);
					}
					catch
					{
						PCMToolException ex = new PCMToolException(resourceManager.GetString("invalidPath"));
						return null;
					}
					PST.MenuBuilder mb = new PST.MenuBuilder();
					IParameterMenu menu = mb.GetMenu(xml, rm);

					//Set the caption of the root node if it is empty
					if (((((PST.ParameterMenu)menu).Caption != null) && (((PST.ParameterMenu)menu).Caption == "")))
						((PST.ParameterMenu)menu).Caption = nso.Caption;

					rm = null;
					xml = null;

					return menu;
				}
				else
				{
					PCMToolException ex = new PCMToolException(resourceManager.GetString("invalidPath"));
					return null;
				}
			}
			else
				return null;
		}

		/// <summary>
		/// Builds parameters for an LN node without language texts. The resource manager is created
		/// and the resource file must exist, but a null resource manager is passed to
		/// ParameterData.
		/// </summary>
		public DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer.IParameterTypeData[] GetParametersForLNs(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject nso, out string resourceFileDirectory)
		{
			XmlTextReader reader = null;
			ResourceManager rm = null;
			resourceFileDirectory = string.Empty;
			string version = string.Empty;
			string fileLocation = string.Empty;
			string dir = string.Empty;
			bool valid = false;
			string functionIdValue = "";
			if (nso.Dso.DataStructureObjectType == DataStructureObjectType.LN)
			{

				try
				{
					if (nso.Dso.HasProperty("FunctionID", "DRAVEVIOParameterDataPropertyTable"))
					{
						functionIdValue = (string)nso.Dso.GetPropertyValue("FunctionID", "DRAVEVIOParameterDataPropertyTable");
						valid = true;
						dir = functionIdValue;
					}
					if (nso.Dso.HasProperty("FunctionRevision", "DRAVEVIOParameterDataPropertyTable"))
					{
						version = (string)nso.Dso.GetPropertyValue("FunctionRevision", "DRAVEVIOParameterDataPropertyTable");
						valid = true;
						dir = dir + "_" + version + ".resources";
					}
				}
				catch
				{
					PCMToolException ex = new PCMToolException(resourceManager.GetString("invalidProperties"));
					valid = false;
				}

				fileLocation = String.Empty;

				if (valid)
				{
					fileLocation = Path.Combine(GetDescriptionFileDirectory(nso), functionIdValue + ".xml");

					resourceFileDirectory = Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), PATH_LANG_FILES + GetLanguage()), GetStandard());
					if (!(File.Exists(Path.Combine(resourceFileDirectory, dir))))
					{
						resourceFileDirectory = Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), PATH_LANG_FILES + "EN"), GetStandard());
						if (!(File.Exists(Path.Combine(resourceFileDirectory, dir))))
							resourceFileDirectory = Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), PATH_LANG_FILES + "EN"), "IEC");
					}
				}

				if (valid == true && File.Exists(fileLocation) && File.Exists(Path.Combine(resourceFileDirectory, dir)))
				{
					try
					{
						reader = new XmlTextReader(fileLocation);
						reader.XmlResolver = null;
						rm = ResourceManager.CreateFileBasedResourceManager(functionIdValue + "_" + version, resourceFileDirectory, null);
					}
					catch (Exception e)
					{
						PCMToolException ex = new PCMToolException(resourceManager.GetString("invalidPath") + e.Message);
					}
					ArrayList paramArrayList = new ArrayList();
					try
					{
						while (reader.Read())
						{
							if (reader.Prefix.Equals("commonSA") && (reader.LocalName.Equals("Parameter")) && reader.NodeType != XmlNodeType.EndElement)
							{
								paramArrayList.Add(new PST.ParameterData(reader.GetAttribute("cases"), reader.ReadInnerXml(), null, nso));
							}
						}
					}
					finally
					{
						reader.Close();
					}
					rm = null;
					return (IParameterTypeData[])paramArrayList.ToArray(typeof(IParameterTypeData));
				}
				else
				{
					PCMToolException ex = new PCMToolException(resourceManager.GetString("invalidPath"));
					return null;
				}
			}
			else
				throw new Exception("Given nso was not of type LN.");
		}
		#endregion
		#region IPCMMenuForCommunicationBroker Members

		/// <summary>
		/// Reads "Communication\Language
		/// Support\&lt;ll&gt;\&lt;standard&gt;\&lt;ll&gt;_&lt;standard&gt;.txt" into a key-to-text
		/// table. When that file is missing it falls back to en\IEC, and when both are missing it
		/// returns an empty table.
		/// </summary>
		public System.Collections.Hashtable GetCommunicationEventDescriptions(System.Globalization.CultureInfo culture, string standard)
		{
			string resDir = "";
			System.Collections.Hashtable eventHashTable = new System.Collections.Hashtable();
			CultureInfo inputCulture = culture;
			string inputStandard = standard;
			resDir = GetAssemblyFolderPath();
			if (resDir != "")
			{
				string fName;
				fName = "";
				fName = Path.Combine(
					Path.Combine(
					Path.Combine(
					Path.Combine(resDir, "Communication"),
					"Language Support"),
					inputCulture.Name.Substring(0, 2)), inputStandard);
				// Example: culture "fi-FI" with standard "IEC" gives "...\fi\IEC\fi_IEC.txt".
				fName = Path.Combine(fName, inputCulture.Name.Substring(0, 2) + "_" + inputStandard + ".txt");
				if (!File.Exists(fName))
				{
					inputCulture = CultureInfo.GetCultureInfo("en");
					inputStandard = "IEC";
					fName = Path.Combine(
						Path.Combine(
						Path.Combine(
						Path.Combine(resDir, "Communication"),
						"Language Support"),
						inputCulture.Name.Substring(0, 2)), inputStandard);
					fName = Path.Combine(fName, inputCulture.Name.Substring(0, 2) + "_" + inputStandard + ".txt");
					// The exception object is created but never thrown. Its constructor with
					// Category.Message appears to be used only to report the fallback.
					new PCMToolException("The language (" + culture.Name + ") or standard (" + standard + ") is not supported. Returning defaults.",Category.Message);
				}
				if (File.Exists(fName))
				{
					char[] delimiter = "=".ToCharArray();
					string[] splitLine = null;
					try
					{
						using (StreamReader sr = new StreamReader(fName))
						{
							string strLine;
							while ((strLine = sr.ReadLine()) != null)
							{
								splitLine = strLine.Split(delimiter);
								// Each line holds "key=text". A line with no '=' is skipped, and
								// the first occurrence of a key wins over later duplicates.
								if (splitLine.Length == 2)
								{
									if (!eventHashTable.Contains(splitLine[0]))
									{
										eventHashTable.Add(splitLine[0], splitLine[1]);
									}
								}
								else if (splitLine.Length > 2)
								{
									// Only the first '=' separates the key, and the rest are put
									// back. Example: "A=b=c" stores key "A" with the text "b=c".
									string tempStr = splitLine[1];
									for (int i = 2; i < splitLine.Length; i++)
									{
										tempStr += ("=" + splitLine[i]);
									}
									if (!eventHashTable.Contains(splitLine[0]))
									{
										eventHashTable.Add(splitLine[0], tempStr);
									}
								}
							}
							sr.Close();
						}
					}
					catch (Exception e)
					{
						throw new Exception("Error while getting language mappings.\n" + e.Message);
					}
				}
			}
			return eventHashTable;
		}

		#endregion
		#region IPCMMenuForCommunicationBroker Members

		/// <summary>
		/// Merges every resource file in "Parameters\Language
		/// Support\&lt;language&gt;\&lt;standard&gt;" into one table, where the first file to
		/// define a key wins. The language comes from the user settings, not from the culture
		/// argument, and the culture only takes part in the en\IEC fallback used when the folder
		/// does not exist.
		/// </summary>
		public System.Collections.Hashtable GetParameterDescriptions(System.Globalization.CultureInfo culture, string standard)
		{
			string resDir = string.Empty;
			System.Collections.Hashtable eventHashTable = new System.Collections.Hashtable();
			CultureInfo inputCulture = culture;

			string inputlanguage = GetLanguage();
			string inputStandard = standard;

			resDir = GetAssemblyFolderPath();
			if (resDir != "")
			{
				string fName;
				fName = "";
				fName = Path.Combine(
					Path.Combine(
					Path.Combine(
					Path.Combine(resDir, PATH_PARAMS_Files), PATH_LANG_FILES),
					inputlanguage), inputStandard);
				if (!Directory.Exists(fName))
				{
					inputCulture = CultureInfo.GetCultureInfo("en");
					inputStandard = "IEC";

					fName = Path.Combine(
						Path.Combine(
						Path.Combine(
						Path.Combine(resDir, PATH_PARAMS_Files), PATH_LANG_FILES), inputCulture.Name.Substring(0, 2)),
						inputStandard);

					new PCMToolException("The language (" + culture.Name + ") or standard (" + standard + ") is not supported. Returning defaults.",Category.Message);
				}

				try
				{
					// Every file in the folder is opened as a .resources file, so any other kind
					// of file there makes the whole call fail with the wrapped exception.
					string[] filePaths = Directory.GetFiles(fName);
					foreach (string FileName in filePaths)
					{
						System.Resources.ResourceReader resourceReader = new System.Resources.ResourceReader(FileName);
						IDictionaryEnumerator enumerator = resourceReader.GetEnumerator();
						while (enumerator.MoveNext())
						{
							if (!(eventHashTable.Contains(enumerator.Key)))
							{
								eventHashTable.Add(enumerator.Key, enumerator.Value);
							}
						}
						resourceReader.Close();
					}
				}
				catch (Exception e)
				{
					throw new Exception("Error while getting language mappings.\n" + e.Message);
				}
			}
			return eventHashTable;

		}

		#endregion
		#region IPCMMenuForCommunicationBroker Members
		public System.Collections.Hashtable GetACTDescriptions(System.Globalization.CultureInfo culture, string standard)
		{
			throw new Exception("The method or operation is not implemented.");
		}



		public System.Collections.Hashtable GetEventListDescriptions(System.Globalization.CultureInfo culture, string standard)
		{
			throw new Exception("The method or operation is not implemented.");
		}



		public System.Collections.Hashtable GetGDEDescriptions(System.Globalization.CultureInfo culture, string standard)
		{
			throw new Exception("The method or operation is not implemented.");
		}



		public System.Collections.Hashtable GetSMTDescriptions(System.Globalization.CultureInfo culture, string standard)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public System.Collections.Hashtable GetSignalMonitoringDescriptions(System.Globalization.CultureInfo culture, string standard)
		{
			throw new Exception("The method or operation is not implemented.");
		}
		public System.Collections.ArrayList GetSupportedCultures()
		{
			throw new Exception("The method or operation is not implemented.");
		}
		#endregion

		/// <summary>
		/// Retrieves the folder path of the module
		/// </summary>
		[Browsable(false)]
		public string FolderPath
		{
			get { return GetAssemblyFolderPath(); }
		}

		private string GetAssemblyFolderPath()
		{
			// Example: "C:\Tools\PCMFrame\Bin" here becomes "C:\Tools\" after the PCMFrame cut.
			string asmPath = System.IO.Path.GetDirectoryName(new System.Uri(System.Reflection.Assembly.GetExecutingAssembly().CodeBase).LocalPath);
			// The match is case sensitive, and when "PCMFrame" occurs more than once, only the
			// first occurrence and everything after it is dropped.
			if (asmPath.Contains("PCMFrame"))
			{
				asmPath = asmPath.Remove(asmPath.IndexOf(@"PCMFrame"), asmPath.Length - asmPath.IndexOf(@"PCMFrame"));
			}
			return asmPath;
		}
		#region IDisposable Members

		/// <summary>
		/// Releases all resources used by this object.
		/// </summary>
		public void Dispose()
		{
			// Only drops the kernel reference. After this, ObjectTools returns null, and any
			// method that needs the language or the selected node fails.
			kernel = null;
		}

		#endregion

	}
}
