// Stand-in for the host framework's data model (DRAVEVIO.PCM.Data): data objects holding named
// property tables of property specs and values. Written from the package's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using DRAVEVIO.PCM.Data.EnumTypes;

namespace DRAVEVIO.PCM.Data
{
    /// <summary>
    /// The data object behind a navigator node.
    /// </summary>
    public interface IDataStructureObject
    {
        bool HasProperty(string name);
        bool HasProperty(string name, string table);
        object GetPropertyValue(string name);
        object GetPropertyValue(string name, string table);
        void SetPropertyValue(string name, object value);
        void SetPropertyValue(string name, string table, object value);
        PropertySpec GetPropertySpec(string name);
        PropertyTable GetPropertyTable();
        string[] GetPropertyTableNames();
        void CreatePropertyTable(string table);
        void CreatePropertySpec(PropertySpec spec);
        void CreatePropertySpec(PropertySpec spec, string table, object value);
        DataStructureObjectType DataStructureObjectType { get; }
        ArrayList GetAllNodesOnObject(DataStructureType structureType, DataStructureObjectType objectType);
        IDataStructureObject GetParent(DataStructureType structureType);
    }

    /// <summary>
    /// Describes one property: name, type, default value and attributes.
    /// </summary>
    public class PropertySpec
    {
        public PropertySpec(string name, Type type)
            : this(name, type, null, null, null, null, null)
        {
        }

        public PropertySpec(string name, string typeName)
            : this(name, Type.GetType(typeName) ?? typeof(object))
        {
        }

        public PropertySpec(string name, Type type, string category, string description, object defaultValue, Type editor, Type converter)
        {
            Name = name;
            PropertyType = type;
            Category = category;
            Description = description;
            DefaultValue = defaultValue;
            DisplayName = name;
            Attributes = new Attribute[0];
        }

        public string Name { get; set; }
        public string DisplayName { get; set; }
        public Type PropertyType { get; set; }
        public string Category { get; set; }
        public string Description { get; set; }
        public object DefaultValue { get; set; }
        public Attribute[] Attributes { get; set; }
    }

    /// <summary>
    /// A set of property specs owned by a data object.
    /// </summary>
    public class PropertyBag
    {
        public PropertyBag(IDataStructureObject owner)
        {
            Owner = owner;
            Properties = new List<PropertySpec>();
        }

        public IDataStructureObject Owner { get; private set; }
        public List<PropertySpec> Properties { get; private set; }
    }

    /// <summary>
    /// A named property table: the specs and their values.
    /// </summary>
    public class PropertyTable : PropertyBag
    {
        private Dictionary<string, object> m_values = new Dictionary<string, object>();

        public PropertyTable(string name, IDataStructureObject owner) : base(owner)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public PropertySpec Find(string name)
        {
            return Properties.Find(p => p.Name == name);
        }

        public object this[string name]
        {
            get { object value; return m_values.TryGetValue(name, out value) ? value : null; }
            set { m_values[name] = value; }
        }
    }

    /// <summary>
    /// Handler for a property change on a data object.
    /// </summary>
    public delegate void PropertyChangedHandler(string table, string name, object oldValue, object newValue);

    /// <summary>
    /// The host's data object: property tables, the structures it is placed in, and its parents.
    /// </summary>
    public class DataStructureObject : IDataStructureObject
    {
        /// <summary>The table used when none is named.</summary>
        public const string DefaultTable = "General";

        private List<PropertyTable> m_tables = new List<PropertyTable>();

        public DataStructureObject(DataStructureObjectType type)
        {
            DataStructureObjectType = type;
            DataStructureTypeCollection = new ArrayList();
            Parents = new Dictionary<DataStructureType, IDataStructureObject>();
            CreatePropertyTable(DefaultTable);
        }

        public DataStructureObjectType DataStructureObjectType { get; set; }

        /// <summary>The structures the object is placed in.</summary>
        public ArrayList DataStructureTypeCollection { get; private set; }

        /// <summary>The object's parent in each structure it is placed in.</summary>
        public Dictionary<DataStructureType, IDataStructureObject> Parents { get; private set; }

        /// <summary>Raised after a value changed.</summary>
        public event PropertyChangedHandler PropertyChanged;

        private PropertyTable Table(string table)
        {
            return m_tables.Find(t => t.Name == table);
        }

        private PropertyTable TableOf(string name)
        {
            return m_tables.Find(t => t.Find(name) != null);
        }

        public bool HasProperty(string name)
        {
            return TableOf(name) != null;
        }

        public bool HasProperty(string name, string table)
        {
            PropertyTable t = Table(table);
            return t != null && t.Find(name) != null;
        }

        public object GetPropertyValue(string name)
        {
            PropertyTable t = TableOf(name);
            return t == null ? null : t[name];
        }

        public object GetPropertyValue(string name, string table)
        {
            PropertyTable t = Table(table);
            return t == null ? null : t[name];
        }

        public void SetPropertyValue(string name, object value)
        {
            PropertyTable t = TableOf(name);
            SetPropertyValue(name, t == null ? DefaultTable : t.Name, value);
        }

        public void SetPropertyValue(string name, string table, object value)
        {
            PropertyTable t = Table(table);
            if (t == null)
            {
                throw new ArgumentException("No property table " + table);
            }
            if (t.Find(name) == null)
            {
                t.Properties.Add(new PropertySpec(name, value == null ? typeof(object) : value.GetType()));
            }
            object old = t[name];
            if (Equals(old, value))
            {
                return;
            }
            t[name] = value;
            if (PropertyChanged != null)
            {
                PropertyChanged(table, name, old, value);
            }
        }

        public PropertySpec GetPropertySpec(string name)
        {
            PropertyTable t = TableOf(name);
            return t == null ? null : t.Find(name);
        }

        public PropertyTable GetPropertyTable()
        {
            return Table(DefaultTable);
        }

        public string[] GetPropertyTableNames()
        {
            return m_tables.ConvertAll(t => t.Name).ToArray();
        }

        public void CreatePropertyTable(string table)
        {
            if (Table(table) == null)
            {
                m_tables.Add(new PropertyTable(table, this));
            }
        }

        public void CreatePropertySpec(PropertySpec spec)
        {
            CreatePropertySpec(spec, DefaultTable, spec.DefaultValue);
        }

        public void CreatePropertySpec(PropertySpec spec, string table, object value)
        {
            CreatePropertyTable(table);
            PropertyTable t = Table(table);
            t.Properties.RemoveAll(p => p.Name == spec.Name);
            t.Properties.Add(spec);
            t[spec.Name] = value;
        }

        /// <summary>
        /// The data objects of the given type placed below this one in a structure.
        /// </summary>
        public ArrayList GetAllNodesOnObject(DataStructureType structureType, DataStructureObjectType objectType)
        {
            ArrayList result = new ArrayList();
            if (Navigator != null)
            {
                foreach (IDataStructureObject dso in Navigator.Descendants(this, structureType))
                {
                    if (dso.DataStructureObjectType == objectType)
                    {
                        result.Add(dso);
                    }
                }
            }
            return result;
        }

        public IDataStructureObject GetParent(DataStructureType structureType)
        {
            IDataStructureObject parent;
            return Parents.TryGetValue(structureType, out parent) ? parent : null;
        }

        /// <summary>The project's object index, set when the object is placed in a structure.</summary>
        public IDataObjectIndex Navigator { get; set; }
    }

    /// <summary>
    /// Lets a data object find the objects below it in a structure.
    /// </summary>
    public interface IDataObjectIndex
    {
        IEnumerable<IDataStructureObject> Descendants(IDataStructureObject dso, DataStructureType structureType);
    }
}
