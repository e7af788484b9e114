// Stand-in for the host framework's enumerated-value attributes (DRAVEVIO.PCM.Data) and the
// value they list (DRAVEVIO.PCM), written from the package's property editors.
using System;
using DRAVEVIO.PCM.Data;

namespace DRAVEVIO.PCM
{
    /// <summary>
    /// One choice of an enumerated property: a value and its description.
    /// </summary>
    public class EnumeratedValue
    {
        public EnumeratedValue(object value, string description)
        {
            Value = value;
            Description = description;
        }

        public object Value { get; private set; }
        public string Description { get; private set; }
    }
}

namespace DRAVEVIO.PCM.Data
{
    /// <summary>
    /// The fixed choices of a property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class EnumeratedValuesAttribute : Attribute
    {
        public EnumeratedValuesAttribute(params EnumeratedValue[] values)
        {
            Values = values;
        }

        public EnumeratedValue[] Values { get; private set; }
    }

    /// <summary>
    /// Choices of a property computed from the data object it belongs to.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class DynamicEnumeratedValuesAttribute : Attribute
    {
        private Func<IDataStructureObject, object[]> m_values;

        public DynamicEnumeratedValuesAttribute(Func<IDataStructureObject, object[]> values)
        {
            m_values = values;
        }

        public object[] GetValues(IDataStructureObject dataObject)
        {
            return m_values(dataObject);
        }
    }
}
