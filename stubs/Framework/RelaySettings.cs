// Stand-in for a relay module's settings as set over the SPA bus (devices, not rebuilt): the
// settings "<channel>S<n>" and the active setting group V150 keep what is written and answer reads
// with their value as a number with three decimals (0 where nothing was written). On SP* modules
// a setting is taken only while remote setting is open: V160 = password opens it, V161 = password
// closes it (the password is compared as a number; 1 until changed). V151 = 1 stores the settings
// in the non-volatile memory. Channel 0 and no channel are the same ("00V151" is V151).
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace DRAVEVIO.PCM.Communication
{
    /// <summary>
    /// The settings, password and non-volatile memory of a simulated relay.
    /// </summary>
    public class RelaySettings : IRelayFeature, IRelayWriteCheck
    {
        /// <summary>The key of a relay's Memory in its state.</summary>
        public const string StateKey = "settings";

        private static readonly Regex s_name = new Regex(@"^(\d*)([A-Za-z])(\d+)$");

        /// <summary>The settings state of one relay.</summary>
        public class Memory
        {
            public Dictionary<string, string> Settings = new Dictionary<string, string>();
            public Dictionary<string, string> NonVolatile = new Dictionary<string, string>();
            public int Password = 1;
            public bool Open;
        }

        /// <summary>The variable without a channel 0, upper-case; null for a name that is no SPA variable.</summary>
        private static string Key(string name)
        {
            Match m = s_name.Match(name ?? "");
            if (!m.Success)
            {
                return null;
            }
            string channel = m.Groups[1].Value;
            if (channel.Length == 0 || int.Parse(channel, CultureInfo.InvariantCulture) == 0)
            {
                channel = "";
            }
            return channel + m.Groups[2].Value.ToUpperInvariant() + m.Groups[3].Value;
        }

        private static bool IsSetting(string key)
        {
            return key != null && (key == "V150" || Regex.IsMatch(key, @"^\d*S\d+$"));
        }

        private static bool IsPassword(Memory memory, string value)
        {
            double number;
            return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number) && number == memory.Password;
        }

        public string Read(SimulatedRelay relay, string name)
        {
            string key = Key(name);
            if (!IsSetting(key))
            {
                return null;
            }
            Memory memory = relay.State<Memory>(StateKey);
            lock (memory)
            {
                string value;
                if (!memory.Settings.TryGetValue(key, out value))
                {
                    value = "0";
                }
                double number;
                if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                {
                    return number.ToString("0.000", CultureInfo.InvariantCulture);
                }
                return value;
            }
        }

        public bool Accepts(SimulatedRelay relay, string name, string value)
        {
            string key = Key(name);
            Memory memory = relay.State<Memory>(StateKey);
            lock (memory)
            {
                if (key == "V160")
                {
                    return IsPassword(memory, value);
                }
                if (key == "V161")
                {
                    return memory.Open && IsPassword(memory, value);
                }
                if (IsSetting(key))
                {
                    return memory.Open || !relay.TypeDesignation.StartsWith("SP");
                }
                return true;
            }
        }

        public bool Write(SimulatedRelay relay, string name, string value)
        {
            string key = Key(name);
            Memory memory = relay.State<Memory>(StateKey);
            lock (memory)
            {
                if (key == "V160" || key == "V161")
                {
                    memory.Open = key == "V160";
                    return true;
                }
                if (key == "V151")
                {
                    if (value == "1")
                    {
                        memory.NonVolatile = new Dictionary<string, string>(memory.Settings);
                    }
                    return true;
                }
                if (IsSetting(key))
                {
                    memory.Settings[key] = value;
                    return true;
                }
                return false;
            }
        }
    }
}
