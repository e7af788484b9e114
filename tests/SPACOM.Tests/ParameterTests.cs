using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DRAVEVIO.PCM.Communication;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Framework;
using DRAVEVIO.PCM.ObjectTypes.FI;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.PCMInterfaces.Tools.PST;
using ParameterDispatcher;
using PST;
using Xunit;

namespace SPACOM.Tests
{
    /// <summary>
    /// Parameter setting on a module as the host's Parameter Setting Tool does it: the module's
    /// object type hands out the parameter list, the menu and the dispatcher, and the dispatcher
    /// talks to the simulated relay at the module's SPA address. Dialogs the dispatcher shows are
    /// answered by a user stand-in.
    /// </summary>
    public class ParameterTests
    {
        private PCMKernel m_kernel;
        private PCMNavigatorStructure m_plant;
        private IPCMNavigatorStructureObject m_bay;

        public ParameterTests()
        {
            m_kernel = new PCMKernel("PCM600", Path.Combine(Path.GetTempPath(), "SPACOM.Tests.Parameters"));
            m_kernel.RegisterObjectType(new PlainObjectType("Bay", DataStructureObjectType.Bay));
            m_kernel.RegisterObjectType(new PlainObjectType("Module", DataStructureObjectType.Module));
            m_kernel.RegisterObjectType(typeof(SPACOM_module));
            m_kernel.RegisterTool("ParameterDataServer", new ParameterDataServer());
            m_plant = m_kernel.AddStructure(DataStructureType.Plant);
            m_bay = m_plant.CreateRoot(m_kernel.GetObjectType("Bay"), "Bay");
        }

        /// <summary>
        /// A module node (an activated IED of the project) at an SPA address, with the function
        /// node the SCL import puts below it.
        /// </summary>
        private IPCMNavigatorStructureObject Module(string name, int address, out IPCMNavigatorStructureObject function)
        {
            IPCMNavigatorStructureObject module = m_plant.CreateObject(m_bay, "SPACOM_module", name + " [" + address + "]");
            ((DataStructureObject)module.Dso).DataStructureObjectType = DataStructureObjectType.PRIMAIR_MC_IED_ACTIVATED;
            module.Dso.SetPropertyValue("Module-Name", name);
            module.Dso.SetPropertyValue("StationAddress", address);
            module.Dso.SetPropertyValue("PwdOpenSpaParamValue", 1);
            function = m_plant.CreateObject(module, "Module", name);
            function.Dso.SetPropertyValue("FunctionID", name);
            function.Dso.SetPropertyValue("FunctionRevision", "A");
            m_plant.SelectedObject = function;
            return module;
        }

        /// <summary>The settings memory of the relay at an address, reset to its first state.</summary>
        private static RelaySettings.Memory Relay(int address, int password)
        {
            RelaySettings.Memory memory = SpaBus.Relay(address).State<RelaySettings.Memory>(RelaySettings.StateKey);
            lock (memory)
            {
                memory.Settings.Clear();
                memory.NonVolatile.Clear();
                memory.Password = password;
                memory.Open = false;
            }
            return memory;
        }

        private static IPCMParameterDispatcher Dispatcher(IPCMNavigatorStructureObject module)
        {
            return ((IPCMParameterDispatcherBroker)module.PCMObjectType).GetParameterDispatcher();
        }

        /// <summary>The dispatcher's events as the tool's window takes them.</summary>
        private sealed class Job
        {
            private readonly ManualResetEvent m_ready = new ManualResetEvent(false);

            public Job(IPCMParameterDispatcher dispatcher)
            {
                dispatcher.ParameterJobStatusEvent += delegate { };
                dispatcher.ParameterJobReadyEvent += delegate(ParameterJobStatus status, PCMParameterDescription[] description)
                {
                    Status = status;
                    Result = description;
                    m_ready.Set();
                };
            }

            public ParameterJobStatus Status;
            public PCMParameterDescription[] Result;

            public PCMParameterDescription[] Wait()
            {
                Assert.True(m_ready.WaitOne(20000), "no job-ready");
                m_ready.Reset();
                return Result;
            }
        }

        /// <summary>
        /// Answers the modal dialogs shown on the test's thread (not those of other tests) as a
        /// user would: the password dialog with the given password and OK, a message box with Yes
        /// (or OK). A WinForms timer made on this thread ticks inside the dialogs' modal loops.
        /// </summary>
        private sealed class User : IDisposable
        {
            private readonly System.Windows.Forms.Timer m_timer = new System.Windows.Forms.Timer();
            private readonly string m_password;

            public User(string password)
            {
                m_password = password;
                m_timer.Interval = 100;
                m_timer.Tick += delegate { Answer(); };
                m_timer.Start();
            }

            /// <summary>The dialogs answered: "password" or the message box's caption.</summary>
            public readonly List<string> Dialogs = new List<string>();

            private void Answer()
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                {
                    if (form.InvokeRequired || !form.Visible || !form.Modal)
                    {
                        continue;
                    }
                    if (form is PasswordDialog)
                    {
                        Dialogs.Add("password");
                        form.Controls.OfType<TextBox>().Single().Text = m_password;
                        ((Button)form.AcceptButton).PerformClick();
                    }
                    else
                    {
                        Dialogs.Add(form.Text);
                        bool yes = form.Controls.OfType<Button>().Any(b => b.Text.Replace("&", "") == "Yes");
                        form.DialogResult = yes ? DialogResult.Yes : DialogResult.OK;
                    }
                }
            }

            public void Dispose()
            {
                m_timer.Dispose();
            }
        }

        private static PCMParameterDescription[] Names(params string[] names)
        {
            return names.Select(n => new PCMParameterDescription(n)).ToArray();
        }

        private static string[] Values(PCMParameterDescription[] description)
        {
            return description.Select(d => d.Name + "=" + d.Value).ToArray();
        }

        [WindowsFact]
        public void FunctionNodeGivesParameterListAndMenu()
        {
            IPCMNavigatorStructureObject function;
            IPCMNavigatorStructureObject module = Module("SPCD3D53", 1, out function);
            IPCMParameterTypeDataBroker broker = (IPCMParameterTypeDataBroker)module.PCMObjectType;

            ParameterData[] parameters = broker.GetParameters(function).Cast<ParameterData>().ToArray();
            ParameterMenu menu = (ParameterMenu)broker.GetMenu(function);

            Assert.Equal(new[] { "1S1", "1S2", "1S4", "1S5", "V150" }, parameters.Select(p => p.Name));
            Assert.Equal("Basic setting P/In", parameters[0].Caption);
            Assert.Equal(new[] { "Main settings", "Second settings" }, parameters[4].ValueChoice.Select(l => l.Name));
            Assert.Equal("SPCD3D53", menu.Caption);
            ParameterMenu settings = menu.Items.Single();
            Assert.Equal(new[] { "Stage 3dI>", "Stage 3dI>>", "Group selection" }, settings.Items.Select(m => m.Caption));
            Assert.Equal("V150", settings.Items[2].Link);
        }

        [WindowsFact]
        public void ReadShowsRelayValuesWithChoicesAsWholeNumbers()
        {
            IPCMNavigatorStructureObject function;
            IPCMNavigatorStructureObject module = Module("SPCD3D53", 1, out function);
            RelaySettings.Memory relay = Relay(1, 1);
            relay.Settings["1S2"] = "25";
            relay.Settings["V150"] = "1";
            IPCMParameterDispatcher dispatcher = Dispatcher(module);
            Job job = new Job(dispatcher);

            dispatcher.BeginSession(module);
            dispatcher.StartParameterReadJob(Names("1S1", "1S2", "V150"), ParameterJobControl.Direct);
            PCMParameterDescription[] result = job.Wait();
            dispatcher.EndSession();

            Assert.Equal(ParameterJobStatus.Done, job.Status);
            Assert.Equal(new[] { "1S1=0.000", "1S2=25.000", "V150=1" }, Values(result));
        }

        [WindowsFact]
        public void WriteAsksPasswordSkipsExcludedAndClosesPassword()
        {
            IPCMNavigatorStructureObject function;
            IPCMNavigatorStructureObject module = Module("SPCD3D53", 1, out function);
            module.Dso.SetPropertyValue("PwdOpenSpaParamValue", 123);
            RelaySettings.Memory relay = Relay(1, 123);
            IPCMParameterDispatcher dispatcher = Dispatcher(module);
            Job job = new Job(dispatcher);
            PCMParameterDescription[] written;

            using (User user = new User("123"))
            {
                dispatcher.BeginSession(module);
                dispatcher.StartParameterWriteJob(new[]
                {
                    new PCMParameterDescription("1S1", "7"),
                    new PCMParameterDescription("1S2", "30"),
                    new PCMParameterDescription("1S5", "30")
                }, ParameterJobControl.Direct);
                written = job.Wait();
                Assert.Equal(new[] { "password" }, user.Dialogs);
            }
            dispatcher.StartParameterReadJob(Names("1S1", "1S2", "1S5"), ParameterJobControl.Direct);
            PCMParameterDescription[] read = job.Wait();
            dispatcher.EndSession();

            Assert.Equal(new[] { "1S1=7", "1S2=30", "1S5=30" }, Values(written));
            Assert.All(written, d => Assert.Equal(ParameterJobStatus.Done, d.Status));
            Assert.Equal(new[] { "1S1=7.000", "1S2=30.000", "1S5=0.000" }, Values(read));
            Assert.False(relay.Open);
        }

        [WindowsFact]
        public void ExitStoresSettingsOfSacoModule()
        {
            IPCMNavigatorStructureObject function;
            IPCMNavigatorStructureObject module = Module("SACO16D2B", 3, out function);
            RelaySettings.Memory relay = Relay(3, 1);
            IPCMParameterDispatcher dispatcher = Dispatcher(module);
            Job job = new Job(dispatcher);

            using (User user = new User(null))
            {
                dispatcher.BeginSession(module);
                dispatcher.StartParameterWriteJob(new[] { new PCMParameterDescription("1S3", "5") }, ParameterJobControl.Direct);
                job.Wait();
                dispatcher.StartParameterReadJob(Names("1S3"), ParameterJobControl.Direct);
                job.Wait();
                dispatcher.EndSession();
                dispatcher.Exit();
                Assert.Equal(new[] { "Settings" }, user.Dialogs);
            }

            Assert.Equal("5", relay.NonVolatile["1S3"]);
        }

        [WindowsFact]
        public void SettingGroupVerbChangesRelaysActiveGroup()
        {
            IPCMNavigatorStructureObject function;
            IPCMNavigatorStructureObject module = Module("SPCJ4D28", 2, out function);
            RelaySettings.Memory relay = Relay(2, 1);
            IPCMParameterDispatcher dispatcher = Dispatcher(module);
            new Job(dispatcher);
            IParameter group = ((IParameterDataServer)m_kernel.GetServiceTool("ParameterDataServer")).GetParameter(function, "V150");

            PCMVerb root = (PCMVerb)dispatcher.GetVerbs(function)[0];
            root.PerformPopup(function);
            PCMVerb second = root.PCMVerbs.Cast<PCMVerb>().Single(v => v.Text == "Second settings");
            Assert.False(second.Checked);
            using (User user = new User(null))
            {
                second.PerformClick(function);
                Assert.Equal(new[] { "Settings", "Settings" }, user.Dialogs);
            }
            root.PerformPopup(function);

            Assert.Equal("1.000", SpaBus.Relay(2).Read("V150"));
            Assert.Equal(1, group.GetValue());
            Assert.True(second.Checked);
            Assert.False(relay.Open);
        }

        [WindowsFact]
        public void DescriptionsComeFromPackageLanguageFiles()
        {
            IPCMNavigatorStructureObject function;
            IPCMNavigatorStructureObject module = Module("SPCD3D53", 1, out function);
            CultureInfo culture = new CultureInfo("en-US");

            Hashtable events = ((IPCMLanguageMappingBroker)module.PCMObjectType).GetCommunicationEventDescriptions(culture, "IEC");
            Hashtable parameters = ((IPCMParameterForCommunicationBroker)module.PCMObjectType).GetParameterDescriptions(culture, "IEC");

            Assert.Equal("Module restarted", events["0E50"]);
            Assert.Equal("Second harmonic restraint Id2f/Id1f>", parameters["1S4"]);
        }

        [WindowsFact]
        public void WrongPasswordIsReportedAndNothingWritten()
        {
            IPCMNavigatorStructureObject function;
            IPCMNavigatorStructureObject module = Module("SPCD3D53", 1, out function);
            RelaySettings.Memory relay = Relay(1, 123);
            IPCMParameterDispatcher dispatcher = Dispatcher(module);
            new Job(dispatcher);
            Exception error;

            using (User user = new User("5"))
            {
                dispatcher.BeginSession(module);
                error = Assert.ThrowsAny<Exception>(() => dispatcher.StartParameterWriteJob(new[] { new PCMParameterDescription("1S1", "7") }, ParameterJobControl.Direct));
                Assert.Equal(new[] { "password", "password", "password" }, user.Dialogs);
            }

            Assert.StartsWith("Number of password retries exceeded", error.Message);
            Assert.Empty(relay.Settings);
            Assert.False(relay.Open);
        }

        [WindowsFact]
        public void ModuleOfAnotherTypeAtTheAddressIsReported()
        {
            IPCMNavigatorStructureObject function;
            IPCMNavigatorStructureObject module = Module("SPCD3D53", 2, out function);
            IPCMParameterDispatcher dispatcher = Dispatcher(module);

            Exception error = Assert.ThrowsAny<Exception>(() => dispatcher.BeginSession(module));

            Assert.StartsWith("Module mismatch", error.Message);
        }

        [WindowsFact]
        public void NoAnswerIsReportedAsTimeout()
        {
            IPCMNavigatorStructureObject function;
            IPCMNavigatorStructureObject module = Module("SPCD3D53", 9, out function);
            IPCMParameterDispatcher dispatcher = Dispatcher(module);

            Exception error = Assert.ThrowsAny<Exception>(() => dispatcher.BeginSession(module));

            Assert.Equal("The module did not answer in time.", error.Message);
        }
    }
}
