// Host program stand-in: what the property grid shows for a node. The descriptors are the ones
// the node's object type returns from GetProperties(nso), and the node's other properties; the
// values are the node's data-object values, and a change is stored on the node (which calls the
// object type's PropertyChange hook).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.PCMInterfaces;

namespace PCM
{
    /// <summary>
    /// A node's properties for the property grid.
    /// </summary>
    public class NodeProperties : ICustomTypeDescriptor
    {
        private IPCMNavigatorStructureObject m_nso;

        public NodeProperties(IPCMNavigatorStructureObject nso)
        {
            m_nso = nso;
        }

        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            List<PropertyDescriptor> result = new List<PropertyDescriptor>();
            List<string> typeNames = new List<string>();
            foreach (PropertyDescriptor pd in m_nso.PCMObjectType.GetProperties(m_nso) ?? new PropertyDescriptorCollection(null))
            {
                typeNames.Add(pd.Name);
                if (pd.IsBrowsable && m_nso.Dso.HasProperty(pd.Name))
                {
                    result.Add(new NodeProperty(m_nso, pd.Name, pd.DisplayName, pd.PropertyType, pd.Category));
                }
            }
            // The properties other parts added to the node, which its object type does not describe.
            foreach (PropertySpec spec in m_nso.Dso.GetPropertyTable().Properties)
            {
                if (!typeNames.Contains(spec.Name) && !Array.Exists(spec.Attributes, a => a.Equals(BrowsableAttribute.No)))
                {
                    result.Add(new NodeProperty(m_nso, spec.Name, spec.DisplayName, spec.PropertyType, spec.Category));
                }
            }
            return new PropertyDescriptorCollection(result.ToArray());
        }

        public PropertyDescriptorCollection GetProperties() { return GetProperties(null); }
        public AttributeCollection GetAttributes() { return AttributeCollection.Empty; }
        public string GetClassName() { return m_nso.PCMObjectType.Name; }
        public string GetComponentName() { return m_nso.Caption; }
        public TypeConverter GetConverter() { return new TypeConverter(); }
        public EventDescriptor GetDefaultEvent() { return null; }
        public PropertyDescriptor GetDefaultProperty() { return null; }
        public object GetEditor(Type editorBaseType) { return null; }
        public EventDescriptorCollection GetEvents() { return EventDescriptorCollection.Empty; }
        public EventDescriptorCollection GetEvents(Attribute[] attributes) { return EventDescriptorCollection.Empty; }
        public object GetPropertyOwner(PropertyDescriptor pd) { return this; }

        /// <summary>
        /// One property of the node, read from and written to its data object.
        /// </summary>
        private class NodeProperty : PropertyDescriptor
        {
            private IPCMNavigatorStructureObject m_nso;
            private string m_displayName;
            private Type m_type;

            public NodeProperty(IPCMNavigatorStructureObject nso, string name, string displayName, Type type, string category)
                : base(name, new Attribute[] { new CategoryAttribute(category ?? "Misc") })
            {
                m_nso = nso;
                m_displayName = displayName;
                m_type = type ?? typeof(object);
            }

            public override string DisplayName { get { return m_displayName ?? Name; } }
            public override Type ComponentType { get { return typeof(NodeProperties); } }
            public override bool IsReadOnly { get { return false; } }
            public override Type PropertyType { get { return m_type; } }
            public override bool CanResetValue(object component) { return false; }
            public override void ResetValue(object component) { }
            public override bool ShouldSerializeValue(object component) { return false; }

            public override object GetValue(object component)
            {
                return m_nso.Dso.GetPropertyValue(Name);
            }

            public override void SetValue(object component, object value)
            {
                m_nso.Dso.SetPropertyValue(Name, value);
            }
        }
    }
}
