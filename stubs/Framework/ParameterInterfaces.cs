// Stand-in for the host's parameter-setting contracts and tools: the parameter dispatcher and its
// brokers (DRAVEVIO.PCM.PCMInterfaces.Tools.PST), the parameter data of the host's data server
// (DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer), the language-description brokers, the
// Parameter Setting Tool's own parameter and menu classes (PST) and the "ParameterDataServer"
// service tool. Written from the package's callers.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using System.Xml;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.PCMInterfaces.Tools.PST;
using PST;

namespace DRAVEVIO.PCM.PCMInterfaces.Tools.PST
{
    public delegate void ParameterJobReadyEventHandler(ParameterJobStatus status, PCMParameterDescription[] description);
    public delegate void ParameterJobStatusEventHandler(ParameterJobStatus status, PCMParameterDescription[] description, int count, int totalCount);

    /// <summary>
    /// Reads and writes the settings of a device for the Parameter Setting Tool.
    /// </summary>
    public interface IPCMParameterDispatcher
    {
        void BeginSession(IPCMNavigatorStructureObject nso);
        void StartParameterReadJob(PCMParameterDescription[] description, ParameterJobControl jobControl);
        void StartParameterWriteJob(PCMParameterDescription[] description, ParameterJobControl jobControl);
        void EndSession();
        void StopParameterJob();
        void SkipParameterJob();
        void RetryParameterJob();
        PCMVerbCollection GetVerbs(IPCMNavigatorStructureObject nso);
        void Exit();
        event ParameterJobReadyEventHandler ParameterJobReadyEvent;
        event ParameterJobStatusEventHandler ParameterJobStatusEvent;
    }

    /// <summary>
    /// An object type that hands out the parameter dispatcher of its nodes.
    /// </summary>
    public interface IPCMParameterDispatcherBroker
    {
        IPCMParameterDispatcher GetParameterDispatcher();
    }

    /// <summary>
    /// An object type that describes the parameters and the parameter menu of its nodes.
    /// </summary>
    public interface IPCMParameterTypeDataBroker
    {
        IParameterTypeData[] GetParameters(IPCMNavigatorStructureObject nso);
        IParameterMenu GetMenu(IPCMNavigatorStructureObject nso);
    }
}

namespace DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer
{
    /// <summary>
    /// The description of one parameter.
    /// </summary>
    public interface IParameterTypeData
    {
        /// <summary>The choices of an enumerated parameter (empty for others).</summary>
        ListElement[] ValueChoice { get; }
    }

    /// <summary>
    /// A parameter menu.
    /// </summary>
    public interface IParameterMenu
    {
    }

    /// <summary>
    /// One parameter of a node, as the data server holds it.
    /// </summary>
    public interface IParameter
    {
        IParameterTypeData TypeData { get; }
        object GetValue();
        void SetValue(object value);
    }

    /// <summary>
    /// The host's parameter data of the project's nodes.
    /// </summary>
    public interface IParameterDataServer
    {
        IParameter GetParameter(IPCMNavigatorStructureObject nso, string id);
    }

    /// <summary>
    /// One choice of an enumerated parameter.
    /// </summary>
    public class ListElement
    {
        public ListElement(string name, int value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }
        public int Value { get; private set; }
    }

    /// <summary>
    /// Language-mapped parameters and menus of LN nodes.
    /// </summary>
    public interface IPCMGetLanguageMappedParameterDataBroker
    {
        IParameterMenu GetLanguageMappedMenusForLNs(IPCMNavigatorStructureObject nso, out string resourceFileDirectory);
        IParameterTypeData[] GetLanguageMappedParametersForLNs(IPCMNavigatorStructureObject nso, out string resourceFileDirectory);
        IParameterMenu GetMenusForLNs(IPCMNavigatorStructureObject nso, out string resourceFileDirectory);
        IParameterTypeData[] GetParametersForLNs(IPCMNavigatorStructureObject nso, out string resourceFileDirectory);
    }
}

namespace DRAVEVIO.PCM.PCMInterfaces
{
    /// <summary>
    /// Texts of the menus of the communication tools, by language and standard.
    /// </summary>
    public interface IPCMMenuForCommunicationBroker
    {
        Hashtable GetACTDescriptions(CultureInfo culture, string standard);
        Hashtable GetEventListDescriptions(CultureInfo culture, string standard);
        Hashtable GetGDEDescriptions(CultureInfo culture, string standard);
        Hashtable GetSMTDescriptions(CultureInfo culture, string standard);
        Hashtable GetSignalMonitoringDescriptions(CultureInfo culture, string standard);
    }

    /// <summary>
    /// The languages an object type has texts for, and its communication event texts.
    /// </summary>
    public interface IPCMLanguageMappingBroker
    {
        ArrayList GetSupportedCultures();
        Hashtable GetCommunicationEventDescriptions(CultureInfo culture, string standard);
    }

    /// <summary>
    /// The parameter texts of an object type, by language and standard.
    /// </summary>
    public interface IPCMParameterForCommunicationBroker
    {
        Hashtable GetParameterDescriptions(CultureInfo culture, string standard);
    }
}

namespace PST
{
    /// <summary>
    /// One parameter as described by a Parameter element of a parameter file: its SPA name, its
    /// caption (the text of the resource named after the SPA name, else the Caption element),
    /// unit, default value and choices.
    /// </summary>
    public class ParameterData : IParameterTypeData
    {
        public ParameterData(string cases, string innerXml, ResourceManager rm) : this(cases, innerXml, rm, null)
        {
        }

        public ParameterData(string cases, string innerXml, ResourceManager rm, IPCMNavigatorStructureObject nso)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml("<Parameter xmlns:commonSA=\"commonSA.dravevio.com\">" + innerXml + "</Parameter>");
            Name = Text(doc, "Name");
            string caption = rm == null || Name == null ? null : rm.GetString(Name);
            Caption = caption ?? Text(doc, "Caption");
            Unit = Text(doc, "Unit");
            DefaultValue = Text(doc, "Default");
            List<ListElement> choices = new List<ListElement>();
            foreach (XmlElement e in doc.DocumentElement.GetElementsByTagName("ListElement"))
            {
                choices.Add(new ListElement(e.GetAttribute("name"), int.Parse(e.GetAttribute("value"), CultureInfo.InvariantCulture)));
            }
            ValueChoice = choices.ToArray();
        }

        /// <summary>The SPA name, e.g. "1S1".</summary>
        public string Name { get; private set; }
        public string Caption { get; private set; }
        public string Unit { get; private set; }
        public string DefaultValue { get; private set; }
        public ListElement[] ValueChoice { get; private set; }

        private static string Text(XmlDocument doc, string element)
        {
            XmlNodeList nodes = doc.DocumentElement.GetElementsByTagName(element);
            return nodes.Count == 0 ? null : nodes[0].InnerText.Trim();
        }
    }

    /// <summary>
    /// A menu entry of a parameter menu: a caption, the SPA name it links to (if any) and its
    /// sub-entries.
    /// </summary>
    public class ParameterMenu : IParameterMenu
    {
        public ParameterMenu(string caption, string link)
        {
            Caption = caption;
            Link = link;
            Items = new List<ParameterMenu>();
        }

        public string Caption { get; set; }
        public string Link { get; private set; }
        public List<ParameterMenu> Items { get; private set; }
    }

    /// <summary>
    /// Builds the menu tree of a parameter file from its Menu elements.
    /// </summary>
    public class MenuBuilder
    {
        private const string COMMON_SA = "commonSA.dravevio.com";

        /// <summary>The root (with an empty caption) holds the file's top-level menus.</summary>
        public IParameterMenu GetMenu(XmlDocument xml, ResourceManager rm)
        {
            ParameterMenu root = new ParameterMenu("", null);
            foreach (XmlElement menu in xml.GetElementsByTagName("Menu", COMMON_SA))
            {
                if (menu.ParentNode.LocalName != "Menu")
                {
                    root.Items.Add(Build(menu, rm));
                }
            }
            return root;
        }

        private static ParameterMenu Build(XmlElement menu, ResourceManager rm)
        {
            string name = menu.GetAttribute("name");
            string caption = rm == null ? null : rm.GetString(name);
            ParameterMenu result = new ParameterMenu(caption ?? name, menu.HasAttribute("link") ? menu.GetAttribute("link") : null);
            foreach (XmlNode child in menu.ChildNodes)
            {
                XmlElement sub = child as XmlElement;
                if (sub != null && sub.LocalName == "Menu" && sub.NamespaceURI == COMMON_SA)
                {
                    result.Items.Add(Build(sub, rm));
                }
            }
            return result;
        }
    }
}

namespace DRAVEVIO.PCM.Framework
{
    /// <summary>
    /// The host's parameter data server ("ParameterDataServer"): the parameters of a node as its
    /// object type's broker describes them (the broker of the node or of its nearest ancestor),
    /// with the values the tools have set, else the parameter's default.
    /// </summary>
    public class ParameterDataServer : IPCMTool, IParameterDataServer
    {
        private Dictionary<IPCMNavigatorStructureObject, Dictionary<string, object>> m_values = new Dictionary<IPCMNavigatorStructureObject, Dictionary<string, object>>();

        public string Name
        {
            get { return "ParameterDataServer"; }
        }

        public IParameter GetParameter(IPCMNavigatorStructureObject nso, string id)
        {
            for (IPCMNavigatorStructureObject node = nso; node != null; node = node.GetParent())
            {
                IPCMParameterTypeDataBroker broker = node.PCMObjectType as IPCMParameterTypeDataBroker;
                if (broker == null)
                {
                    continue;
                }
                IParameterTypeData[] parameters = broker.GetParameters(nso);
                if (parameters != null)
                {
                    foreach (IParameterTypeData data in parameters)
                    {
                        ParameterData p = data as ParameterData;
                        if (p != null && p.Name == id)
                        {
                            return new Parameter(this, nso, p);
                        }
                    }
                }
                return null;
            }
            return null;
        }

        private class Parameter : IParameter
        {
            private ParameterDataServer m_server;
            private IPCMNavigatorStructureObject m_nso;
            private ParameterData m_data;

            public Parameter(ParameterDataServer server, IPCMNavigatorStructureObject nso, ParameterData data)
            {
                m_server = server;
                m_nso = nso;
                m_data = data;
            }

            public IParameterTypeData TypeData
            {
                get { return m_data; }
            }

            public object GetValue()
            {
                lock (m_server.m_values)
                {
                    Dictionary<string, object> values;
                    object value;
                    if (m_server.m_values.TryGetValue(m_nso, out values) && values.TryGetValue(m_data.Name, out value))
                    {
                        return value;
                    }
                    return m_data.DefaultValue;
                }
            }

            public void SetValue(object value)
            {
                lock (m_server.m_values)
                {
                    Dictionary<string, object> values;
                    if (!m_server.m_values.TryGetValue(m_nso, out values))
                    {
                        values = new Dictionary<string, object>();
                        m_server.m_values[m_nso] = values;
                    }
                    values[m_data.Name] = value;
                }
            }
        }
    }
}
