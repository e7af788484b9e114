/*
 * Builds CID documents through SCLFileGenerator from a module's communication file, its parameter
 * files and optional extra templates found under the package root, then checks the result with
 * XPath against the SCL namespace. CreateCid assembles the file list in a fixed order and reparses
 * the output from its XML text, so each test sees what a saved file would hold. The tests cover
 * mandatory logical nodes, data sets and report controls, the element order the schema asks for, a
 * later data set carried over from a merged template, and the LNode entries the substation part
 * adds to the bay.
 */
using System;
using System.IO;
using System.Xml;
using Xunit;

namespace SPACOM.Tests
{
    /// <summary>
    /// Builds a module's CID from the package data the way 008's Import.CreateChildObjects does.
    /// </summary>
    public class SCLFileGeneratorTests
    {
        /// <summary>
        /// Every XPath here binds this namespace to the prefix s; elements outside it would not
        /// match.
        /// </summary>
        private const string SclNs = "http://www.iec.ch/61850/2003/SCL";
        /// <summary>
        /// Needed to read schemaLocation, which the tests expect in the XML Schema instance
        /// namespace rather than as an unqualified attribute.
        /// </summary>
        private const string XsiNs = "http://www.w3.org/2001/XMLSchema-instance";

        /// <summary>
        /// The package root: the test assembly's folder cut before "PCMFrame" (build/ConnPacks/SPACOM/).
        /// The code base is used because the runner may run a shadow copy.
        /// </summary>
        private static string PackageRoot()
        {
            // The code base URI is turned into a local path before its folder is taken; LocalPath
            // also unescapes characters such as spaces.
            string folder = Path.GetDirectoryName(new Uri(typeof(SCLFileGeneratorTests).Assembly.CodeBase).LocalPath);
            // Cuts at the first occurrence of PCMFrame, so the tests have to run from a folder
            // below it. Without one, IndexOf gives -1 and Substring throws.
            return folder.Substring(0, folder.IndexOf("PCMFrame"));
        }

        private static XmlDocument CreateCid(string module, string iedType, params string[] templates)
        {
            string commPath = Path.Combine(Path.Combine(PackageRoot(), "Communication"), "Spa");
            // Picks every parameter file whose name starts with the module name, for example
            // SPCD3D53*.xml, in the order Directory.GetFiles returns them.
            string[] paramFiles = Directory.GetFiles(Path.Combine(PackageRoot(), "Parameters"), module + "*.xml");
            // One slot for the communication file, plus the parameter files, plus the templates:
            // two parameter files and one template give 1 + 2 + 1 = 4 slots.
            string[] files = new string[paramFiles.Length + 1 + templates.Length];
            // The communication file is always first at index 0, the parameter files follow from
            // index 1, and the templates come after them.
            files[0] = Path.Combine(commPath, module + ".xml");
            paramFiles.CopyTo(files, 1);
            templates.CopyTo(files, paramFiles.Length + 1);

            // Only the file list, module name and IED type vary between tests; every other
            // argument is the same for all calls.
            XmlDocument cid = new SCLFileGenerator.SCLFileGenerator().CreateSCLFile(
                files, new string[0], "HeaderID", module, iedType, "", commPath,
                "SPACOM_module", "SPACOM Rack", "Rack 1", false, false, 0);

            // Read back what Save writes, as the caller does.
            XmlDocument saved = new XmlDocument();
            saved.LoadXml(cid.OuterXml);
            return saved;
        }

        private static XmlNamespaceManager Ns(XmlDocument doc)
        {
            XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
            // XPath 1.0 has no default namespace, so elements in the SCL default namespace can
            // only be matched through a prefix.
            ns.AddNamespace("s", SclNs);
            return ns;
        }

        [Fact]
        public void CidTakesTemplateAndMandatoryElements()
        {
            XmlDocument cid = CreateCid("SPCD3D53", "spacom300");
            XmlNamespaceManager ns = Ns(cid);
            XmlElement ied = (XmlElement)cid.SelectSingleNode("/s:SCL/s:IED", ns);
            // Every logical node checked below sits in the LD0 logical device of the IED's server.
            const string ld = "/s:SCL/s:IED/s:AccessPoint/s:Server/s:LDevice[@inst='LD0']";

            Assert.Equal("SPCD3D53", ied.GetAttribute("name"));
            Assert.Equal("spacom300", ied.GetAttribute("type"));
            Assert.NotNull(cid.SelectSingleNode(ld + "/s:LN[@prefix='SPA' and @lnClass='GGIO' and @inst='1']", ns));
            Assert.NotNull(cid.SelectSingleNode(ld + "/s:LN[@lnClass='PDIF' and @inst='2']", ns));
            Assert.NotNull(cid.SelectSingleNode(ld + "/s:LN[@lnClass='RDRE']", ns));
            Assert.NotNull(cid.SelectSingleNode(ld + "/s:LN0/s:DataSet[@name='StatIed']/s:FCDA[@lnClass='LLN0']", ns));
            Assert.NotNull(cid.SelectSingleNode(ld + "/s:LN0/s:DataSet[@name='StatUrg']/s:FCDA[@prefix='SPA']", ns));
            Assert.NotNull(cid.SelectSingleNode(ld + "/s:LN0/s:ReportControl[@datSet='StatIed']", ns));
            // Checks an instance value (a DAI Val) and a short address (sAddr) on the first PDIF,
            // so module data reaches the instantiated nodes and not only the types.
            Assert.Equal("SPCD3D53_PDIF_Low_NAMPLT", cid.SelectSingleNode(ld + "/s:LN[@lnClass='PDIF' and @inst='1']/s:DOI[@name='NamPlt']/s:DAI[@name='d']/s:Val", ns).InnerText);
            Assert.Equal("V:A", ((XmlElement)cid.SelectSingleNode(ld + "/s:LN[@lnClass='PDIF' and @inst='1']/s:DOI[@name='NamPlt']/s:DAI[@name='swRev']", ns)).GetAttribute("sAddr"));
            // The communication GGIO's node type has to appear among the data type templates as
            // well.
            Assert.NotNull(cid.SelectSingleNode("/s:SCL/s:DataTypeTemplates/s:LNodeType[@id='SPA_GGIO_Comm']", ns));
        }

        /// <summary>
        /// Mended faults: the mandatory file is chosen from the last path on '/' systems too,
        /// xsi:schemaLocation is in the xsi namespace, and the IED and type order is the schema's.
        /// </summary>
        [Theory]
        [InlineData("SPCD3D53", "spacom300", "SPACOM")]
        [InlineData("SPCJ4D28", "spacom300", "SPACOM")]
        [InlineData("SACO16D2B", "saco", "SACO")]
        public void CidIsInSchemaOrder(string module, string iedType, string family)
        {
            // No extra templates here, so only the communication and parameter files feed the
            // document.
            XmlDocument cid = CreateCid(module, iedType);
            XmlNamespaceManager ns = Ns(cid);

            // The Private element's text names the product family, which differs by module:
            // SACO16D2B gives SACO, the other two give SPACOM.
            Assert.Equal(family, cid.SelectSingleNode("/s:SCL/s:IED/s:Private[@type='DRAVEVIO_ProductFamily']", ns).InnerText);
            // The space after each namespace URI shows that schemaLocation holds a list of
            // namespace and location pairs.
            Assert.StartsWith("http://www.iec.ch/61850/2003/SCL ", cid.DocumentElement.GetAttribute("schemaLocation", XsiNs));
            Assert.Contains("commonSA.dravevio.com ", cid.DocumentElement.GetAttribute("schemaLocation", XsiNs));
            // Each call checks that the children follow the given order, with repeats of a name
            // allowed.
            AssertOrder(cid.SelectSingleNode("/s:SCL", ns), "Header", "Substation", "IED", "DataTypeTemplates");
            AssertOrder(cid.SelectSingleNode("/s:SCL/s:IED", ns), "Private", "Services", "AccessPoint");
            AssertOrder(cid.SelectSingleNode("/s:SCL/s:DataTypeTemplates", ns), "LNodeType", "DOType", "DAType", "EnumType");
        }

        /// <summary>
        /// A second function template's LN takes its data set and report control along, also when
        /// an earlier data set of that template holds none of the LN's FCDAs.
        /// </summary>
        [Fact]
        public void MergedTemplateBringsLaterDataSet()
        {
            // CreateCid takes file paths, so the extra template is written to a random temporary
            // file and deleted once the CID is built.
            string template = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // dsA holds only a PTOC FCDA, and this template has no PTOC LN. dsB references the
            // PTOV LN and is bound to rcB, so the merge has to look past dsA to find it.
            File.WriteAllText(template, "<SCL xmlns='" + SclNs + "'><Header id='MOD2-A'/><IED name='T'><AccessPoint name='S1'><Server>"
                + "<LDevice inst='LD0'><LN0 lnClass='LLN0' inst='' lnType='T_LLN0'>"
                + "<DataSet name='dsA'><FCDA ldInst='LD0' prefix='' lnClass='PTOC' lnInst='1' doName='Op' fc='ST'/></DataSet>"
                + "<DataSet name='dsB'><FCDA ldInst='LD0' prefix='' lnClass='PTOV' lnInst='1' doName='Op' fc='ST'/></DataSet>"
                + "<ReportControl name='rcB' datSet='dsB'/></LN0><LN prefix='' lnClass='PTOV' inst='1' lnType='T_PTOV'/>"
                + "</LDevice></Server></AccessPoint></IED></SCL>");
            XmlDocument cid = CreateCid("SPCD3D53", "spacom300", template);
            File.Delete(template);
            XmlNamespaceManager ns = Ns(cid);
            const string ln0 = "/s:SCL/s:IED/s:AccessPoint/s:Server/s:LDevice/s:LN0";

            // Both the data set and its report control have to arrive in the module's LN0 after
            // the merge.
            Assert.NotNull(cid.SelectSingleNode(ln0 + "/s:DataSet[@name='dsB']/s:FCDA[@lnClass='PTOV']", ns));
            Assert.NotNull(cid.SelectSingleNode(ln0 + "/s:ReportControl[@name='rcB']", ns));
        }

        /// <summary>
        /// The Bay gets one LNode per LN of each IED, named for the IED that holds it.
        /// </summary>
        [Fact]
        public void SubstationNamesEachLNodeForItsIed()
        {
            // Two IEDs with one logical device each, so the bay should list A/LD1 and then B/LD2.
            XmlDocument scl = new XmlDocument();
            scl.LoadXml("<SCL xmlns='" + SclNs + "'>" + Ied("A", "LD1") + Ied("B", "LD2") + "</SCL>");
            // The document is passed by ref, so the method may replace the reference; scl is read
            // only after the call.
            new SCLFileGenerator.SubstationPart().AddSubstationPart(ref scl, 0);

            // Joins the iedName/ldInst pairs in document order, each followed by a space, so the
            // assert checks both content and order.
            string lnodes = "";
            foreach (XmlElement lnode in scl.SelectNodes("//s:Bay/s:LNode", Ns(scl)))
                lnodes += lnode.GetAttribute("iedName") + "/" + lnode.GetAttribute("ldInst") + " ";
            Assert.Equal("A/LD1 B/LD2 ", lnodes);
        }

        private static string Ied(string name, string ldInst)
        {
            // Each IED has one LDevice holding only an LN0, which yields exactly one LNode per
            // IED.
            return "<IED name='" + name + "'><AccessPoint name='S1'><Server><LDevice inst='" + ldInst + "'>"
                + "<LN0 lnClass='LLN0' inst='' lnType='T'/></LDevice></Server></AccessPoint></IED>";
        }

        private static void AssertOrder(XmlNode parent, params string[] order)
        {
            // last is the order index of the previous child, and each child needs an index at
            // least as large. With Header, Substation, IED, DataTypeTemplates the indices 0, 1, 2,
            // 3 pass, while IED followed by Substation gives 2 then 1 and fails. A child name
            // missing from order gets -1 and always fails, since last never drops below 0.
            int last = 0;
            foreach (XmlNode child in parent.ChildNodes)
            {
                int at = Array.IndexOf(order, child.LocalName);
                Assert.True(at >= last, child.LocalName + " after " + order[last] + " in " + parent.LocalName);
                last = at;
            }
        }
    }
}
