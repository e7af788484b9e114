// Stand-in for the host framework's core interfaces (DRAVEVIO.PCM.PCMInterfaces): kernel,
// navigator, structures, nodes, object types, hooks, verbs and tools. Written from the
// package's callers; the host's own behaviour lives in Host.cs.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Data.EnumTypes;

namespace DRAVEVIO.PCM.PCMInterfaces
{
    public interface IPCMKernel
    {
        IPCMNavigator Navigator { get; }
        string ProductID { get; }
        string PCMDataLocation { get; }
        object GetToolDescriptorInstance(string name);
        IPCMTool GetServiceTool(string name);
        IPCMTool[] GetRunningTools();
    }

    public interface IPCMNavigator
    {
        IPCMNavigatorStructure ActiveStructure { get; }
        IPCMNavigatorStructure GetStructure(DataStructureType structureType);
        IPCMNavigatorStructure[] GetStructures();
    }

    public interface IPCMNavigatorStructure
    {
        DataStructureType StructureType { get; }
        IPCMNavigatorStructureObject SelectedObject { get; set; }
        IPCMNavigatorStructureObject GetRoot();
        IPCMNavigatorStructureObject GetObject(IDataStructureObject dso);
        IPCMNavigatorStructureObject GetObject(Guid id);
        IPCMNavigatorStructureObject CreateObject(IPCMNavigatorStructureObject parent, string objectTypeName);
        IPCMNavigatorStructureObject CreateObject(IPCMNavigatorStructureObject parent, string objectTypeName, string caption);
        IPCMNavigatorStructureObject InsertObject(IPCMNavigatorStructureObject obj, IPCMNavigatorStructureObject parent);
        void DeleteObject(IPCMNavigatorStructureObject nso);
        void MoveObject(IPCMNavigatorStructureObject nso, IPCMNavigatorStructureObject newParent);
    }

    public interface IPCMNavigatorStructureObject
    {
        IDataStructureObject Dso { get; }
        IPCMKernel Kernel { get; }
        string Caption { get; set; }
        IPCMObjectType PCMObjectType { get; }
        DataStructureType StructureType { get; }
        IPCMNavigatorStructureObject GetParent();
        IPCMNavigatorStructureObject[] GetAllNodesOnObject();
    }

    public interface IPCMObjectType
    {
        void Initialize(IPCMKernel kernel);
        string[] DataServers { get; }
        string Description { get; }
        bool Visible { get; }
        string Caption { get; }
        string Name { get; }
        string[] ObjectTools { get; }
        DataStructureObjectType Type { get; }
        string Group { get; }
        Image Icon { get; }
        bool ParentControlByTypeEnabled { get; }
        bool ParentControlByNameEnabled { get; }
        PropertyDescriptorCollection GetProperties(IPCMNavigatorStructureObject nso);
        PCMVerbCollection GetVerbs(IPCMNavigatorStructureObject nso);
        string GetMemberObjectType(IPCMNavigatorStructureObject nso);
        DataStructureObjectType[] GetAcceptedParentsByType(DataStructureType structureType);
        string[] GetAcceptedParentsByName(DataStructureType structureType);
    }

    public enum HookPhase
    {
        PreWork,
        PostWork
    }

    public interface IPCMStructureHooks
    {
        void ObjectCaptionChange(IPCMNavigatorStructureObject nso, string oldCaption, string newCaption);
        void PropertyChange(string tableName, string propertyName, object oldPropertyValue, object newPropertyValue, IPCMNavigatorStructureObject nso);
        void ObjectDelete(IPCMNavigatorStructureObject parentNso, IPCMNavigatorStructureObject nso, HookPhase phase);
        void ObjectCreate(IPCMNavigatorStructureObject parentNso, IPCMNavigatorStructureObject newNso, HookPhase phase);
        void ObjectCopy(IPCMNavigatorStructureObject nso, IPCMNavigatorStructureObject sourceParentNso, IPCMNavigatorStructureObject targetParentNso, HookPhase phase);
        void ObjectMove(IPCMNavigatorStructureObject nso, IPCMNavigatorStructureObject sourceParentNso, IPCMNavigatorStructureObject targetParentNso, HookPhase phase);
        void ObjectInsert(IPCMNavigatorStructureObject nso, IPCMNavigatorStructureObject sourceParentNso, IPCMNavigatorStructureObject targetParentNso, HookPhase phase);
    }

    public interface IPCMTool
    {
        string Name { get; }
    }

    public interface IPCMUserManagement
    {
        CultureInfo GetCurrentCulture();
        string GetUserName();
    }

    public interface IPCMSCLHandler
    {
        void ImportSCL(IPCMNavigatorStructureObject nso, string file);
        void ExportSCL(IPCMNavigatorStructureObject nso);
    }

    public interface ISCLImport
    {
        void Import(string file, string iedName, IPCMNavigatorStructureObject nso);
    }

    public delegate void PCMVerbEventHandler(object sender, PCMVerbEventArgs e);

    public class PCMVerbEventArgs : EventArgs
    {
        public PCMVerbEventArgs(IPCMNavigatorStructureObject nso)
        {
            Nso = nso;
        }

        public IPCMNavigatorStructureObject Nso { get; private set; }
    }

    /// <summary>
    /// A context-menu entry of a node, possibly with sub-entries.
    /// </summary>
    public class PCMVerb
    {
        public PCMVerb(string text)
        {
            Text = text;
            Visible = true;
            PCMVerbs = new PCMVerbCollection();
        }

        public string Text { get; private set; }
        public bool Visible { get; set; }
        public bool Checked { get; set; }
        public PCMVerbCollection PCMVerbs { get; private set; }

        public event PCMVerbEventHandler Click;
        public event PCMVerbEventHandler Popup;

        /// <summary>Raises Click for the node, as the host's menu does.</summary>
        public void PerformClick(IPCMNavigatorStructureObject nso)
        {
            if (Click != null)
            {
                Click(this, new PCMVerbEventArgs(nso));
            }
        }

        /// <summary>Raises Popup for the node, as the host does before showing the sub-entries.</summary>
        public void PerformPopup(IPCMNavigatorStructureObject nso)
        {
            if (Popup != null)
            {
                Popup(this, new PCMVerbEventArgs(nso));
            }
        }
    }

    public class PCMVerbCollection : ArrayList
    {
        public int Add(PCMVerb verb)
        {
            return base.Add(verb);
        }
    }

    /// <summary>
    /// Marks an object type whose properties are appended to the node's own.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class PCMPropertyAppendContentAttribute : Attribute
    {
        public PCMPropertyAppendContentAttribute(bool append)
        {
            Append = append;
        }

        public bool Append { get; private set; }
    }

    /// <summary>
    /// A property attribute known by its type name only.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class GlobalizedPropertyAttribute : Attribute
    {
        public GlobalizedPropertyAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
