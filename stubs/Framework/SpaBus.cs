// Stand-in for the SPA bus and the relay modules on it (devices, not rebuilt): one simulated
// relay per SPA address, listed in SpaBus.txt beside this file (address and type designation).
// Each relay answers reads from its own state and keeps what is written; the behaviour of a
// relay's functions (settings, signals, disturbance recorder) comes from the IRelayFeature
// classes in this folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.Communication
{
    /// <summary>
    /// A function of a simulated relay that answers some SPA variables.
    /// </summary>
    public interface IRelayFeature
    {
        /// <summary>Answers a read, or returns null when the variable is not this feature's.</summary>
        string Read(SimulatedRelay relay, string name);

        /// <summary>Takes a write and returns true, or returns false when it is not this feature's.</summary>
        bool Write(SimulatedRelay relay, string name, string value);
    }

    /// <summary>
    /// A relay feature that can refuse a write: the relay answers it with an error.
    /// </summary>
    public interface IRelayWriteCheck
    {
        /// <summary>False when the relay refuses the write.</summary>
        bool Accepts(SimulatedRelay relay, string name, string value);
    }

    /// <summary>
    /// The relays of the bus by SPA address.
    /// </summary>
    public static class SpaBus
    {
        private static Dictionary<int, SimulatedRelay> s_relays;
        private static readonly object s_lock = new object();

        /// <summary>The bus file: SpaBus.txt beside the framework assembly.</summary>
        public static string FilePath
        {
            get { return Path.Combine(Path.GetDirectoryName(new Uri(typeof(SpaBus).Assembly.CodeBase).LocalPath), "SpaBus.txt"); }
        }

        /// <summary>(Re)loads the relays listed in the bus file: "address type designation" lines.</summary>
        public static void Load()
        {
            Dictionary<int, SimulatedRelay> relays = new Dictionary<int, SimulatedRelay>();
            foreach (string line in File.ReadAllLines(FilePath))
            {
                string text = line.Trim();
                if (text.Length == 0 || text.StartsWith("#"))
                {
                    continue;
                }
                int space = text.IndexOf(' ');
                int address = int.Parse(text.Substring(0, space));
                relays[address] = new SimulatedRelay(address, text.Substring(space + 1).Trim());
            }
            lock (s_lock)
            {
                s_relays = relays;
            }
        }

        /// <summary>The relay at an address, or null when none answers there.</summary>
        public static SimulatedRelay Relay(int address)
        {
            lock (s_lock)
            {
                if (s_relays == null)
                {
                    Load();
                }
                SimulatedRelay relay;
                return s_relays.TryGetValue(address, out relay) ? relay : null;
            }
        }

        /// <summary>The SPA address of a node: its own StationAddress (or SPATCPDevice, its address
        /// behind an IEC 61850 gateway) or its nearest ancestor's; -1 if none.</summary>
        public static int AddressOf(IPCMNavigatorStructureObject nso)
        {
            for (IPCMNavigatorStructureObject node = nso; node != null; node = node.GetParent())
            {
                if (node.Dso != null && node.Dso.HasProperty("StationAddress") && node.Dso.GetPropertyValue("StationAddress") != null)
                {
                    return Convert.ToInt32(node.Dso.GetPropertyValue("StationAddress"));
                }
                if (node.Dso != null && node.Dso.HasProperty("SPATCPDevice") && node.Dso.GetPropertyValue("SPATCPDevice") != null)
                {
                    return Convert.ToInt32(node.Dso.GetPropertyValue("SPATCPDevice"));
                }
            }
            return -1;
        }
    }

    /// <summary>
    /// One relay module: its type designation and its SPA variables.
    /// </summary>
    public class SimulatedRelay
    {
        private static List<IRelayFeature> s_features;
        private Dictionary<string, string> m_variables = new Dictionary<string, string>();
        private Dictionary<string, object> m_state = new Dictionary<string, object>();

        public SimulatedRelay(int address, string typeDesignation)
        {
            Address = address;
            TypeDesignation = typeDesignation;
            Online = true;
        }

        public int Address { get; private set; }

        /// <summary>The answer to "F", e.g. "SPCD 3D53".</summary>
        public string TypeDesignation { get; set; }

        /// <summary>False while the relay does not answer.</summary>
        public bool Online { get; set; }

        /// <summary>Files the relay serves by name.</summary>
        public Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();

        /// <summary>A feature's own state, by key.</summary>
        public T State<T>(string key) where T : class, new()
        {
            lock (m_state)
            {
                object value;
                if (!m_state.TryGetValue(key, out value))
                {
                    value = new T();
                    m_state[key] = value;
                }
                return (T)value;
            }
        }

        private static List<IRelayFeature> Features()
        {
            if (s_features == null)
            {
                List<IRelayFeature> features = new List<IRelayFeature>();
                foreach (Type type in typeof(SimulatedRelay).Assembly.GetTypes())
                {
                    if (typeof(IRelayFeature).IsAssignableFrom(type) && !type.IsInterface && !type.IsAbstract)
                    {
                        features.Add((IRelayFeature)Activator.CreateInstance(type));
                    }
                }
                s_features = features;
            }
            return s_features;
        }

        /// <summary>The stored value of a variable, or null.</summary>
        public string Stored(string name)
        {
            lock (m_variables)
            {
                string value;
                return m_variables.TryGetValue(name, out value) ? value : null;
            }
        }

        /// <summary>Stores a variable's value.</summary>
        public void Store(string name, string value)
        {
            lock (m_variables)
            {
                m_variables[name] = value;
            }
        }

        /// <summary>Answers a read; null when the relay gives no answer.</summary>
        public string Read(string name)
        {
            if (!Online)
            {
                return null;
            }
            if (name == "F")
            {
                return TypeDesignation;
            }
            foreach (IRelayFeature feature in Features())
            {
                string answer = feature.Read(this, name);
                if (answer != null)
                {
                    return answer;
                }
            }
            return Stored(name);
        }

        /// <summary>Takes a write; false when the relay gives no answer.</summary>
        public bool Write(string name, string value)
        {
            if (!Online)
            {
                return false;
            }
            foreach (IRelayFeature feature in Features())
            {
                IRelayWriteCheck check = feature as IRelayWriteCheck;
                if (check != null && !check.Accepts(this, name, value))
                {
                    return false;
                }
            }
            foreach (IRelayFeature feature in Features())
            {
                if (feature.Write(this, name, value))
                {
                    return true;
                }
            }
            Store(name, value);
            return true;
        }

        /// <summary>A file the relay serves, or null.</summary>
        public byte[] ReadFile(string name)
        {
            byte[] content;
            return Online && name != null && Files.TryGetValue(name, out content) ? content : null;
        }
    }
}
