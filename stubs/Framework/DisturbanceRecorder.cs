// Stand-in for the disturbance recorder of the SPCD 3D53 and SPCD 2D55 relay modules (devices,
// not rebuilt), as read over the SPA bus. The recorder holds one triggered recording, computed
// when it is triggered from the waveforms of a fault (the currents on the relay's analog
// channels, the binary signals that change). Variables: V180 nominal frequency (Hz), V181
// residual frequency at the trigger (thousandths of Hz), V245 cycles recorded after the trigger,
// V246 "1" while a recording is held (writing "0" clears it and re-arms the recorder), V248 the
// trigger record "YY-MM-DD HH.MM;SS.mmm;hhhh" (hhhh: hex mask of the triggering binary channels),
// V249 the ring register (writing 10 starts the readout, writing another value ends it). During
// the readout each read of V247 or V248 gives the next sample row and, after the last one, an
// empty reply. A row is one 4-hex-digit word per analog channel, each a 16-bit float (bits 15-11
// exponent e, bit 10 sign s, bits 9-0 fraction f: 2^(e-24)*(1+f/1024) or 2^(e-24)*(-2+f/1024))
// holding the current divided by the square root of 2, then the binary word (bit i = channel i)
// as 4 hex digits written in reverse order.
using System;
using System.Globalization;
using System.Text;

namespace DRAVEVIO.PCM.Communication
{
    /// <summary>
    /// The disturbance recorder of a simulated SPCD 3D53 or SPCD 2D55 relay.
    /// </summary>
    public class DisturbanceRecorder : IRelayFeature
    {
        /// <summary>Samples per cycle of the line frequency.</summary>
        public const int SamplesPerCycle = 40;

        /// <summary>Cycles recorded before the trigger.</summary>
        public const int PreTriggerCycles = 8;

        private const int NominalFrequency = 50;
        private const string StateKey = "DisturbanceRecorder";

        /// <summary>
        /// One triggered recording: the currents (A) per analog channel and the binary word per
        /// sample, the first sample PreTriggerSamples before the trigger.
        /// </summary>
        public class Recording
        {
            public DateTime TriggerTime;
            public int ResidualFrequency;
            public int PostTriggerCycles;
            public int PreTriggerSamples;
            public int TriggerMask;
            public double[][] Currents;
            public int[] Binary;
            public string[] Rows;

            /// <summary>The frequency the relay measured at the trigger (Hz).</summary>
            public double Frequency
            {
                get { return NominalFrequency + ResidualFrequency / 1000.0; }
            }

            public int SampleCount
            {
                get { return Binary.Length; }
            }

            /// <summary>The trigger record answered to V248 outside the readout.</summary>
            public string TriggerRecord
            {
                get
                {
                    return TriggerTime.ToString("yy-MM-dd HH.mm;ss.fff", CultureInfo.InvariantCulture) + ";" + TriggerMask.ToString("X4");
                }
            }
        }

        /// <summary>The recorder of one relay.</summary>
        public class RecorderState
        {
            public bool Started;
            public int Triggers;
            public Recording Held;
            public int Register;
            public int ReadPosition = -1;
        }

        /// <summary>Analog channels and recorded cycles of a relay type; false if it has no recorder.</summary>
        private static bool Layout(SimulatedRelay relay, out int analogChannels, out int cycles)
        {
            switch (relay.TypeDesignation.ToUpperInvariant().Replace(" ", ""))
            {
                case "SPCD3D53":
                    analogChannels = 6;
                    cycles = 38;
                    return true;
                case "SPCD2D55":
                    analogChannels = 8;
                    cycles = 30;
                    return true;
                default:
                    analogChannels = 0;
                    cycles = 0;
                    return false;
            }
        }

        /// <summary>The relay's recorder, which holds one recording from its first use; null if the relay has none.</summary>
        private static RecorderState Recorder(SimulatedRelay relay)
        {
            int analogChannels, cycles;
            if (!Layout(relay, out analogChannels, out cycles))
            {
                return null;
            }
            RecorderState state = relay.State<RecorderState>(StateKey);
            lock (state)
            {
                if (!state.Started)
                {
                    state.Started = true;
                    state.Held = Record(state.Triggers++, analogChannels, cycles, DateTime.Now);
                }
            }
            return state;
        }

        /// <summary>
        /// Triggers the recorder of a relay (host-side action): a new recording is made if the
        /// recorder is armed, i.e. holds none. Returns false if the relay has no recorder or
        /// still holds a recording.
        /// </summary>
        public static bool Trigger(SimulatedRelay relay)
        {
            RecorderState state = Recorder(relay);
            if (state == null)
            {
                return false;
            }
            int analogChannels, cycles;
            Layout(relay, out analogChannels, out cycles);
            lock (state)
            {
                if (state.Held != null)
                {
                    return false;
                }
                state.Held = Record(state.Triggers++, analogChannels, cycles, DateTime.Now);
                return true;
            }
        }

        /// <summary>The recording a relay holds, or null.</summary>
        public static Recording Held(SimulatedRelay relay)
        {
            RecorderState state = Recorder(relay);
            if (state == null)
            {
                return null;
            }
            lock (state)
            {
                return state.Held;
            }
        }

        /// <summary>
        /// Computes a recording: load currents before the trigger, then an earth fault on one
        /// phase (chosen by the trigger number) fed from both sides, with a decaying DC offset.
        /// Channels: IL1..IL3 (side 1), IL1'..IL3' (side 2), and on 8-channel relays the residual
        /// currents of both sides. Binary: bit 8 starts one cycle after the trigger and triggers
        /// the recorder, bit 9 two cycles after, bit 5 (trip) three cycles after.
        /// </summary>
        private static Recording Record(int number, int analogChannels, int cycles, DateTime now)
        {
            Recording r = new Recording();
            r.TriggerTime = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second, now.Millisecond);
            r.ResidualFrequency = 10 + (number * 7) % 30;
            r.PostTriggerCycles = cycles - PreTriggerCycles;
            r.PreTriggerSamples = PreTriggerCycles * SamplesPerCycle;
            r.TriggerMask = 1 << 8;
            int count = cycles * SamplesPerCycle;
            int faultedPhase = number % 3;
            double faultSide1 = 6.0 + number % 4;
            double faultSide2 = 3.0;
            const double load = 1.0;
            const double tau = 0.04;

            r.Currents = new double[analogChannels][];
            for (int c = 0; c < analogChannels; c++)
            {
                r.Currents[c] = new double[count];
            }
            r.Binary = new int[count];
            r.Rows = new string[count];
            for (int k = 0; k < count; k++)
            {
                int j = k - r.PreTriggerSamples;
                double angle = 2 * Math.PI * j / SamplesPerCycle;
                double t = j / (SamplesPerCycle * r.Frequency);
                double residual1 = 0, residual2 = 0;
                for (int p = 0; p < 3; p++)
                {
                    double phase = -2 * Math.PI * p / 3;
                    double side1 = load * Math.Sin(angle + phase);
                    double side2 = -side1;
                    if (j >= 0 && p == faultedPhase)
                    {
                        double offset = Math.Sin(phase) * Math.Exp(-t / tau);
                        side1 = faultSide1 * (Math.Sin(angle + phase) - offset);
                        side2 = faultSide2 * (Math.Sin(angle + phase) - offset);
                    }
                    r.Currents[p][k] = side1;
                    r.Currents[p + 3][k] = side2;
                    residual1 += side1;
                    residual2 += side2;
                }
                if (analogChannels == 8)
                {
                    r.Currents[6][k] = residual1;
                    r.Currents[7][k] = residual2;
                }
                int binary = 0;
                if (j >= SamplesPerCycle)
                {
                    binary |= 1 << 8;
                }
                if (j >= 2 * SamplesPerCycle)
                {
                    binary |= 1 << 9;
                }
                if (j >= 3 * SamplesPerCycle)
                {
                    binary |= 1 << 5;
                }
                r.Binary[k] = binary;

                StringBuilder row = new StringBuilder();
                for (int c = 0; c < analogChannels; c++)
                {
                    row.Append(Encode(r.Currents[c][k] / Math.Sqrt(2)).ToString("X4"));
                }
                char[] word = binary.ToString("X4").ToCharArray();
                Array.Reverse(word);
                row.Append(word);
                r.Rows[k] = row.ToString();
            }
            return r;
        }

        /// <summary>The relay's 16-bit float of a value (about 2^-24 to 2^8 in magnitude).</summary>
        public static int Encode(double value)
        {
            double magnitude = Math.Abs(value);
            if (magnitude < Math.Pow(2, -24))
            {
                return 0;
            }
            bool negative = value < 0;
            // Exponent so that magnitude / 2^(e-24) lies in [1, 2) for a positive value and in
            // (1, 2] for a negative one (mantissa -2 + f/1024).
            int e = (int)Math.Floor(Math.Log(magnitude, 2)) + 24;
            double ratio = magnitude / Math.Pow(2, e - 24);
            if (ratio < 1)
            {
                e--;
                ratio *= 2;
            }
            else if (ratio >= 2)
            {
                e++;
                ratio /= 2;
            }
            if (negative && ratio == 1)
            {
                e--;
                ratio = 2;
            }
            int f = (int)Math.Round(negative ? (2 - ratio) * 1024 : (ratio - 1) * 1024);
            if (f == 1024)
            {
                // Rounded up to the next power of two.
                e += negative ? -1 : 1;
                f = 0;
            }
            e = Math.Max(0, Math.Min(31, e));
            return (e << 11) | (negative ? 0x400 : 0) | f;
        }

        public string Read(SimulatedRelay relay, string name)
        {
            if (name != "V180" && name != "V181" && name != "V245" && name != "V246" && name != "V247" && name != "V248" && name != "V249")
            {
                return null;
            }
            RecorderState state = Recorder(relay);
            if (state == null)
            {
                return null;
            }
            int analogChannels, cycles;
            Layout(relay, out analogChannels, out cycles);
            lock (state)
            {
                Recording held = state.Held;
                switch (name)
                {
                    case "V180":
                        return NominalFrequency.ToString(CultureInfo.InvariantCulture);
                    case "V181":
                        return held == null ? "0" : held.ResidualFrequency.ToString(CultureInfo.InvariantCulture);
                    case "V245":
                        return (cycles - PreTriggerCycles).ToString(CultureInfo.InvariantCulture);
                    case "V246":
                        return held == null ? "0" : "1";
                    case "V249":
                        return state.Register.ToString(CultureInfo.InvariantCulture);
                    default:
                        if (state.ReadPosition >= 0)
                        {
                            if (held == null || state.ReadPosition >= held.Rows.Length)
                            {
                                return "";
                            }
                            return held.Rows[state.ReadPosition++];
                        }
                        return name == "V248" && held != null ? held.TriggerRecord : "";
                }
            }
        }

        public bool Write(SimulatedRelay relay, string name, string value)
        {
            if (name != "V246" && name != "V249")
            {
                return false;
            }
            RecorderState state = Recorder(relay);
            if (state == null)
            {
                return false;
            }
            lock (state)
            {
                if (name == "V246")
                {
                    // "0" clears the recording and re-arms the recorder; other values select
                    // what is read and leave the recording.
                    if (value == "0")
                    {
                        state.Held = null;
                        state.ReadPosition = -1;
                    }
                }
                else
                {
                    state.Register = int.Parse(value, CultureInfo.InvariantCulture);
                    state.ReadPosition = state.Register == 10 ? 0 : -1;
                }
            }
            return true;
        }
    }
}
