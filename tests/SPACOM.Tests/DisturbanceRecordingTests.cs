using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DRAVEVIO.PCM.Communication;
using DRAVEVIO.PCM.DRCON;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.DRInterfaces;
using Xunit;

namespace SPACOM.Tests
{
    /// <summary>
    /// The disturbance-recording dispatcher (002/003) that a module's object type hands out,
    /// driven as the DR tool drives it against the simulated relay's recorder, on a module node
    /// below a station column. The relays are shared with the tests that switch them off, so these
    /// do not run beside them.
    /// </summary>
    [Collection("SPA bus relays")]
    public class DisturbanceRecordingTests
    {
        private const string StationName = "Substation";

        /// <summary>A module of a new example project at a SPA address.</summary>
        private static IPCMNavigatorStructureObject Module(int address, string moduleName)
        {
            return ProjectModules.Module(address, moduleName);
        }

        /// <summary>The dispatcher the module's object type hands out for the selected module.</summary>
        private static IPCMDRDispatcher Dispatcher(IPCMNavigatorStructureObject module)
        {
            return ((IPCMDRDispatcherBroker)module.PCMObjectType).GetDRDispatcher();
        }

        private static IPCMDRDispatcher Connect(IPCMNavigatorStructureObject module)
        {
            IPCMDRDispatcher dispatcher = Dispatcher(module);
            dispatcher.InitializeDRConn(module);
            return dispatcher;
        }

        private static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "spacom-dr-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>Runs a blocking host call and fails if it does not return.</summary>
        private static void Returns(Action call)
        {
            Assert.True(Task.Run(call).Wait(120000), "the call did not return");
        }

        /// <summary>
        /// Runs a call and closes, as a user would, the message box with the given text that it
        /// shows; returns whether such a box was shown.
        /// </summary>
        private static bool MessageShownBy(string text, Action call)
        {
            bool shown = false;
            using (new DialogAnswer(form =>
            {
                FieldInfo[] fields = form.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic);
                shown |= fields.Any(f => f.FieldType == typeof(string) && text.Equals(f.GetValue(form)));
                form.Close();
            }))
            {
                call();
            }
            return shown;
        }

        [WindowsFact]
        public void ConnectIdentifiesTheRelayAndRefusesAnotherModuleType()
        {
            IPCMNavigatorStructureObject module = Module(1, "SPCD3D53");
            Assert.True(Connect(module).IsNumberOfRecordingsAvailable(module));

            // SPA address 2 holds an SPCJ 4D28: identified, but it has no DR handler.
            IPCMNavigatorStructureObject other = Module(2, "SPCJ4D28");
            IPCMDRDispatcher refused = Dispatcher(other);
            Assert.True(MessageShownBy("This Module Does not support the DRTool", () => refused.InitializeDRConn(other)));
            Assert.False(refused.IsNumberOfRecordingsAvailable(other));
        }

        [WindowsFact]
        public void CountAndListShowTheHeldRecording()
        {
            IPCMNavigatorStructureObject module = Module(1, "SPCD3D53");
            SimulatedRelay relay = SpaBus.Relay(1);
            DisturbanceRecorder.Trigger(relay);
            DisturbanceRecorder.Recording held = DisturbanceRecorder.Held(relay);
            IPCMDRDispatcher dispatcher = Connect(module);

            bool possiblyMore = true;
            Assert.Equal(1, dispatcher.GetNumberOfRecordings(module, ref possiblyMore));
            DataTable table = dispatcher.GetAvailableRecordingsData(module);

            DataRow row = Assert.Single(table.Rows.Cast<DataRow>());
            Assert.Equal("1", row["RecordingIdentity"]);
            Assert.Equal("600", row["TotalRecordingTime"]);
            Assert.Equal("50", row["SystemFreq"]);
            Assert.Equal("SPCD3D53", row["IEDid"]);
            Assert.Equal(held.TriggerRecord, row["TrigDateTime"]);
            Assert.Equal(StationName, row["StationId"]);
            Assert.Equal("SPCD3D53", row["ObjectId"]);
        }

        [WindowsFact]
        public void UploadWritesComtradeOfTheRelayWaveformsAndClearsTheRecorder()
        {
            IPCMNavigatorStructureObject module = Module(1, "SPCD3D53");
            SimulatedRelay relay = SpaBus.Relay(1);
            DisturbanceRecorder.Trigger(relay);
            IPCMDRDispatcher dispatcher = Connect(module);
            List<string> uploaded = new List<string>();
            ManualResetEvent last = new ManualResetEvent(false);
            dispatcher.onUploadIEDRecording += (nso, id) =>
            {
                lock (uploaded) uploaded.Add(id);
                if (id == null) last.Set();
            };

            // The second upload, after a new trigger, goes through the same dispatcher.
            for (int upload = 0; upload < 2; upload++)
            {
                DisturbanceRecorder.Recording held = DisturbanceRecorder.Held(relay);
                string folder = NewFolder();
                last.Reset();
                lock (uploaded) uploaded.Clear();

                Returns(() => dispatcher.UploadIEDRecordings(module, folder));

                Assert.True(last.WaitOne(60000));
                lock (uploaded) Assert.Equal(new string[] { "1", null }, uploaded.ToArray());
                Assert.Equal("0", relay.Read("V246"));
                AssertComtrade(Assert.Single(Directory.GetFiles(folder, "*.cfg")), held, 6, 12);
                Assert.True(DisturbanceRecorder.Trigger(relay));
            }
        }

        /// <summary>
        /// Reads a COMTRADE 1999 ASCII pair as a reader does and compares it with the recording:
        /// the trigger time, the first sample time, the rate and the samples scaled by each
        /// channel's factor.
        /// </summary>
        private static void AssertComtrade(string cfgPath, DisturbanceRecorder.Recording held, int analog, int digital)
        {
            string[] cfg = File.ReadAllLines(cfgPath);
            string[] dat = File.ReadAllLines(Path.ChangeExtension(cfgPath, ".dat"));
            CultureInfo inv = CultureInfo.InvariantCulture;

            Assert.EndsWith(",1999", cfg[0]);
            Assert.Equal((analog + digital) + "," + analog + "A," + digital + "D", cfg[1]);
            int line = 2 + analog + digital + 2;
            string[] rate = cfg[line++].Split(',');
            double samplingRate = double.Parse(rate[0], inv);
            Assert.Equal(40 * held.Frequency, samplingRate, 6);
            Assert.Equal(held.SampleCount, int.Parse(rate[1], inv));
            DateTime first = DateTime.ParseExact(cfg[line++], "dd/MM/yyyy,HH:mm:ss.ffffff", inv);
            DateTime trigger = DateTime.ParseExact(cfg[line++], "dd/MM/yyyy,HH:mm:ss.ffffff", inv);
            Assert.Equal(held.TriggerTime, trigger);
            Assert.Equal(held.PreTriggerSamples / samplingRate, (trigger - first).TotalSeconds, 5);
            Assert.Equal("ASCII", cfg[line]);

            Assert.Equal(held.SampleCount, dat.Length);
            for (int k = 0; k < held.SampleCount; k++)
            {
                string[] fields = dat[k].Split(',');
                Assert.Equal(k + 1, int.Parse(fields[0], inv));
                for (int c = 0; c < analog; c++)
                {
                    double factor = double.Parse(cfg[2 + c].Split(',')[5], inv);
                    double current = held.Currents[c][k];
                    Assert.InRange(factor * int.Parse(fields[2 + c], inv) - current, -0.001 - Math.Abs(current) / 1000, 0.001 + Math.Abs(current) / 1000);
                }
                for (int d = 0; d < digital; d++)
                {
                    Assert.Equal((held.Binary[k] >> d) & 1, int.Parse(fields[2 + analog + d], inv));
                }
            }
        }

        [Fact]
        public void InfoFileHasOneEntryPerLineAndBinaryDataNumbersSamplesAsAscii()
        {
            COMTRADEData comtrade = new COMTRADEData();
            comtrade.AddChannel(new AnalogChannel());
            comtrade.AddChannel(new DigitalChannel());
            comtrade.AddSamplingRate(1000);
            for (int k = 0; k < 2; k++)
            {
                comtrade.AddAnalogSample(0, 5);
                comtrade.AddDigitalSample(0, 1);
            }
            Assert.Equal("[Public Record_Information]\r\nSource=Unknown,Unknown\r\nRecord_Information=Unknown,,Manual/External,\r\n",
                Encoding.ASCII.GetString(comtrade.GetInfoFile().Bytes));

            // Binary records: sample number from 1, time in microseconds from 0, analog, digital word.
            comtrade.COMTRADEDataFileType = DataFileType.BinaryFile;
            BinaryReader data = new BinaryReader(new MemoryStream(comtrade.getDataFile().Bytes));
            for (int k = 0; k < 2; k++)
            {
                Assert.Equal(new int[] { k + 1, k * 1000, 5, 1 }, new int[] { data.ReadInt32(), data.ReadInt32(), data.ReadInt16(), data.ReadUInt16() });
            }
        }

        [WindowsFact]
        public void UploadAndListReturnWhenTheRelayStopsAnswering()
        {
            IPCMNavigatorStructureObject module = Module(1, "SPCD3D53");
            SimulatedRelay relay = SpaBus.Relay(1);
            DisturbanceRecorder.Trigger(relay);
            IPCMDRDispatcher dispatcher = Connect(module);
            string folder = NewFolder();
            DataTable table = new DataTable();
            relay.Online = false;
            try
            {
                // The information read and its restart read fail, then the listing's write.
                string log = HostLog.During(() => Returns(() => dispatcher.UploadIEDRecordings(module, folder)));
                Returns(() => table = dispatcher.GetAvailableRecordingsData(module));

                Assert.Contains("Failed to upload the Disturbance", log);
                Assert.Empty(Directory.GetFiles(folder));
                Assert.Null(table);
            }
            finally
            {
                relay.Online = true;
            }
        }

        [WindowsFact]
        public void DeleteClearsTheRecorderAndRaisesTheEvent()
        {
            IPCMNavigatorStructureObject module = Module(1, "SPCD3D53");
            SimulatedRelay relay = SpaBus.Relay(1);
            DisturbanceRecorder.Trigger(relay);
            IPCMDRDispatcher dispatcher = Connect(module);
            ManualResetEvent deleted = new ManualResetEvent(false);
            dispatcher.onDeleteRecording += nso => deleted.Set();

            dispatcher.DeleteRecordings(module);

            Assert.True(deleted.WaitOne(60000));
            Assert.Equal("0", relay.Read("V246"));
        }

        [WindowsFact]
        public void UploadWithoutRecordingIsReportedAndReturns()
        {
            IPCMNavigatorStructureObject module = Module(1, "SPCD3D53");
            SimulatedRelay relay = SpaBus.Relay(1);
            relay.Write("V246", "0");
            IPCMDRDispatcher dispatcher = Connect(module);
            bool raised = false;
            dispatcher.onUploadIEDRecording += (nso, id) => raised = true;
            string folder = NewFolder();
            string log = HostLog.During(() => Returns(() => dispatcher.UploadIEDRecordings(module, folder)));

            Assert.Contains("Failed to upload the Disturbance", log);
            Assert.Empty(Directory.GetFiles(folder));
            Assert.False(raised);
        }

        [WindowsFact]
        public void UploadToANewFileNameWritesThatPair()
        {
            IPCMNavigatorStructureObject module = Module(1, "SPCD3D53");
            DisturbanceRecorder.Trigger(SpaBus.Relay(1));
            IPCMDRDispatcher dispatcher = Connect(module);
            string folder = NewFolder();

            Returns(() => dispatcher.UploadIEDRecordings(module, Path.Combine(folder, "fault1")));

            Assert.Equal(new string[] { "fault1.cfg", "fault1.dat" }, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(f => f));
        }
    }
}
