// Stand-in for the host's tool contracts (DRAVEVIO.PCM.PCMInterfaces.Tools) and the host tools
// the package calls by name: the document viewer's verbs and the SCL import ("SCLImport",
// "SCLHandler"), which places under the node one function node per function the SCL file lists
// and makes the node an activated IED.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.PCMInterfaces.Tools
{
    /// <summary>
    /// A document the viewer offers for a node.
    /// </summary>
    public class PCMDocumentVerb
    {
        public PCMDocumentVerb(string caption, string path)
        {
            Caption = caption;
            Path = path;
        }

        public string Caption { get; private set; }
        public string Path { get; private set; }
    }

    public class PCMDocumentVerbCollection : ArrayList
    {
        public int Add(PCMDocumentVerb verb)
        {
            return base.Add(verb);
        }
    }

    /// <summary>
    /// An object type that offers documents for its nodes.
    /// </summary>
    public interface IPCMDocumentViewer
    {
        PCMDocumentVerbCollection GetDocumentVerbs(IPCMNavigatorStructureObject nso);
    }
}

namespace DRAVEVIO.PCM.Framework
{
    /// <summary>
    /// The host's SCL import: reads the functions an SCL file lists (its function-list
    /// descriptions) and creates under the node one node of object type "Module" per function,
    /// with the properties FunctionID and FunctionRevision.
    /// </summary>
    public class SCLImportTool : ISCLImport, IPCMSCLHandler
    {
        private const string COMMON_SA = "commonSA.dravevio.com";

        /// <summary>The files imported so far, with the node they were imported for.</summary>
        public List<KeyValuePair<string, IPCMNavigatorStructureObject>> Imported = new List<KeyValuePair<string, IPCMNavigatorStructureObject>>();

        public void Import(string file, string iedName, IPCMNavigatorStructureObject nso)
        {
            ImportSCL(nso, file);
        }

        public void ImportSCL(IPCMNavigatorStructureObject nso, string file)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            Imported.Add(new KeyValuePair<string, IPCMNavigatorStructureObject>(file, nso));
            // A node configured from an SCL file becomes an activated IED of the project.
            ((DataStructureObject)nso.Dso).DataStructureObjectType = DataStructureObjectType.PRIMAIR_MC_IED_ACTIVATED;
            IPCMNavigatorStructure structure = Structure(nso);
            foreach (IPCMNavigatorStructureObject child in nso.GetAllNodesOnObject())
            {
                if (child.Dso.HasProperty("FunctionID"))
                {
                    structure.DeleteObject(child);
                }
            }
            List<string> done = new List<string>();
            foreach (XmlElement fbRef in doc.GetElementsByTagName("FBRef", COMMON_SA))
            {
                string function = fbRef.InnerText.Trim();
                if (done.Contains(function))
                {
                    continue;
                }
                done.Add(function);
                IPCMNavigatorStructureObject functionNso = structure.CreateObject(nso, "Module", function);
                functionNso.Dso.SetPropertyValue("FunctionID", function);
                functionNso.Dso.SetPropertyValue("FunctionRevision", fbRef.GetAttribute("fbRevision"));
            }
            Console.WriteLine("SCL import: " + file + " into " + nso.Caption + ", " + done.Count + " function(s)");
        }

        public void ExportSCL(IPCMNavigatorStructureObject nso)
        {
            Console.WriteLine("SCL export of " + nso.Caption + " is not part of the stand-in");
        }

        private static IPCMNavigatorStructure Structure(IPCMNavigatorStructureObject nso)
        {
            foreach (IPCMNavigatorStructure structure in nso.Kernel.Navigator.GetStructures())
            {
                if (structure.StructureType == nso.StructureType)
                {
                    return structure;
                }
            }
            return null;
        }
    }
}
