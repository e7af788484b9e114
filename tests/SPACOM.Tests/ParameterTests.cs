/*
 * Runs parameter reading and writing on module nodes the way the Parameter Setting Tool does,
 * through the IPCMParameterDispatcher that the module's object type hands out. It then checks both
 * the returned descriptions and the simulated relay's settings memory. Tests reset that memory
 * with Relay and attach a Job before the first job so its ready event is caught. They then call
 * BeginSession, start read or write jobs, wait with Job.Wait and finish with EndSession. User
 * answers the password and message dialogs and records each one, so a test can assert how many
 * appeared and in what order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DRAVEVIO.PCM.Communication;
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
        /// <summary>
        /// A module of a new example project at an SPA address, with the function node the SCL
        /// import puts below it.
        /// </summary>
        private static IPCMNavigatorStructureObject Module(string name, int address, out IPCMNavigatorStructureObject function)
        {
            // The single function node below the module is the node that parameter lists, menus
            // and verbs are asked for.
            IPCMNavigatorStructureObject module = ProjectModules.Module(address, name);
            function = module.GetAllNodesOnObject().Single();
            return module;
        }

        /// <summary>The settings memory of the relay at an address, reset to its first state.</summary>
        internal static RelaySettings.Memory Relay(int address, int password)
        {
            // The reset runs under the memory's lock so it does not interleave with other code
            // that locks the same object. Open is set to false so each test starts with the
            // relay's password closed.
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

        internal static IPCMParameterDispatcher Dispatcher(IPCMNavigatorStructureObject module)
        {
            // The cast throws if the module's object type does not act as a parameter-dispatcher
            // broker.
            return ((IPCMParameterDispatcherBroker)module.PCMObjectType).GetParameterDispatcher();
        }

        /// <summary>The dispatcher's events as the tool's window takes them.</summary>
        internal sealed class Job
        {
            private readonly ManualResetEvent m_ready = new ManualResetEvent(false);

            public Job(IPCMParameterDispatcher dispatcher)
            {
                // An empty handler is attached so the status event always has a subscriber, as it
                // does when the tool's window listens.
                dispatcher.ParameterJobStatusEvent += delegate { };
                // Status and Result are stored before the event is set, so a waiting test reads
                // the values of the job that has just finished.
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
                // Each Wait allows 20 s. Reset then rearms the event for the next job, but a
                // second ready event raised before the reset would be missed.
                Assert.True(m_ready.WaitOne(20000), "no job-ready");
                m_ready.Reset();
                return Result;
            }
        }

        /// <summary>
        /// Answers the modal dialogs as a user would: the password dialog with the given password
        /// and OK (Cancel when none is given), a message box with Yes (or OK); adds to the list
        /// "password" or the box's caption.
        /// </summary>
        private static DialogAnswer User(string password, List<string> dialogs)
        {
            // The same callback answers every modal form shown while the returned DialogAnswer is
            // in scope.
            return new DialogAnswer(form =>
            {
                if (form is PasswordDialog)
                {
                    dialogs.Add("password");
                    if (password == null)
                    {
                        // Setting DialogResult to Cancel closes the password dialog without
                        // entering anything, which is how a missing password is answered.
                        form.DialogResult = DialogResult.Cancel;
                        return;
                    }
                    form.Controls.OfType<TextBox>().Single().Text = password;
                    ((Button)form.AcceptButton).PerformClick();
                }
                else
                {
                    dialogs.Add(form.Text);
                    // Ampersands are removed so a "&Yes" button also counts. Boxes that have no
                    // Yes button are closed with OK.
                    bool yes = form.Controls.OfType<Button>().Any(b => b.Text.Replace("&", "") == "Yes");
                    form.DialogResult = yes ? DialogResult.Yes : DialogResult.OK;
                }
            });
        }

        internal static PCMParameterDescription[] Names(params string[] names)
        {
            // Only names are set here, which is all a read job needs.
            return names.Select(n => new PCMParameterDescription(n)).ToArray();
        }

        internal static string[] Values(PCMParameterDescription[] description)
        {
            // Turns each description into "name=value" text, so whole results can be compared as
            // one array.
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

            // The list shows only these five parameters, in this order, for an SPCD3D53; V150 is
            // the parameter that carries the choices.
            Assert.Equal(new[] { "1S1", "1S2", "1S4", "1S5", "V150" }, parameters.Select(p => p.Name));
            Assert.Equal("Basic setting P/In", parameters[0].Caption);
            Assert.Equal(new[] { "Main settings", "Second settings" }, parameters[4].ValueChoice.Select(l => l.Name));
            Assert.Equal("SPCD3D53", menu.Caption);
            ParameterMenu settings = menu.Items.Single();
            Assert.Equal(new[] { "Stage 3dI>", "Stage 3dI>>", "Group selection" }, settings.Items.Select(m => m.Caption));
            // The menu's third item links to V150, which ties the group-selection entry to that
            // parameter.
            Assert.Equal("V150", settings.Items[2].Link);
        }

        [WindowsFact]
        public void ReadShowsRelayValuesWithChoicesAsWholeNumbers()
        {
            IPCMNavigatorStructureObject function;
            IPCMNavigatorStructureObject module = Module("SPCD3D53", 1, out function);
            // The relay starts with password 1, and only 1S2 and V150 have been given values.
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
            // Numeric settings come back with three decimals, 1S1 reads 0.000 because it was never
            // set, and the choice V150 comes back as the whole number 1.
            Assert.Equal(new[] { "1S1=0.000", "1S2=25.000", "V150=1" }, Values(result));
        }

        [WindowsFact]
        public void WriteAsksPasswordSkipsExcludedAndClosesPassword()
        {
            IPCMNavigatorStructureObject function;
            IPCMNavigatorStructureObject module = Module("SPCD3D53", 1, out function);
            // The module's stored password 123 matches the relay's, but the first session below
            // still shows the password dialog.
            module.Dso.SetPropertyValue("PwdOpenSpaParamValue", 123);
            RelaySettings.Memory relay = Relay(1, 123);
            IPCMParameterDispatcher dispatcher = Dispatcher(module);
            Job job = new Job(dispatcher);
            PCMParameterDescription[] written;

            // Cancel in the session's first password dialog ends the session.
            dispatcher.BeginSession(module);
            using (new DialogAnswer(form => form.DialogResult = DialogResult.Cancel))
            {
                // Cancelling the password dialog makes the write job throw with this message
                // instead of raising the ready event.
                Exception cancelled = Assert.ThrowsAny<Exception>(() => dispatcher.StartParameterWriteJob(new[] { new PCMParameterDescription("1S1", "7") }, ParameterJobControl.Direct));
                Assert.Equal("Starting of Parameter write session has been cancelled", cancelled.Message);
            }

            List<string> dialogs = new List<string>();
            using (User("123", dialogs))
            {
                // A new BeginSession is needed because the cancel ended the earlier session.
                dispatcher.BeginSession(module);
                dispatcher.StartParameterWriteJob(new[]
                {
                    new PCMParameterDescription("1S1", "7"),
                    new PCMParameterDescription("1S2", "30"),
                    new PCMParameterDescription("1S5", "30")
                }, ParameterJobControl.Direct);
                written = job.Wait();
                // Only one password dialog appears for the whole write job and no message boxes
                // follow.
                Assert.Equal(new[] { "password" }, dialogs);
            }
            // The read happens in the same session, after the write, and shows no further dialogs.
            dispatcher.StartParameterReadJob(Names("1S1", "1S2", "1S5"), ParameterJobControl.Direct);
            PCMParameterDescription[] read = job.Wait();
            dispatcher.EndSession();

            Assert.Equal(new[] { "1S1=7", "1S2=30", "1S5=30" }, Values(written));
            Assert.All(written, d => Assert.Equal(ParameterJobStatus.Done, d.Status));
            // 1S5 reads back 0.000 although its write was reported Done, so that parameter was not
            // written to the relay.
            Assert.Equal(new[] { "1S1=7.000", "1S2=30.000", "1S5=0.000" }, Values(read));
            // Open is false after the session, so the password was closed again.
            Assert.False(relay.Open);
        }

        [WindowsFact]
        public void ExitStoresSettingsOfSacoModule()
        {
            IPCMNavigatorStructureObject function;
            // An SACO16D2B is placed at address 3, where its relay's memory is reset below.
            IPCMNavigatorStructureObject module = Module("SACO16D2B", 3, out function);
            RelaySettings.Memory relay = Relay(3, 1);
            IPCMParameterDispatcher dispatcher = Dispatcher(module);
            Job job = new Job(dispatcher);

            List<string> dialogs = new List<string>();
            // With a null password, User cancels any password dialog and answers each message box
            // with Yes or OK.
            using (User(null, dialogs))
            {
                dispatcher.BeginSession(module);
                dispatcher.StartParameterWriteJob(new[] { new PCMParameterDescription("1S3", "5") }, ParameterJobControl.Direct);
                job.Wait();
                dispatcher.StartParameterReadJob(Names("1S3"), ParameterJobControl.Direct);
                job.Wait();
                dispatcher.EndSession();
                // Exit comes after EndSession, and only then is the single Settings box shown.
                dispatcher.Exit();
                Assert.Equal(new[] { "Settings" }, dialogs);
            }

            // After Exit, the written value is found in the relay's non-volatile settings.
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
            // The host's parameter data server entry for V150 is taken so the test can check that
            // the verb also updates the stored value.
            IParameter group = ((IParameterDataServer)module.Kernel.GetServiceTool("ParameterDataServer")).GetParameter(function, "V150");

            // PerformPopup builds the verb's sub-verbs and sets their checked state from the
            // current group, so it must be called before the sub-verbs are searched.
            PCMVerb root = (PCMVerb)dispatcher.GetVerbs(function)[0];
            root.PerformPopup(function);
            PCMVerb second = root.PCMVerbs.Cast<PCMVerb>().Single(v => v.Text == "Second settings");
            Assert.False(second.Checked);
            List<string> dialogs = new List<string>();
            using (User(null, dialogs))
            {
                second.PerformClick(function);
                // The click shows two Settings boxes and no password dialog.
                Assert.Equal(new[] { "Settings", "Settings" }, dialogs);
            }
            // A second popup refreshes the checked state after the write.
            root.PerformPopup(function);

            // The relay's V150 reads "1.000" after the change, and the parameter data server holds
            // 1.
            Assert.Equal("1.000", SpaBus.Relay(2).Read("V150"));
            Assert.Equal(1, group.GetValue());
            Assert.True(second.Checked);
            Assert.False(relay.Open);
        }

        [WindowsFact]
        public void SettingGroupVerbTakesCancelAndReportsOnlyTheDoneWrite()
        {
            IPCMNavigatorStructureObject function;
            IPCMNavigatorStructureObject module = Module("SPCJ4D28", 2, out function);
            module.Dso.SetPropertyValue("PwdOpenSpaParamValue", 123);
            RelaySettings.Memory relay = Relay(2, 123);
            IPCMParameterDispatcher dispatcher = Dispatcher(module);
            new Job(dispatcher);
            // Here the sub-verb is taken without calling PerformPopup first.
            PCMVerb second = ((PCMVerb)dispatcher.GetVerbs(function)[0]).PCMVerbs.Cast<PCMVerb>().Single(v => v.Text == "Second settings");

            // Cancel in the password dialog is reported and writes nothing.
            List<string> dialogs = new List<string>();
            using (User(null, dialogs))
            {
                second.PerformClick(function);
            }
            // The order is a Settings box, the password dialog, which is cancelled, and a second
            // Settings box, and nothing is written.
            Assert.Equal(new[] { "Settings", "password", "Settings" }, dialogs);
            Assert.Empty(relay.Settings);

            // A relay slow to answer: the change is reported once written and the password closed.
            dispatcher.ParameterJobStatusEvent += delegate { Thread.Sleep(1000); };
            using (User("123", dialogs))
            {
                second.PerformClick(function);
            }
            // Even with the slow status handler, the write of V150 completes, and the password is
            // closed afterwards.
            Assert.Equal("1.000", SpaBus.Relay(2).Read("V150"));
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

            // Descriptions are looked up by code: the event "0E50" and the parameter "1S4", each
            // from the package's language files for the given culture and "IEC".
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

            List<string> dialogs = new List<string>();
            // The relay's password is 123, so the answer "5" is refused each time it is given.
            using (User("5", dialogs))
            {
                dispatcher.BeginSession(module);
                error = Assert.ThrowsAny<Exception>(() => dispatcher.StartParameterWriteJob(new[] { new PCMParameterDescription("1S1", "7") }, ParameterJobControl.Direct));
                // The password dialog appears three times before the job gives up with an
                // exception.
                Assert.Equal(new[] { "password", "password", "password" }, dialogs);
            }

            Assert.StartsWith("Number of password retries exceeded", error.Message);
            // The relay's settings stay empty and its password stays closed.
            Assert.Empty(relay.Settings);
            Assert.False(relay.Open);
        }

        [WindowsFact]
        public void ModuleOfAnotherTypeAtTheAddressIsReported()
        {
            IPCMNavigatorStructureObject function;
            // Address 2 holds an SPCJ4D28, so opening a session for an SPCD3D53 there fails with a
            // mismatch.
            IPCMNavigatorStructureObject module = Module("SPCD3D53", 2, out function);
            IPCMParameterDispatcher dispatcher = Dispatcher(module);

            Exception error = Assert.ThrowsAny<Exception>(() => dispatcher.BeginSession(module));

            Assert.StartsWith("Module mismatch", error.Message);
        }

        [WindowsFact]
        public void NoAnswerIsReportedAsCommunicationFailure()
        {
            IPCMNavigatorStructureObject function;
            // Nothing answers at address 9, so BeginSession throws this communication-failure
            // message.
            IPCMNavigatorStructureObject module = Module("SPCD3D53", 9, out function);
            IPCMParameterDispatcher dispatcher = Dispatcher(module);

            Exception error = Assert.ThrowsAny<Exception>(() => dispatcher.BeginSession(module));

            Assert.Equal("Communication with the module failed.", error.Message);
        }
    }
}
