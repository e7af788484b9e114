// Stand-in for the host framework itself: the kernel, its project structures of nodes, the
// object-type registry and the tools by name. Object types are made as the host makes them
// (public constructor, then Initialize(kernel)); their public properties are published as the
// node's data-object properties, and their structure hooks are called on create, delete and
// property change.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.Framework
{
    /// <summary>
    /// The host kernel: structures, object types and tools of one project.
    /// </summary>
    public class PCMKernel : IPCMKernel, IPCMNavigator, IDataObjectIndex
    {
        private List<IPCMNavigatorStructure> m_structures = new List<IPCMNavigatorStructure>();
        private Dictionary<string, IPCMObjectType> m_objectTypes = new Dictionary<string, IPCMObjectType>();
        private Dictionary<string, object> m_tools = new Dictionary<string, object>();
        private List<IPCMTool> m_runningTools = new List<IPCMTool>();

        public PCMKernel(string productID, string dataLocation)
        {
            ProductID = productID;
            PCMDataLocation = dataLocation;
            Directory.CreateDirectory(dataLocation);
            m_tools["UMS"] = new UserManagement();
        }

        public string ProductID { get; set; }
        public string PCMDataLocation { get; private set; }
        public IPCMNavigator Navigator { get { return this; } }
        public IPCMNavigatorStructure ActiveStructure { get; set; }

        /// <summary>Makes an object type as the host does and registers it by its Name.</summary>
        public IPCMObjectType RegisterObjectType(Type type)
        {
            IPCMObjectType objectType = (IPCMObjectType)Activator.CreateInstance(type);
            objectType.Initialize(this);
            m_objectTypes[objectType.Name] = objectType;
            return objectType;
        }

        /// <summary>Registers an object type instance by its Name.</summary>
        public void RegisterObjectType(IPCMObjectType objectType)
        {
            m_objectTypes[objectType.Name] = objectType;
        }

        public IPCMObjectType GetObjectType(string name)
        {
            IPCMObjectType objectType;
            if (!m_objectTypes.TryGetValue(name, out objectType))
            {
                throw new ArgumentException("Unknown object type " + name);
            }
            return objectType;
        }

        public PCMNavigatorStructure AddStructure(DataStructureType structureType)
        {
            PCMNavigatorStructure structure = new PCMNavigatorStructure(this, structureType);
            m_structures.Add(structure);
            if (ActiveStructure == null)
            {
                ActiveStructure = structure;
            }
            return structure;
        }

        /// <summary>Adds a view: another structure showing the nodes of a source structure.</summary>
        public PCMViewStructure AddView(PCMNavigatorStructure source, DataStructureType structureType)
        {
            PCMViewStructure view = new PCMViewStructure(source, structureType);
            m_structures.Add(view);
            return view;
        }

        /// <summary>The types of the views on a structure.</summary>
        internal IEnumerable<DataStructureType> ViewTypesOf(PCMNavigatorStructure source)
        {
            foreach (IPCMNavigatorStructure structure in m_structures)
            {
                PCMViewStructure view = structure as PCMViewStructure;
                if (view != null && view.Source == source)
                {
                    yield return view.StructureType;
                }
            }
        }

        public IPCMNavigatorStructure GetStructure(DataStructureType structureType)
        {
            return m_structures.Find(s => s.StructureType == structureType);
        }

        public IPCMNavigatorStructure[] GetStructures()
        {
            return m_structures.ToArray();
        }

        /// <summary>Registers a tool (or service) instance under its name.</summary>
        public void RegisterTool(string name, object tool)
        {
            m_tools[name] = tool;
        }

        public object GetToolDescriptorInstance(string name)
        {
            object tool;
            return m_tools.TryGetValue(name, out tool) ? tool : null;
        }

        public IPCMTool GetServiceTool(string name)
        {
            return GetToolDescriptorInstance(name) as IPCMTool;
        }

        /// <summary>The tools the user has open.</summary>
        public List<IPCMTool> RunningTools { get { return m_runningTools; } }

        public IPCMTool[] GetRunningTools()
        {
            return m_runningTools.ToArray();
        }

        public IEnumerable<IDataStructureObject> Descendants(IDataStructureObject dso, DataStructureType structureType)
        {
            IPCMNavigatorStructure found = GetStructure(structureType);
            PCMNavigatorStructure structure = found is PCMViewStructure ? ((PCMViewStructure)found).Source : (PCMNavigatorStructure)found;
            PCMNavigatorStructureObject start = structure == null ? null : structure.Find(dso);
            if (start == null)
            {
                yield break;
            }
            foreach (PCMNavigatorStructureObject nso in start.Descendants())
            {
                yield return nso.Dso;
            }
        }
    }

    /// <summary>
    /// One tree of the project.
    /// </summary>
    public class PCMNavigatorStructure : IPCMNavigatorStructure
    {
        private PCMKernel m_kernel;
        private PCMNavigatorStructureObject m_root;

        public PCMNavigatorStructure(PCMKernel kernel, DataStructureType structureType)
        {
            m_kernel = kernel;
            StructureType = structureType;
        }

        public DataStructureType StructureType { get; private set; }
        public IPCMNavigatorStructureObject SelectedObject { get; set; }

        /// <summary>Raised after a node was added, deleted or moved.</summary>
        public event EventHandler Changed;

        public IPCMNavigatorStructureObject GetRoot()
        {
            return m_root;
        }

        /// <summary>Makes the root node of the structure.</summary>
        public PCMNavigatorStructureObject CreateRoot(IPCMObjectType objectType, string caption)
        {
            m_root = new PCMNavigatorStructureObject(m_kernel, this, objectType, caption, null);
            return m_root;
        }

        internal PCMNavigatorStructureObject Find(IDataStructureObject dso)
        {
            if (m_root == null)
            {
                return null;
            }
            foreach (PCMNavigatorStructureObject nso in m_root.Descendants())
            {
                if (nso.Dso == dso)
                {
                    return nso;
                }
            }
            return m_root.Dso == dso ? m_root : null;
        }

        public IPCMNavigatorStructureObject GetObject(IDataStructureObject dso)
        {
            return Find(dso);
        }

        public IPCMNavigatorStructureObject GetObject(Guid id)
        {
            if (m_root == null)
            {
                return null;
            }
            if (m_root.Id == id)
            {
                return m_root;
            }
            foreach (PCMNavigatorStructureObject nso in m_root.Descendants())
            {
                if (nso.Id == id)
                {
                    return nso;
                }
            }
            return null;
        }

        public IPCMNavigatorStructureObject CreateObject(IPCMNavigatorStructureObject parent, string objectTypeName)
        {
            return CreateObject(parent, objectTypeName, null);
        }

        public IPCMNavigatorStructureObject CreateObject(IPCMNavigatorStructureObject parent, string objectTypeName, string caption)
        {
            IPCMObjectType objectType = m_kernel.GetObjectType(objectTypeName);
            PCMNavigatorStructureObject nso = new PCMNavigatorStructureObject(m_kernel, this, objectType, caption ?? objectType.Caption, Source(parent));
            IPCMStructureHooks hooks = objectType as IPCMStructureHooks;
            if (hooks != null)
            {
                hooks.ObjectCreate(parent, nso, HookPhase.PostWork);
            }
            OnChanged();
            return nso;
        }

        /// <summary>
        /// Places a node under a parent of this structure. A node of another structure is not
        /// moved: its data object is placed in this structure too, and below a server whose
        /// ProtocolName is "SPA" it gets the SPA address property StationAddress; directly below
        /// an IEC 61850 gateway it gets SPATCPDevice, the SPA address behind the gateway.
        /// </summary>
        public IPCMNavigatorStructureObject InsertObject(IPCMNavigatorStructureObject obj, IPCMNavigatorStructureObject parent)
        {
            PCMNavigatorStructureObject node = Source(obj);
            if (node.Structure != this)
            {
                node = new PCMNavigatorStructureObject(this, node, Source(parent));
                if (ProtocolOf(parent) == "SPA" && !node.Dso.HasProperty("StationAddress"))
                {
                    node.Dso.CreatePropertySpec(new PropertySpec("StationAddress", typeof(int)), DataStructureObject.DefaultTable, 1);
                }
                if (parent.PCMObjectType.Type == DataStructureObjectType.IEC61850Dongle && !node.Dso.HasProperty("SPATCPDevice"))
                {
                    node.Dso.CreatePropertySpec(new PropertySpec("SPATCPDevice", typeof(int)), DataStructureObject.DefaultTable, 1);
                }
                OnChanged();
                return node;
            }
            node.SetParent(Source(parent));
            OnChanged();
            return obj;
        }

        private static string ProtocolOf(IPCMNavigatorStructureObject nso)
        {
            for (; nso != null; nso = nso.GetParent())
            {
                if (nso.Dso.HasProperty("ProtocolName"))
                {
                    return nso.Dso.GetPropertyValue("ProtocolName") as string;
                }
            }
            return null;
        }

        public void DeleteObject(IPCMNavigatorStructureObject nso)
        {
            PCMNavigatorStructureObject node = Source(nso);
            IPCMNavigatorStructureObject parent = node.GetParent();
            IPCMStructureHooks hooks = node.PCMObjectType as IPCMStructureHooks;
            if (hooks != null)
            {
                hooks.ObjectDelete(parent, nso, HookPhase.PreWork);
            }
            node.SetParent(null);
            // A deleted object leaves every other structure it stood in, with the objects below it.
            List<IDataStructureObject> deleted = new List<IDataStructureObject> { node.Dso };
            foreach (PCMNavigatorStructureObject child in node.Descendants())
            {
                deleted.Add(child.Dso);
            }
            foreach (IPCMNavigatorStructure structure in m_kernel.GetStructures())
            {
                PCMNavigatorStructure other = structure as PCMNavigatorStructure;
                if (other != null && other != this && other.m_root != null)
                {
                    foreach (PCMNavigatorStructureObject found in other.m_root.Descendants())
                    {
                        if (deleted.Contains(found.Dso))
                        {
                            found.SetParent(null);
                        }
                    }
                    other.OnChanged();
                }
            }
            if (SelectedObject == node)
            {
                SelectedObject = parent;
            }
            if (hooks != null)
            {
                hooks.ObjectDelete(parent, nso, HookPhase.PostWork);
            }
            OnChanged();
        }

        public void MoveObject(IPCMNavigatorStructureObject nso, IPCMNavigatorStructureObject newParent)
        {
            PCMNavigatorStructureObject node = Source(nso);
            IPCMNavigatorStructureObject oldParent = node.GetParent();
            node.SetParent(Source(newParent));
            IPCMStructureHooks hooks = node.PCMObjectType as IPCMStructureHooks;
            if (hooks != null)
            {
                hooks.ObjectMove(nso, oldParent, newParent, HookPhase.PostWork);
            }
            OnChanged();
        }

        /// <summary>The node of this structure behind a node or its view.</summary>
        internal static PCMNavigatorStructureObject Source(IPCMNavigatorStructureObject nso)
        {
            PCMViewNode view = nso as PCMViewNode;
            return view != null ? view.Source : (PCMNavigatorStructureObject)nso;
        }

        private void OnChanged()
        {
            if (Changed != null)
            {
                Changed(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// A node of a structure with its data object.
    /// </summary>
    public class PCMNavigatorStructureObject : IPCMNavigatorStructureObject
    {
        private PCMKernel m_kernel;
        private PCMNavigatorStructure m_structure;
        private PCMNavigatorStructureObject m_parent;
        private List<PCMNavigatorStructureObject> m_children = new List<PCMNavigatorStructureObject>();
        private string m_caption;

        public PCMNavigatorStructureObject(PCMKernel kernel, PCMNavigatorStructure structure, IPCMObjectType objectType, string caption, PCMNavigatorStructureObject parent)
        {
            m_kernel = kernel;
            m_structure = structure;
            PCMObjectType = objectType;
            m_caption = caption;
            Id = Guid.NewGuid();
            DataStructureObject dso = new DataStructureObject(objectType.Type);
            dso.Navigator = kernel;
            dso.DataStructureTypeCollection.Add(structure.StructureType);
            dso.DataStructureTypeCollection.AddRange(new List<DataStructureType>(kernel.ViewTypesOf(structure)));
            Dso = dso;
            PublishProperties(objectType, dso);
            dso.PropertyChanged += OnPropertyChanged;
            SetParent(parent);
        }

        /// <summary>A node of this structure for the data object of a node of another structure.</summary>
        internal PCMNavigatorStructureObject(PCMNavigatorStructure structure, PCMNavigatorStructureObject other, PCMNavigatorStructureObject parent)
        {
            m_kernel = other.m_kernel;
            m_structure = structure;
            PCMObjectType = other.PCMObjectType;
            m_caption = other.Caption;
            Id = Guid.NewGuid();
            Dso = other.Dso;
            ((DataStructureObject)Dso).DataStructureTypeCollection.Add(structure.StructureType);
            SetParent(parent);
        }

        internal PCMNavigatorStructure Structure { get { return m_structure; } }
        public Guid Id { get; private set; }
        public IDataStructureObject Dso { get; private set; }
        public IPCMKernel Kernel { get { return m_kernel; } }
        public IPCMObjectType PCMObjectType { get; private set; }
        public DataStructureType StructureType { get { return m_structure.StructureType; } }

        public string Caption
        {
            get { return m_caption; }
            set
            {
                string old = m_caption;
                m_caption = value;
                IPCMStructureHooks hooks = PCMObjectType as IPCMStructureHooks;
                if (hooks != null && old != value)
                {
                    hooks.ObjectCaptionChange(this, old, value);
                }
            }
        }

        public IPCMNavigatorStructureObject GetParent()
        {
            return m_parent;
        }

        public IPCMNavigatorStructureObject[] GetAllNodesOnObject()
        {
            return m_children.ToArray();
        }

        /// <summary>All nodes below this one, depth first.</summary>
        public IEnumerable<PCMNavigatorStructureObject> Descendants()
        {
            foreach (PCMNavigatorStructureObject child in m_children.ToArray())
            {
                yield return child;
                foreach (PCMNavigatorStructureObject grandChild in child.Descendants())
                {
                    yield return grandChild;
                }
            }
        }

        internal void SetParent(PCMNavigatorStructureObject parent)
        {
            if (m_parent != null)
            {
                m_parent.m_children.Remove(this);
            }
            m_parent = parent;
            DataStructureObject dso = (DataStructureObject)Dso;
            dso.Parents.Remove(StructureType);
            if (parent != null)
            {
                parent.m_children.Add(this);
                dso.Parents[StructureType] = parent.Dso;
            }
        }

        /// <summary>
        /// Publishes the object type's own public properties as data-object properties, with
        /// their attributes and the object type's current values as defaults.
        /// </summary>
        private static void PublishProperties(IPCMObjectType objectType, DataStructureObject dso)
        {
            List<string> interfaceProperties = new List<string>();
            foreach (Type itf in objectType.GetType().GetInterfaces())
            {
                foreach (PropertyInfo pi in itf.GetProperties())
                {
                    interfaceProperties.Add(pi.Name);
                }
            }
            foreach (PropertyInfo pi in objectType.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (interfaceProperties.Contains(pi.Name) || !pi.CanRead || pi.GetIndexParameters().Length > 0)
                {
                    continue;
                }
                object value = pi.GetValue(objectType, null);
                PropertySpec spec = new PropertySpec(pi.Name, pi.PropertyType);
                spec.DefaultValue = value;
                List<Attribute> attributes = new List<Attribute>();
                foreach (Attribute attribute in pi.GetCustomAttributes(true))
                {
                    attributes.Add(attribute);
                    DisplayNameAttribute displayName = attribute as DisplayNameAttribute;
                    if (displayName != null)
                    {
                        spec.DisplayName = displayName.DisplayName;
                    }
                }
                spec.Attributes = attributes.ToArray();
                dso.CreatePropertySpec(spec, DataStructureObject.DefaultTable, value);
            }
        }

        private void OnPropertyChanged(string table, string name, object oldValue, object newValue)
        {
            IPCMStructureHooks hooks = PCMObjectType as IPCMStructureHooks;
            if (hooks != null)
            {
                hooks.PropertyChange(table, name, oldValue, newValue, this);
            }
        }

        public override string ToString()
        {
            return m_caption;
        }
    }

    /// <summary>
    /// A view of a structure: the same nodes and data objects, seen as another structure type.
    /// </summary>
    public class PCMViewStructure : IPCMNavigatorStructure
    {
        private Dictionary<PCMNavigatorStructureObject, PCMViewNode> m_nodes = new Dictionary<PCMNavigatorStructureObject, PCMViewNode>();

        public PCMViewStructure(PCMNavigatorStructure source, DataStructureType structureType)
        {
            Source = source;
            StructureType = structureType;
        }

        public PCMNavigatorStructure Source { get; private set; }
        public DataStructureType StructureType { get; private set; }
        public IPCMNavigatorStructureObject SelectedObject { get; set; }

        /// <summary>The view's node for a node of the source structure.</summary>
        public PCMViewNode Wrap(IPCMNavigatorStructureObject nso)
        {
            if (nso == null)
            {
                return null;
            }
            PCMNavigatorStructureObject source = PCMNavigatorStructure.Source(nso);
            PCMViewNode node;
            lock (m_nodes)
            {
                if (!m_nodes.TryGetValue(source, out node))
                {
                    node = new PCMViewNode(this, source);
                    m_nodes[source] = node;
                }
            }
            return node;
        }

        public IPCMNavigatorStructureObject GetRoot() { return Wrap(Source.GetRoot()); }
        public IPCMNavigatorStructureObject GetObject(IDataStructureObject dso) { return Wrap(Source.GetObject(dso)); }
        public IPCMNavigatorStructureObject GetObject(Guid id) { return Wrap(Source.GetObject(id)); }
        public IPCMNavigatorStructureObject CreateObject(IPCMNavigatorStructureObject parent, string objectTypeName) { return Wrap(Source.CreateObject(parent, objectTypeName)); }
        public IPCMNavigatorStructureObject CreateObject(IPCMNavigatorStructureObject parent, string objectTypeName, string caption) { return Wrap(Source.CreateObject(parent, objectTypeName, caption)); }
        public IPCMNavigatorStructureObject InsertObject(IPCMNavigatorStructureObject obj, IPCMNavigatorStructureObject parent) { return Wrap(Source.InsertObject(obj, parent)); }
        public void DeleteObject(IPCMNavigatorStructureObject nso) { Source.DeleteObject(nso); }
        public void MoveObject(IPCMNavigatorStructureObject nso, IPCMNavigatorStructureObject newParent) { Source.MoveObject(nso, newParent); }
    }

    /// <summary>
    /// A node of a view: a node of the source structure seen in the view.
    /// </summary>
    public class PCMViewNode : IPCMNavigatorStructureObject
    {
        private PCMViewStructure m_view;

        public PCMViewNode(PCMViewStructure view, PCMNavigatorStructureObject source)
        {
            m_view = view;
            Source = source;
        }

        public PCMNavigatorStructureObject Source { get; private set; }
        public IDataStructureObject Dso { get { return Source.Dso; } }
        public IPCMKernel Kernel { get { return Source.Kernel; } }
        public string Caption { get { return Source.Caption; } set { Source.Caption = value; } }
        public IPCMObjectType PCMObjectType { get { return Source.PCMObjectType; } }
        public DataStructureType StructureType { get { return m_view.StructureType; } }

        public IPCMNavigatorStructureObject GetParent()
        {
            return m_view.Wrap(Source.GetParent());
        }

        public IPCMNavigatorStructureObject[] GetAllNodesOnObject()
        {
            return Array.ConvertAll(Source.GetAllNodesOnObject(), n => (IPCMNavigatorStructureObject)m_view.Wrap(n));
        }

        public override string ToString()
        {
            return Caption;
        }
    }

    /// <summary>
    /// An object type of the host's own (bay, substation, servers, function nodes): a name, a
    /// caption and a data-object type.
    /// </summary>
    public class PlainObjectType : IPCMObjectType
    {
        public PlainObjectType(string name, DataStructureObjectType type)
        {
            Name = name;
            Caption = name;
            Type = type;
        }

        public void Initialize(IPCMKernel kernel) { }
        public string[] DataServers { get { return null; } }
        public string Description { get { return Name; } }
        public bool Visible { get { return true; } }
        public string Caption { get; set; }
        public string Name { get; private set; }
        public string[] ObjectTools { get { return null; } }
        public DataStructureObjectType Type { get; private set; }
        public string Group { get { return "Host"; } }
        public Image Icon { get { return null; } }
        public bool ParentControlByTypeEnabled { get { return false; } }
        public bool ParentControlByNameEnabled { get { return false; } }
        public PropertyDescriptorCollection GetProperties(IPCMNavigatorStructureObject nso) { return new PropertyDescriptorCollection(null); }
        public PCMVerbCollection GetVerbs(IPCMNavigatorStructureObject nso) { return new PCMVerbCollection(); }
        public string GetMemberObjectType(IPCMNavigatorStructureObject nso) { return Name; }
        public DataStructureObjectType[] GetAcceptedParentsByType(DataStructureType structureType) { return null; }
        public string[] GetAcceptedParentsByName(DataStructureType structureType) { return null; }
    }

    /// <summary>
    /// The user-management tool ("UMS"): the current user and culture.
    /// </summary>
    public class UserManagement : IPCMUserManagement
    {
        public CultureInfo GetCurrentCulture()
        {
            return new CultureInfo("en-US");
        }

        public string GetUserName()
        {
            return Environment.UserName;
        }
    }

    /// <summary>
    /// A running tool, known by its name.
    /// </summary>
    public class RunningTool : IPCMTool
    {
        public RunningTool(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
