/*
 * Drives the rack's Generate Configuration and Import verbs as a user would, by clicking the verbs
 * the object type offers and answering the modal forms they open from inside a DialogAnswer
 * callback. Afterwards it checks the node tree, the rack's and module's DSO properties, the CID
 * file written to the data location, and what reached the SCL import tool. Each test builds its
 * own example project in a fresh temporary folder, so generated nodes and files do not carry over
 * between tests. Verb and Generate are the shared path that every test goes through.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.FI.ConfigurationWizard;
using DRAVEVIO.PCM.PCMInterfaces;
using PCM;
using Xunit;

namespace SPACOM.Tests
{
    /// <summary>
    /// The rack's COM600 verbs, from the start program's example project.
    /// </summary>
    public class ComConfigurationTests
    {
        /// <summary>
        /// GetRandomFileName gives a new name on each call, so every project gets its own folder
        /// under the temp path; nothing here deletes it afterwards.
        /// </summary>
        private static ExampleProject NewProject(string product)
        {
            return new ExampleProject(product, Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
        }

        private static PCMVerb Verb(IPCMNavigatorStructureObject nso, string text)
        {
            // Single throws when no verb, or more than one verb, has exactly this text, so a
            // renamed or duplicated verb fails here instead of clicking the wrong item.
            return nso.PCMObjectType.GetVerbs(nso).Cast<PCMVerb>().Single(v => v.Text == text);
        }

        /// <summary>Clicks Generate Configuration and picks the module in the dialog.</summary>
        private static void Generate(IPCMNavigatorStructureObject rack, string module)
        {
            // The callback sees every form shown while the verb runs; only COM610Configuration is
            // answered and all other forms are left as they are.
            using (new DialogAnswer(form =>
            {
                if (form is COM610Configuration)
                {
                    // The first ListBox among the form's direct children is taken as the list of
                    // available modules. Passing null as module clears the selection, which is how
                    // the gateway test presses OK with nothing picked.
                    ListBox available = form.Controls.OfType<ListBox>().First();
                    available.SelectedItem = module;
                    // The ">" button moves the selected module across, and the form's
                    // AcceptButton, cast to Button, then confirms the dialog.
                    form.Controls.OfType<Button>().Single(b => b.Text == ">").PerformClick();
                    ((Button)form.AcceptButton).PerformClick();
                }
            }))
            {
                // The click happens inside the using block, so the dialog answer covers exactly
                // the forms this verb opens.
                Verb(rack, "Generate Configuration").PerformClick(rack);
            }
        }

        [WindowsFact]
        public void GenerateConfigurationReplacesTheModulesAndWritesTheRack()
        {
            ExampleProject project = NewProject("COM600");
            IPCMNavigatorStructureObject rack = project.Rack;
            // Generating twice on the same rack checks that the second run replaces the first:
            // afterwards only SPCJ4D28 remains as the rack's single child.
            Generate(rack, "SPCD3D53");
            Generate(rack, "SPCJ4D28");

            IPCMNavigatorStructureObject module = Assert.Single(rack.GetAllNodesOnObject());
            Assert.Equal("SPCJ4D28", module.Dso.GetPropertyValue("Module-Name"));
            // The CID is named after the module with the suffix "_Spa.cid" and is written under
            // FIConPackImportedCID in the kernel's data location.
            Assert.True(File.Exists(Path.Combine(project.Kernel.PCMDataLocation, "FIConPackImportedCID", "SPCJ4D28_Spa.cid")));
            Assert.Contains(module.GetAllNodesOnObject(), f => (string)f.Dso.GetPropertyValue("FunctionID") == "SPCJ4D28");
            // After generation the rack records the module name in spacomModule1 and is marked as
            // configured, while IEDType reads "NA".
            Assert.Equal("NA", rack.Dso.GetPropertyValue("IEDType").ToString());
            Assert.Equal("SPCJ4D28", rack.Dso.GetPropertyValue("spacomModule1").ToString());
            Assert.Equal(true, rack.Dso.GetPropertyValue("ConfiguredRack"));
        }

        [WindowsFact]
        public void GenerateConfigurationForTheGatewayPutsTheModulesInPlaceOfTheRack()
        {
            // For the CET_SPAZC40X product, generation puts the module directly below the bay and
            // takes the rack out of it.
            ExampleProject project = NewProject("CET_SPAZC40X");
            // OK with nothing picked leaves the project as it is.
            Generate(project.Rack, null);
            // The rack is still below the bay, showing that the empty pick changed nothing.
            Assert.Contains(project.Bay.GetAllNodesOnObject(), n => n.PCMObjectType.Name == "SPACOM Rack");

            Generate(project.Rack, "SPCD3D53");

            Assert.DoesNotContain(project.Bay.GetAllNodesOnObject(), n => n.PCMObjectType.Name == "SPACOM Rack");
            // Exactly one SPACOM_module node must be below the bay, and its function node must
            // carry the picked module's FunctionID.
            IPCMNavigatorStructureObject module = Assert.Single(project.Bay.GetAllNodesOnObject(), n => n.PCMObjectType.Name == "SPACOM_module");
            Assert.Contains(module.GetAllNodesOnObject(), f => (string)f.Dso.GetPropertyValue("FunctionID") == "SPCD3D53");
        }

        [WindowsFact]
        public void ModuleWhoseCidCannotBeBuiltIsNotImported()
        {
            ExampleProject project = NewProject("COM600");
            // The first generation writes SPCD3D53_Spa.cid, so a CID already exists that a later
            // import could pick up again.
            Generate(project.Rack, "SPCD3D53");
            IPCMNavigatorStructureObject module = Assert.Single(project.Rack.GetAllNodesOnObject());
            // A package folder whose communication template of the module is empty.
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(folder, "Parameters"));
            Directory.CreateDirectory(Path.Combine(folder, "Communication", "Spa"));
            File.WriteAllText(Path.Combine(folder, "Communication", "Spa", "SPCD3D53.xml"), "");
            // FolderPath points the module at the new package, whose Spa communication template
            // for SPCD3D53 is an empty file.
            module.Dso.SetPropertyValue("FolderPath", folder);
            DRAVEVIO.PCM.Framework.SCLImportTool sclImport = (DRAVEVIO.PCM.Framework.SCLImportTool)project.Kernel.GetToolDescriptorInstance("SCLImport");
            // Imported is cleared so that only imports made by the call below are observed.
            sclImport.Imported.Clear();

            // Any form the import shows, such as an error message, is closed so the call can
            // return.
            using (new DialogAnswer(form => form.Close()))
            {
                new DRAVEVIO.PCM.ObjectTypes.FI.SPACOMxx.Import().ImportPreConfiguration(module, 0);
            }

            // The CID of the earlier generation is not imported again.
            Assert.Empty(sclImport.Imported);
        }

        [WindowsFact]
        public void ImportHandsThePickedCidToTheSclImport()
        {
            ExampleProject project = NewProject("COM600");
            IPCMNavigatorStructureObject rack = project.Rack;
            Generate(rack, "SPCD3D53");
            string cid = Path.Combine(project.Kernel.PCMDataLocation, "FIConPackImportedCID", "SPCD3D53_Spa.cid");
            DRAVEVIO.PCM.Framework.SCLImportTool sclImport = (DRAVEVIO.PCM.Framework.SCLImportTool)project.Kernel.GetToolDescriptorInstance("SCLImport");
            sclImport.Imported.Clear();

            using (new DialogAnswer(form =>
            {
                // The file dialog's name box is found as the first visible DropDown-style ComboBox
                // anywhere in the nested controls; forms without such a box are ignored.
                ComboBox fileName = Descendants(form).OfType<ComboBox>().FirstOrDefault(c => c.Visible && c.DropDownStyle == ComboBoxStyle.DropDown);
                if (fileName != null)
                {
                    fileName.Text = cid;
                    // Ampersands are removed before comparing because they mark the button's
                    // mnemonic, so "&Open" also matches.
                    Descendants(form).OfType<Button>().First(b => b.Text.Replace("&", "") == "Open").PerformClick();
                }
            }))
            {
                Verb(rack, "Import").PerformClick(rack);
            }

            // Exactly one import must have been made, keyed by the CID path and paired with the
            // rack node the verb ran on.
            Assert.Equal(cid, sclImport.Imported.Single().Key);
            Assert.Same(rack, sclImport.Imported.Single().Value);
        }

        private static System.Collections.Generic.IEnumerable<Control> Descendants(Control control)
        {
            // Walks the control tree depth first, yielding each child before that child's own
            // descendants; the sequence is produced lazily as it is enumerated.
            foreach (Control child in control.Controls)
            {
                yield return child;
                foreach (Control grandChild in Descendants(child))
                {
                    yield return grandChild;
                }
            }
        }
    }
}
