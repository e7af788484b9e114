/*
 * Checks the rack node of a fresh example project: its caption, icon, resource texts and accepted
 * parents, how the property grid follows the IEDType value, which tools a module node offers, and
 * which document verbs the rack hands out before and after it is marked configured. Each test
 * builds its own project through NewRack, and Visible reads the property names the grid would show
 * at that moment.
 */
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Resources;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.ObjectTypes.FI;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools;
using PCM;
using Xunit;

namespace SPACOM.Tests
{
    /// <summary>
    /// The rack node of the start program's example project.
    /// </summary>
    public class RackTests
    {
        /// <summary>
        /// Each call creates a whole new project under a random temporary folder, so a test that
        /// changes IEDType or ConfiguredRack does not share its rack with another test.
        /// </summary>
        private static IPCMNavigatorStructureObject NewRack()
        {
            return new ExampleProject("PCM600", Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).Rack;
        }

        /// <summary>
        /// Reads the names through NodeProperties rather than the Dso, so the result is the set the
        /// property grid would show. It is called again after each change because that set depends
        /// on the current IEDType.
        /// </summary>
        private static string[] Visible(IPCMNavigatorStructureObject rack)
        {
            return new NodeProperties(rack).GetProperties().Cast<PropertyDescriptor>().Select(p => p.Name).ToArray();
        }

        [Fact]
        public void RackNodeShowsItsIdentityAndParents()
        {
            IPCMObjectType rack = NewRack().PCMObjectType;
            // The expected description and group come from the resource set in the object type's
            // own assembly, so the asserts follow the resource texts instead of fixing their
            // wording.
            ResourceManager texts = new ResourceManager("SPACOM.Dyn_SPACOM", typeof(DRAVEVIO.PCM.ObjectTypes.FI.SPACOM).Assembly);

            Assert.Equal("SPACOM", rack.Caption);
            Assert.NotNull(rack.Icon);
            Assert.Equal(texts.GetString("description"), rack.Description);
            Assert.Equal(texts.GetString("group"), rack.Group);
            Assert.Contains(DataStructureObjectType.Bay, rack.GetAcceptedParentsByType(DataStructureType.PluginDesign));
            Assert.Contains("SPA Subnetwork", rack.GetAcceptedParentsByName(DataStructureType.Plant));
            Assert.Equal("SPA Rack", rack.GetMemberObjectType(null));
        }

        [Fact]
        public void ChangingIedTypeShowsTheMatchingPropertiesOnly()
        {
            IPCMNavigatorStructureObject rack = NewRack();
            Assert.Contains("Spacom300", Visible(rack));
            Assert.DoesNotContain("Spacom100", Visible(rack));

            // The value is set as a lower-case string; the next assert shows it is stored as the
            // SPACOM100 enum member, so the setter converts the text to the enum.
            rack.Dso.SetPropertyValue("IEDType", "spacom100");

            Assert.Equal(DRAVEVIO.PCM.ObjectTypes.FI.SPACOM.SPACOMType.SPACOM100, rack.Dso.GetPropertyValue("IEDType"));
            Assert.Contains("Spacom100", Visible(rack));
            Assert.DoesNotContain("Spacom300", Visible(rack));

            // NA selects the custom layout: the grid then shows per-module properties such as
            // TypeOfModule and spacomModule3 and hides both the SPACOM 100 choice and the SACO
            // count.
            rack.Dso.SetPropertyValue("IEDType", DRAVEVIO.PCM.ObjectTypes.FI.SPACOM.SPACOMType.NA);

            string[] custom = Visible(rack);
            Assert.Contains("TypeOfModule", custom);
            Assert.Contains("SPACOMNumberOfModules", custom);
            Assert.Contains("spacomModule3", custom);
            Assert.DoesNotContain("Spacom100", custom);
            Assert.DoesNotContain("SACONumberOfModules", custom);
        }

        [Fact]
        public void ModuleToolsNameTheModuleFromAFunctionIdWithoutUnderscore()
        {
            // A module at SPA address 1 with function SPCD3D53; selecting its parent rack below
            // makes the tools depend on that rack's selection.
            IPCMNavigatorStructureObject module = ProjectModules.Module(1, "SPCD3D53");
            // The rack has no Module-Name: the name comes from its module's function "SPCD3D53".
            module.Kernel.Navigator.ActiveStructure.SelectedObject = module.GetParent();

            // The third tool is offered only for an SPCD3D53 module; other modules get just PST
            // and Signal Monitoring, as the wizard test on module nodes shows.
            Assert.Equal(new[] { "PST", "DRHToolPCM600", "Signal Monitoring" }, module.PCMObjectType.ObjectTools);
        }

        [Fact]
        public void DocumentVerbsOfferTheGuideAndOnceConfiguredTheManual()
        {
            IPCMNavigatorStructureObject rack = NewRack();
            IPCMDocumentViewer viewer = (IPCMDocumentViewer)rack.PCMObjectType;

            // An unconfigured rack has exactly one verb, the guide, and its path has to point at a
            // file that exists in the package.
            PCMDocumentVerb guide = (PCMDocumentVerb)Assert.Single(viewer.GetDocumentVerbs(rack));
            Assert.True(File.Exists(guide.Path));

            // Marking the rack configured adds the manual as a second verb at index 1, after the
            // guide.
            rack.Dso.SetPropertyValue("ConfiguredRack", true);

            PCMDocumentVerbCollection verbs = viewer.GetDocumentVerbs(rack);
            Assert.Equal(2, verbs.Count);
            PCMDocumentVerb manual = (PCMDocumentVerb)verbs[1];
            Assert.Equal("SPAD346CEN.pdf", Path.GetFileName(manual.Path));
            Assert.True(File.Exists(manual.Path));
        }
    }
}
