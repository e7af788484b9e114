/*
 * Drives the rack configuration wizard through its pages on the offline path, as a user would, and
 * checks the rack and module nodes it leaves behind. RunWizard starts a WinForms timer and clicks
 * the wizard verb, which shows the wizard modally. On the first tick that finds the visible wizard
 * it runs the test's script, closes the dialog if the script left it open, and rethrows any
 * failure once the verb returns. The helpers find controls by name anywhere in the dialog, press
 * the trailer buttons, read the current page name, and walk the generate and finish steps.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Framework;
using DRAVEVIO.PCM.PCMConfigurationWizard;
using DRAVEVIO.PCM.PCMInterfaces;
using PCM;
using Xunit;

namespace SPACOM.Tests
{
    /// <summary>
    /// The rack's configuration wizard on the offline path, started with the rack's wizard verb
    /// in the start program's example project and driven through its pages as a user would.
    /// </summary>
    public class WizardOfflineTests
    {
        private static ExampleProject NewProject()
        {
            return new ExampleProject("PCM600", Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
        }

        /// <summary>
        /// Clicks the rack's wizard verb and, once the modal wizard shows, runs the script in it.
        /// </summary>
        private static void RunWizard(IPCMNavigatorStructureObject rack, Action<PCMConfigurationWizard> script)
        {
            // The verb is found by its resource text; Single fails if no verb, or more than one,
            // carries it.
            string text = new ResourceManager("SPACOM.Dyn_SPACOM", typeof(DRAVEVIO.PCM.ObjectTypes.FI.SPACOM).Assembly).GetString("startwizard");
            PCMVerb verb = rack.PCMObjectType.GetVerbs(rack).Cast<PCMVerb>().Single(v => v.Text == text);
            Exception failure = null;
            // A WinForms timer ticks on this thread. The modal wizard's own message loop keeps
            // pumping while PerformClick blocks, so the ticks still arrive.
            using (Timer timer = new Timer())
            {
                timer.Interval = 50;
                timer.Tick += delegate
                {
                    // Only a visible wizard created on this thread qualifies, so a dialog not yet
                    // shown is picked up on a later tick.
                    PCMConfigurationWizard dialog = Application.OpenForms.OfType<PCMConfigurationWizard>().FirstOrDefault(f => !f.InvokeRequired && f.Visible);
                    if (dialog != null)
                    {
                        // Stopped first, so a later tick cannot enter the script again while it
                        // pumps messages through DoEvents.
                        timer.Stop();
                        try
                        {
                            script(dialog);
                        }
                        catch (Exception ex)
                        {
                            // The exception is kept and rethrown after the verb returns, so the
                            // test fails with the script's exception as the inner one.
                            failure = ex;
                        }
                        if (dialog.Visible)
                        {
                            // Closing ends the modal loop, so PerformClick returns even when the
                            // script stopped midway.
                            dialog.Close();
                        }
                    }
                };
                timer.Start();
                // Blocks until the wizard closes; the timer's ticks do the work meanwhile.
                verb.PerformClick(rack);
            }
            if (failure != null)
            {
                throw new Exception("Wizard script failed", failure);
            }
        }

        private static T Find<T>(Control root, string name) where T : Control
        {
            return All(root).OfType<T>().First(c => c.Name == name);
        }

        private static IEnumerable<Control> All(Control root)
        {
            // Depth-first: each control is yielded before its own children, so Find returns the
            // first match in that order.
            foreach (Control child in root.Controls)
            {
                yield return child;
                foreach (Control grandChild in All(child))
                {
                    yield return grandChild;
                }
            }
        }

        private static void Press(PCMConfigurationWizard dialog, string button)
        {
            Button b = Find<Button>(dialog.WizardControl.TrailerPanel, button);
            // PerformClick on a disabled or hidden button does nothing, so availability is
            // asserted first to make such a step fail loudly.
            Assert.True(b.Enabled && b.Visible, button + " is not available");
            b.PerformClick();
            // Lets the page change and any posted messages finish before the next step reads the
            // page.
            Application.DoEvents();
        }

        private static string PageName(PCMConfigurationWizard dialog)
        {
            return dialog.WizardControl.WizardPages[dialog.WizardControl.SelectedIndex].Name;
        }

        /// <summary>Offline: picks rack, relay and modules, enters the addresses and generates.</summary>
        private static void GenerateOffline(PCMConfigurationWizard dialog, string rackType, string product, string model, int[] addresses)
        {
            // The wizard opens on the online/offline choice, and Next from there leads to module
            // selection on this path.
            Assert.Equal("onlineOffline", PageName(dialog));
            Press(dialog, "_buttonNext");
            Assert.Equal("relayModuleSelection", PageName(dialog));
            Find<ComboBox>(dialog, "rackTypeComboBox").SelectedItem = rackType;
            Find<ComboBox>(dialog, "productComboBox").SelectedItem = product;
            Find<ComboBox>(dialog, "moduleComboBox").SelectedItem = model;
            // Lets the combo boxes' selection handlers update the wizard before Next is pressed.
            Application.DoEvents();
            Press(dialog, "_buttonNext");
            Assert.Equal("SPAAdress", PageName(dialog));
            for (int i = 0; i < addresses.Length; i++)
            {
                // Address boxes are numbered from 1 and filled in the order of the given
                // addresses, one per module.
                Find<NumericUpDown>(dialog, "spaAdressNumUpDown" + (i + 1)).Value = addresses[i];
            }
            Press(dialog, "_buttonNext");
            Assert.Equal("generatePage", PageName(dialog));
            // The address page has named the button after its text.
            Find<Button>(dialog, "Generate").PerformClick();
            Application.DoEvents();
        }

        /// <summary>Goes from the generate page to the finish page and presses Finish.</summary>
        private static void Finish(PCMConfigurationWizard dialog)
        {
            // From the generate page, Next has to land on the finish page.
            Press(dialog, "_buttonNext");
            Assert.Equal("finishPage", PageName(dialog));
            Press(dialog, "_buttonFinish");
        }

        private static string[] ModuleNames(IPCMNavigatorStructureObject rack)
        {
            // Module names in child order, read from each module's Module-Name property.
            return rack.GetAllNodesOnObject().Select(m => (string)m.Dso.GetPropertyValue("Module-Name")).ToArray();
        }

        [WindowsFact]
        public void GenerateCreatesTheModulesWithAddressesAndImportsTheirCid()
        {
            ExampleProject project = NewProject();
            IPCMNavigatorStructureObject rack = project.Rack;

            // Only generates; RunWizard then closes the wizard without Finish.
            RunWizard(rack, dialog => GenerateOffline(dialog, "SPACOM 300", "SPAD", "346C", new int[] { 5, 6, 7 }));

            IPCMNavigatorStructureObject[] modules = rack.GetAllNodesOnObject();
            // SPAD 346C gives these three modules in this order, and the addresses 5, 6 and 7 go
            // to them in the same order.
            Assert.Equal(new[] { "SPCD3D53", "SPCJ4D28", "SPCJ4D24" }, ModuleNames(rack));
            Assert.Equal(new[] { 5, 6, 7 }, modules.Select(m => Convert.ToInt32(m.Dso.GetPropertyValue("StationAddress"))));
            foreach (IPCMNavigatorStructureObject module in modules)
            {
                string name = (string)module.Dso.GetPropertyValue("Module-Name");
                Assert.Equal("SPACOM_module", module.PCMObjectType.Name);
                // Generation also writes each module's imported CID into the project's data
                // folder.
                Assert.True(File.Exists(Path.Combine(project.Kernel.PCMDataLocation, "FIConPackImportedCID", name + "_Spa.cid")));
                // Each module has exactly one function node, whose FunctionID is the module name
                // and whose revision is A.
                IPCMNavigatorStructureObject function = Assert.Single(module.GetAllNodesOnObject());
                Assert.Equal("Module", function.PCMObjectType.Name);
                Assert.Equal(name, function.Dso.GetPropertyValue("FunctionID"));
                Assert.Equal("A", function.Dso.GetPropertyValue("FunctionRevision"));
            }
        }

        [WindowsFact]
        public void FinishWritesTheRackPropertiesShownInTheGrid()
        {
            IPCMNavigatorStructureObject rack = NewProject().Rack;

            RunWizard(rack, dialog =>
            {
                GenerateOffline(dialog, "SPACOM 100", "SPAJ", "140C", new int[] { 3 });
                Finish(dialog);
            });

            Assert.Equal(new[] { "SPCJ4D29" }, ModuleNames(rack));
            // Finish marks the rack configured and writes IEDType and the SPACOM 100 choice as the
            // grid shows them; the SPACOM 300 property is then hidden.
            Assert.Equal(true, rack.Dso.GetPropertyValue("ConfiguredRack"));
            PropertyDescriptorCollection grid = new NodeProperties(rack).GetProperties();
            Assert.Equal("SPACOM100", grid["IEDType"].GetValue(null).ToString());
            Assert.Equal("SPAJ_140C", grid["Spacom100"].GetValue(null).ToString());
            Assert.Null(grid["Spacom300"]);
        }

        [WindowsFact]
        public void WithoutCommunicationPagesNextFromTheGeneratePageShowsTheFinishPage()
        {
            IPCMNavigatorStructureObject rack = NewProject().Rack;

            RunWizard(rack, dialog =>
            {
                // The wizard's pages as the host shows them when the communication wizard has none.
                object wizard = typeof(DRAVEVIO.PCM.ObjectTypes.FI.SPACOM).GetField("otw", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(rack.PCMObjectType);
                ((IPCMConfigurationWizard)wizard.GetType().GetField("communicationWizard", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(wizard)).SetTargetObject(null);
                dialog.WizardControl.WizardPages.Clear();
                dialog.WizardControl.WizardPages.AddRange(((IPCMConfigurationWizard)wizard).GetWizardPages());
                // Restarts on the first page of the rebuilt list.
                dialog.WizardControl.SelectedIndex = 0;
                // In this page set, two Next presses from the first page reach the generate page.
                Press(dialog, "_buttonNext");
                Press(dialog, "_buttonNext");
                Assert.Equal("generatePage", PageName(dialog));
                Finish(dialog);
            });
        }

        [WindowsFact]
        public void BehindTheGatewayTheAddressPageHasABoxForEachModule()
        {
            // GatewayRack is the example project's rack behind the gateway; there the address page
            // is IEC61850Adress.
            RunWizard(NewProject().GatewayRack, dialog =>
            {
                Press(dialog, "_buttonNext");
                Press(dialog, "_buttonNext");
                Assert.Equal("IEC61850Adress", PageName(dialog));
                // The third address box is already preset to 3 when the page opens.
                Assert.Equal(3, Find<NumericUpDown>(dialog, "spaAdressNumUpDown3").Value);
            });
        }

        [WindowsFact]
        public void CancelAfterGenerateDeletesTheCreatedModules()
        {
            IPCMNavigatorStructureObject rack = NewProject().Rack;
            // Set beforehand, so the test can see Cancel clear it again.
            rack.Dso.SetPropertyValue("ConfiguredRack", true);

            RunWizard(rack, dialog =>
            {
                GenerateOffline(dialog, "SPACOM 300", "SPAD", "346C", new int[] { 1, 2, 3 });
                Assert.Equal(3, rack.GetAllNodesOnObject().Length);
                // Cancel after Generate has to remove the three created modules and reset
                // ConfiguredRack to false.
                Press(dialog, "_buttonCancel");
            });

            Assert.Empty(rack.GetAllNodesOnObject());
            Assert.Equal(false, rack.Dso.GetPropertyValue("ConfiguredRack"));
        }

        [WindowsFact]
        public void CancelWithoutGenerateKeepsTheModulesAndTheirAddresses()
        {
            IPCMNavigatorStructureObject rack = NewProject().Rack;
            // The first run creates and finishes one module at address 12.
            RunWizard(rack, dialog =>
            {
                GenerateOffline(dialog, "SPACOM 100", "SPAJ", "140C", new int[] { 12 });
                Finish(dialog);
            });
            IPCMNavigatorStructureObject module = Assert.Single(rack.GetAllNodesOnObject());

            // The second run goes back and forth, changes the address to 13 and clears the first
            // module choice, then cancels without generating; none of this may reach the project.
            RunWizard(rack, dialog =>
            {
                Press(dialog, "_buttonNext");
                Press(dialog, "_buttonNext");
                Assert.Equal("SPAAdress", PageName(dialog));
                Press(dialog, "_buttonBack");
                Assert.Equal("relayModuleSelection", PageName(dialog));
                Press(dialog, "_buttonNext");
                NumericUpDown address = Find<NumericUpDown>(dialog, "spaAdressNumUpDown1");
                Assert.Equal(12, address.Value);
                address.Value = 13;
                Press(dialog, "_buttonNext");
                Press(dialog, "_buttonBack");
                Press(dialog, "_buttonBack");
                Find<ComboBox>(dialog, "ModuleComboBox1").SelectedItem = "";
                Press(dialog, "_buttonCancel");
            });

            // The same node object stays, with address 12, and the rack stays configured.
            Assert.Same(module, Assert.Single(rack.GetAllNodesOnObject()));
            Assert.Equal(12, module.Dso.GetPropertyValue("StationAddress"));
            Assert.Equal(true, rack.Dso.GetPropertyValue("ConfiguredRack"));
        }

        [WindowsFact]
        public void CustomConfigurationTakesTheModulesPickedOneByOne()
        {
            IPCMNavigatorStructureObject rack = NewProject().Rack;
            // With NA the wizard offers the custom selection: rack type and product show NA and
            // modules are picked one box at a time.
            rack.Dso.SetPropertyValue("IEDType", "NA");

            RunWizard(rack, dialog =>
            {
                Press(dialog, "_buttonNext");
                Assert.Equal("NA", Find<ComboBox>(dialog, "rackTypeComboBox").SelectedItem);
                Assert.Equal("NA", Find<ComboBox>(dialog, "productComboBox").Text);
                Find<ComboBox>(dialog, "ModuleComboBox1").SelectedItem = "SPCJ4D29";
                Find<ComboBox>(dialog, "ModuleComboBox2").SelectedItem = "SPCD3D53";
                // An empty third box leaves two modules.
                Find<ComboBox>(dialog, "ModuleComboBox3").SelectedItem = "";
                Press(dialog, "_buttonNext");
                Press(dialog, "_buttonNext");
                // Generate is not a trailer button, so it is clicked directly rather than through
                // Press.
                Find<Button>(dialog, "Generate").PerformClick();
                Finish(dialog);
            });

            Assert.Equal(new[] { "SPCJ4D29", "SPCD3D53" }, ModuleNames(rack));
            Assert.Equal("NA", rack.Dso.GetPropertyValue("IEDType").ToString());
            Assert.Equal("SPACOM", rack.Dso.GetPropertyValue("TypeOfModule").ToString());
            // SPACOMNumberOfModules stores the count as the word Two for the two chosen modules.
            Assert.Equal("Two", rack.Dso.GetPropertyValue("SPACOMNumberOfModules").ToString());
            Assert.Equal("SPCJ4D29", rack.Dso.GetPropertyValue("spacomModule1").ToString());
            Assert.Equal("SPCD3D53", rack.Dso.GetPropertyValue("spacomModule2").ToString());
        }

        [WindowsFact]
        public void ModuleNodesShowCaptionIconMemberTypeAndTools()
        {
            ExampleProject project = NewProject();
            IPCMNavigatorStructureObject rack = project.Rack;
            RunWizard(rack, dialog => GenerateOffline(dialog, "SPACOM 300", "SPAD", "346C", new int[] { 1, 2, 3 }));
            // The class hierarchy view, which the member type is asked through below.
            PCMViewStructure classView = (PCMViewStructure)project.Kernel.GetStructure(DataStructureType.ClassHierarchyStructure);

            foreach (IPCMNavigatorStructureObject module in rack.GetAllNodesOnObject())
            {
                IPCMObjectType type = module.PCMObjectType;
                string name = (string)module.Dso.GetPropertyValue("Module-Name");
                Assert.StartsWith(name + " [", module.Caption);
                Assert.NotNull(type.Icon);
                // The member type is asked with the class view active and the module wrapped for
                // it. The node type view is then made active again with the module selected before
                // ObjectTools is read.
                project.Kernel.ActiveStructure = classView;
                Assert.Equal("SPA Module", type.GetMemberObjectType(classView.Wrap(module)));
                project.Kernel.ActiveStructure = project.NodeTypeView;
                project.NodeTypeView.SelectedObject = module;
                // Only SPCD3D53 offers the third tool; the other modules get PST and Signal
                // Monitoring.
                Assert.Equal(name == "SPCD3D53" ? new[] { "PST", "DRHToolPCM600", "Signal Monitoring" } : new[] { "PST", "Signal Monitoring" }, type.ObjectTools);
            }
        }
    }
}
