// Stand-in for the host framework's object-type base pieces (DRAVEVIO.PCM.ObjectTypes), written
// from the package's callers.
using System;
using System.ComponentModel;
using System.Resources;

namespace DRAVEVIO.PCM.ObjectTypes
{
    /// <summary>
    /// Base of an object type whose properties are described to the property grid with display
    /// names taken from its resource manager when it holds one for the property.
    /// </summary>
    public class GlobalizedObject : ICustomTypeDescriptor
    {
        private ResourceManager m_resourceManager;

        public GlobalizedObject(ResourceManager resourceManager)
        {
            m_resourceManager = resourceManager;
        }

        public PropertyDescriptorCollection GetProperties()
        {
            return GetProperties(null);
        }

        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            PropertyDescriptorCollection result = new PropertyDescriptorCollection(null);
            foreach (PropertyDescriptor pd in TypeDescriptor.GetProperties(this, attributes, true))
            {
                string text = null;
                try
                {
                    text = m_resourceManager == null ? null : m_resourceManager.GetString(pd.Name);
                }
                catch (MissingManifestResourceException)
                {
                }
                result.Add(text == null ? pd : TypeDescriptor.CreateProperty(pd.ComponentType, pd, new DisplayNameAttribute(text)));
            }
            return result;
        }

        public AttributeCollection GetAttributes() { return TypeDescriptor.GetAttributes(this, true); }
        public string GetClassName() { return TypeDescriptor.GetClassName(this, true); }
        public string GetComponentName() { return TypeDescriptor.GetComponentName(this, true); }
        public TypeConverter GetConverter() { return TypeDescriptor.GetConverter(this, true); }
        public EventDescriptor GetDefaultEvent() { return TypeDescriptor.GetDefaultEvent(this, true); }
        public PropertyDescriptor GetDefaultProperty() { return TypeDescriptor.GetDefaultProperty(this, true); }
        public object GetEditor(Type editorBaseType) { return TypeDescriptor.GetEditor(this, editorBaseType, true); }
        public EventDescriptorCollection GetEvents() { return TypeDescriptor.GetEvents(this, true); }
        public EventDescriptorCollection GetEvents(Attribute[] attributes) { return TypeDescriptor.GetEvents(this, attributes, true); }
        public object GetPropertyOwner(PropertyDescriptor pd) { return this; }
    }

    /// <summary>
    /// Lets an object type accept or refuse changes to its children.
    /// </summary>
    public interface IPCMObjectAccess
    {
        bool AcceptChildDelete(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject nso);
        bool AcceptChildCopy(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject nso);
        bool AcceptChildMove(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject nso);
        bool AcceptChildCaptionChange(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject nso);
    }
}
