// Stand-in for a relay module's signals as read over the SPA bus (devices, not rebuilt): the
// measured values and binary states a simulated relay answers. Names are "<channel>I<n>" for
// inputs and "<channel>O<n>" for outputs: on channel 0 the inputs are binary input states, on
// the other channels measured values (n = 1..3 the phase currents in x In, n = 4 the residual
// current in % In). The relay's load changes with time since it was first read; its outputs
// start and trip from its own currents.
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace DRAVEVIO.PCM.Communication
{
    /// <summary>
    /// The measurements and binary states of a simulated relay.
    /// </summary>
    public class RelaySignals : IRelayFeature
    {
        private static readonly Regex s_name = new Regex(@"^(\d+)([IO])(\d+)$");

        /// <summary>The load of one relay: when it started.</summary>
        public class Load
        {
            public DateTime Start = DateTime.UtcNow;
        }

        public string Read(SimulatedRelay relay, string name)
        {
            Match m = s_name.Match(name);
            if (!m.Success)
            {
                return null;
            }
            int channel = int.Parse(m.Groups[1].Value);
            int number = int.Parse(m.Groups[3].Value);
            double seconds = (DateTime.UtcNow - relay.State<Load>("signals").Start).TotalSeconds;
            if (m.Groups[2].Value == "I")
            {
                if (channel == 0)
                {
                    // Binary input n changes state every 2 + n seconds.
                    return ((int)(seconds / (2 + number)) % 2).ToString(CultureInfo.InvariantCulture);
                }
                return Measured(relay, number, seconds).ToString(number == 4 ? "0.0" : "0.00", CultureInfo.InvariantCulture);
            }
            // Outputs: odd ones start, even ones trip; outputs 1-2 belong to the phase-current
            // stage, 3-4 to the residual-current stage.
            bool residual = number > 2;
            double level = residual ? Measured(relay, 4, seconds) : Math.Max(Measured(relay, 1, seconds), Math.Max(Measured(relay, 2, seconds), Measured(relay, 3, seconds)));
            double start = residual ? 3.0 : 0.9;
            double operate = number % 2 == 1 ? start : start * 1.05;
            return level >= operate ? "1" : "0";
        }

        /// <summary>The measured value n at a time: a load swinging with a 20 s period.</summary>
        private static double Measured(SimulatedRelay relay, int number, double seconds)
        {
            double angle = 2 * Math.PI * seconds / 20 + relay.Address;
            if (number == 4)
            {
                return 2.0 + 1.5 * Math.Sin(angle);
            }
            return 0.8 + 0.2 * Math.Sin(angle + (number - 1) * 2 * Math.PI / 3);
        }

        public bool Write(SimulatedRelay relay, string name, string value)
        {
            return false;
        }
    }
}
