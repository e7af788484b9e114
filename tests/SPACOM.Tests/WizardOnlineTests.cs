/*
 * Drives the rack's configuration wizard through its real WinForms controls instead of calling its
 * logic directly. Each test makes a fresh example project, and Online opens the wizard on a rack,
 * picks the online path, sets the module count and fills in the SPA addresses. The test then
 * clicks through the pages and checks the navigator tree and DSO properties. Find locates controls
 * by name across all pages, and each click is followed by Application.DoEvents so the dialog
 * handles it before the next step. The callback given to DialogAnswer records each form's title
 * and closes it, and the tests count those titles.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Controls;
using DRAVEVIO.PCM.Communication;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Framework;
using DRAVEVIO.PCM.PCMConfigurationWizard;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.PCMInterfaces.Tools.PST;
using PCM;
using Xunit;

namespace SPACOM.Tests
{
    /// <summary>
    /// The rack's configuration wizard on its online paths, driven through the host's wizard
    /// dialog: the scan over SPA, the scan through the IEC 61850 gateway and the import of the
    /// gateway's CID.
    /// </summary>
    public class WizardOnlineTests
    {
        /// <summary>
        /// Each call uses a random folder under the temp path, so tests never share project files
        /// on disk.
        /// </summary>
        private static ExampleProject NewProject()
        {
            return new ExampleProject("PCM600", Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
        }

        /// <summary>
        /// Starts the gateway's FTP side and returns the example project's rack behind the gateway
        /// (IP 127.0.0.1) as the SCL import sees it: in the compound view.
        /// </summary>
        private static IPCMNavigatorStructureObject RackBehindGateway(ExampleProject project, out IPCMNavigatorStructureObject gateway, [CallerFilePath] string source = "")
        {
            // The script path is resolved from this source file's own location, which
            // CallerFilePath fills in at compile time: two levels up from the test folder, then
            // stubs/Gateway/start.sh, run with bash.
            Process start = Process.Start(new ProcessStartInfo("bash", Path.Combine(Path.GetDirectoryName(source), "..", "..", "stubs", "Gateway", "start.sh")) { UseShellExecute = false });
            // The script must finish so its exit code can be read. Any nonzero code fails the test
            // here, before a wizard is opened.
            start.WaitForExit();
            Assert.True(start.ExitCode == 0, "the gateway's FTP server does not run on 127.0.0.1:21");
            gateway = project.Gateway;
            // The cast throws InvalidCastException if the kernel hands back a structure of another
            // type.
            return ((PCMViewStructure)project.Kernel.GetStructure(DataStructureType.SACompoundObjectType)).Wrap(project.GatewayRack);
        }

        private static T Find<T>(PCMConfigurationWizard dialog, string name) where T : Control
        {
            // Each wizard page is searched recursively, and the dialog itself is searched last.
            // The first match wins, so a name used on two pages resolves to the earlier page.
            foreach (Control page in dialog.WizardControl.WizardPages.Cast<WizardPage>().Concat(new Control[] { dialog }))
            {
                Control[] found = page.Controls.Find(name, true);
                if (found.Length > 0)
                {
                    // Throws InvalidCastException if the control with this name is not a T.
                    return (T)found[0];
                }
            }
            throw new System.InvalidOperationException("no control " + name);
        }

        private static void Click(PCMConfigurationWizard dialog, string name)
        {
            Find<Button>(dialog, name).PerformClick();
            // DoEvents pumps pending messages so that whatever the click started is processed
            // before the caller inspects the dialog.
            Application.DoEvents();
        }

        /// <summary>Opens the wizard on the rack, goes online and enters the SPA addresses.</summary>
        private static PCMConfigurationWizard Online(IPCMNavigatorStructureObject rack, params int[] addresses)
        {
            PCMConfigurationWizard dialog = new PCMConfigurationWizard(rack);
            // Show is modeless, so the test keeps control and drives the dialog itself. DoEvents
            // lets the dialog finish loading first.
            dialog.Show();
            Application.DoEvents();
            Find<RadioButton>(dialog, "onlineConfigurationRadio").Checked = true;
            Click(dialog, "_buttonNext");
            // The count is selected by its text, so two addresses select the item "2".
            Find<ComboBox>(dialog, "moduleCountComboBox").SelectedItem = addresses.Length.ToString();
            Click(dialog, "_buttonNext");
            for (int i = 0; i < addresses.Length; i++)
            {
                // The address fields are numbered from 1, so addresses[0] goes to
                // spaAdressNumUpDown1.
                Find<NumericUpDown>(dialog, "spaAdressNumUpDown" + (i + 1)).Value = addresses[i];
            }
            Click(dialog, "_buttonNext");
            return dialog;
        }

        private static string[] ModuleNames(IPCMNavigatorStructureObject rack)
        {
            // Other node types are skipped, and names keep the order in which the rack returns its
            // nodes.
            return rack.GetAllNodesOnObject().Where(m => m.PCMObjectType.Name == "SPACOM_module").Select(m => (string)m.Dso.GetPropertyValue("Module-Name")).ToArray();
        }

        [WindowsFact]
        public void ScanOverSpaCreatesTheAnsweringModulesAndNothingForASilentAddress()
        {
            ExampleProject project = NewProject();
            IPCMNavigatorStructureObject rack = project.Rack;
            List<string> shown = new List<string>();
            using (new DialogAnswer(form => { shown.Add(form.Text); form.Close(); }))
            {
                // The later assertions show that only addresses 1 and 2 answer, so address 4 stays
                // silent in this first scan.
                PCMConfigurationWizard dialog = Online(rack, 1, 4);
                Stopwatch watch = Stopwatch.StartNew();
                string log = HostLog.During(() => Click(dialog, "scanButton"));

                // One form is shown for the failed scan, and no module is created even for the
                // answering address 1: a single silent address spoils the whole scan.
                Assert.Single(shown);
                Assert.Contains("Communication with the module failed.", log);
                // The 20-second bound checks that the scan gives up on address 4 rather than
                // waiting on it at length.
                Assert.True(watch.Elapsed.TotalSeconds < 20, "the scan waited for the silent address");
                Assert.Empty(rack.GetAllNodesOnObject());

                // Replacing 4 with 2 gives a scan in which both addresses answer.
                Find<NumericUpDown>(dialog, "spaAdressNumUpDown2").Value = 2;
                Click(dialog, "scanButton");

                Assert.Equal(new[] { "SPCD3D53", "SPCJ4D28" }, ModuleNames(rack));
                IPCMNavigatorStructureObject first = rack.GetAllNodesOnObject()[0];
                Assert.Equal("SPCD3D53 [Differential module]", first.Caption);
                // The station address is read from the second child of the communication
                // structure, matching the second SPA address, 2.
                Assert.Equal(2, project.Communication.GetObject(rack.Dso).GetAllNodesOnObject()[1].Dso.GetPropertyValue("StationAddress"));
                Assert.Equal("SPCD3D53", Find<Label>(dialog, "Module1").Text);
                Assert.NotNull(Find<PictureBox>(dialog, "Image1").Image);

                Click(dialog, "_buttonNext");
                Click(dialog, "Generate");
                Click(dialog, "_buttonNext");
                Click(dialog, "_buttonFinish");
            }
            // Still exactly one form: the good scan, Generate and Finish showed none.
            Assert.Single(shown);
            Assert.Equal("NA", rack.Dso.GetPropertyValue("IEDType").ToString());
            Assert.Equal("SPCJ4D28", rack.Dso.GetPropertyValue("spacomModule2").ToString());
            // The module count is stored as the word "Two", not the number.
            Assert.Equal("Two", rack.Dso.GetPropertyValue("SPACOMNumberOfModules").ToString());
            Assert.Equal(true, rack.Dso.GetPropertyValue("ConfiguredRack"));
        }

        [WindowsFact]
        public void ScanPageLetsOnlyAnUnmixedScanOfTheChosenModuleCountThrough()
        {
            ExampleProject project = NewProject();
            List<string> shown = new List<string>();
            using (new DialogAnswer(form => { shown.Add(form.Text); form.Close(); }))
            {
                // SACO 16D2B at 3, SPCD 3D53 at 1, SPCJ 4D28 at 2: only the first pair is of two families.
                PCMConfigurationWizard dialog = Online(project.Rack, 3, 1, 2);
                string log = HostLog.During(() => Click(dialog, "scanButton"));

                // In the failed case Next stays disabled, so the wizard cannot move on from a
                // mixed scan.
                Assert.Contains("SACO modules and SPACOM Modules cannot co-exist in a given rack", log);
                Assert.False(Find<Button>(dialog, "_buttonNext").Enabled);

                // With address 3 changed to 8 the same scan is accepted and Next becomes enabled.
                Find<NumericUpDown>(dialog, "spaAdressNumUpDown1").Value = 8;
                Click(dialog, "scanButton");
                Assert.True(Find<Button>(dialog, "_buttonNext").Enabled);

                // Another module count needs another scan.
                Click(dialog, "_buttonBack");
                // Two Back clicks return to the module-count page, where the count drops from
                // three to one.
                Click(dialog, "_buttonBack");
                Find<ComboBox>(dialog, "moduleCountComboBox").SelectedItem = "1";
                Click(dialog, "_buttonNext");
                Click(dialog, "_buttonNext");
                Assert.True(Find<Button>(dialog, "scanButton").Visible);
                // Coming back to the scan page after the count change disables Next until a new
                // scan runs.
                Assert.False(Find<Button>(dialog, "_buttonNext").Enabled);

                // So does an address changed after a good scan, and the module takes it.
                Click(dialog, "scanButton");
                // After the good single-module scan, the address page is revisited and its address
                // changed to 2.
                Click(dialog, "_buttonBack");
                Find<NumericUpDown>(dialog, "spaAdressNumUpDown1").Value = 2;
                Click(dialog, "_buttonNext");
                Assert.False(Find<Button>(dialog, "_buttonNext").Enabled);
                // The module created by the earlier scan now carries station address 2 without a
                // new scan.
                Assert.Equal(2, project.Rack.GetAllNodesOnObject()[0].Dso.GetPropertyValue("StationAddress"));
                dialog.Close();
            }
            // Only the mixed-family failure put up a form.
            Assert.Single(shown);
        }

        [WindowsFact]
        public void ScanThroughTheGatewayFetchesItsCidAndImportsIt()
        {
            ExampleProject project = NewProject();
            IPCMNavigatorStructureObject gateway;
            IPCMNavigatorStructureObject rack = RackBehindGateway(project, out gateway);
            PCMConfigurationWizard dialog = Online(rack, 1, 2);
            Click(dialog, "scanButton");

            // The scan itself leaves the gateway's CID under the kernel data location, before any
            // import.
            Assert.True(File.Exists(Path.Combine(project.Kernel.PCMDataLocation, "FIConPackImportedCID", "SPAZC40x_CID", "SPAZC40x.cid")));
            Assert.Equal(new[] { "SPCD3D53", "SPCJ4D28" }, ModuleNames(rack));
            // The second gateway child takes the second address, 2, as its SPATCPDevice.
            Assert.Equal(2, gateway.GetAllNodesOnObject()[1].Dso.GetPropertyValue("SPATCPDevice"));

            Click(dialog, "_buttonNext");
            Click(dialog, "Import");

            // The import names the logical devices by index and module type, one per scanned
            // module, in address order.
            Assert.Equal(new[] { "LD1_SPCD3D53", "LD2_SPCJ4D28" }, gateway.GetAllNodesOnObject().Select(m => m.Caption).ToArray());
            Assert.Equal("SPA-ZC402", gateway.Dso.GetPropertyValue("SCLIedType"));
            Assert.Equal("127.0.0.1", gateway.Dso.GetPropertyValue("IP"));
            IPCMNavigatorStructureObject module = rack.GetAllNodesOnObject()[1];
            Assert.Equal("SPCJ4D28", module.GetAllNodesOnObject().Single().Dso.GetPropertyValue("FunctionID"));
            Assert.Equal(2, module.Dso.GetPropertyValue("SPATCPDevice"));
            Assert.Equal(1, module.Dso.GetPropertyValue("PwdOpenSpaParamValue"));
            dialog.Close();
        }

        [WindowsFact]
        public void ParameterSettingOnAGatewayModuleReadsItsRelay()
        {
            ExampleProject project = NewProject();
            IPCMNavigatorStructureObject gateway;
            PCMConfigurationWizard dialog = Online(RackBehindGateway(project, out gateway), 1, 2);
            Click(dialog, "scanButton");
            Click(dialog, "_buttonNext");
            Click(dialog, "Import");
            dialog.Close();
            IPCMNavigatorStructureObject module = project.GatewayRack.GetAllNodesOnObject()[0];
            // The relay at (1, 1) is given a value of 25 for setting 1S2 before the read, so the
            // result shows the value came from the relay.
            ParameterTests.Relay(1, 1).Settings["1S2"] = "25";
            IPCMParameterDispatcher dispatcher = ParameterTests.Dispatcher(module);
            ParameterTests.Job job = new ParameterTests.Job(dispatcher);

            // The read runs between BeginSession and EndSession on the same module that the
            // dispatcher was built for.
            dispatcher.BeginSession(module);
            dispatcher.StartParameterReadJob(ParameterTests.Names("1S2"), ParameterJobControl.Direct);
            string[] read = ParameterTests.Values(job.Wait());
            dispatcher.EndSession();

            Assert.NotEmpty(((IPCMParameterTypeDataBroker)module.PCMObjectType).GetParameters(module.GetAllNodesOnObject().Single()));
            // The value comes back formatted with three decimals.
            Assert.Equal(new[] { "1S2=25.000" }, read);
        }

        [WindowsFact]
        public void ImportRefusesAGatewayCidThatDoesNotMatchTheScan()
        {
            ExampleProject project = NewProject();
            IPCMNavigatorStructureObject gateway;
            IPCMNavigatorStructureObject rack = RackBehindGateway(project, out gateway);
            List<string> shown = new List<string>();
            using (new DialogAnswer(form => { shown.Add(form.Text); form.Close(); }))
            {
                // Only address 1 is scanned, so the scan yields a single module.
                PCMConfigurationWizard dialog = Online(rack, 1);
                Click(dialog, "scanButton");
                Assert.Equal(new[] { "SPCD3D53" }, ModuleNames(rack));

                Click(dialog, "_buttonNext");
                Click(dialog, "Import");
                dialog.Close();
            }
            // Exactly one form, titled "Message", is shown when the import is refused.
            Assert.Equal(new[] { "Message" }, shown);
            // The refused import leaves both trees empty, which also removes the module the scan
            // had created, and it sets no SCLIedType on the gateway.
            Assert.Empty(rack.GetAllNodesOnObject());
            Assert.Empty(gateway.GetAllNodesOnObject());
            Assert.False(gateway.Dso.HasProperty("SCLIedType"));
        }
    }
}
