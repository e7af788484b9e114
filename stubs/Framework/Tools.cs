// Stand-in for the host's tool contracts (DRAVEVIO.PCM.PCMInterfaces.Tools) and the host tools
// the package calls by name: the document viewer's verbs and the SCL import ("SCLImport",
// "SCLHandler"), which places one function node per function the SCL file lists under the module
// whose logical device refers to it (the child of the node whose communication node bears the
// device's name), else under the node, and makes the node and each such module an activated IED.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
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
    /// descriptions) and creates one node of object type "Module" per function, with the
    /// properties FunctionID and FunctionRevision, under the module of each logical device whose
    /// LNs refer to the function, or under the node when none does.
    /// </summary>
    public class SCLImportTool : ISCLImport, IPCMSCLHandler
    {
        private const string COMMON_SA = "commonSA.dravevio.com";
        private const string SCL = "http://www.iec.ch/61850/2003/SCL";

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
            IPCMNavigatorStructure structure = Structure(nso, nso.StructureType);
            IPCMNavigatorStructure communication = Structure(nso, DataStructureType.CommunicationStructure);
            foreach (IPCMNavigatorStructureObject child in nso.GetAllNodesOnObject().SelectMany(c => c.GetAllNodesOnObject()).Concat(nso.GetAllNodesOnObject()))
            {
                if (child.Dso.HasProperty("FunctionID"))
                {
                    structure.DeleteObject(child);
                }
            }
            XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("scl", SCL);
            ns.AddNamespace("commonSA", COMMON_SA);
            foreach (XmlElement fbRef in doc.SelectNodes("//scl:Private[@type='DRAVEVIO_CommonSA_FunctionListDescriptions']//commonSA:FBRef", ns))
            {
                string function = fbRef.InnerText.Trim();
                List<IPCMNavigatorStructureObject> holders = new List<IPCMNavigatorStructureObject>();
                foreach (XmlAttribute device in doc.SelectNodes("//scl:LDevice[scl:LN/scl:Private[@type='DRAVEVIO_CommonSA_FunctionInstanceRef']='" + ((XmlElement)fbRef.ParentNode).GetAttribute("id") + "']/@inst", ns))
                {
                    foreach (IPCMNavigatorStructureObject module in nso.GetAllNodesOnObject())
                    {
                        IPCMNavigatorStructureObject communicationNode = communication.GetObject(module.Dso);
                        if (communicationNode != null && communicationNode.Caption == device.Value)
                        {
                            holders.Add(module);
                        }
                    }
                }
                foreach (IPCMNavigatorStructureObject holder in holders.Count > 0 ? holders : new List<IPCMNavigatorStructureObject> { nso })
                {
                    if (holder.GetAllNodesOnObject().Any(f => function.Equals(f.Dso.GetPropertyValue("FunctionID"))))
                    {
                        continue;
                    }
                    ((DataStructureObject)holder.Dso).DataStructureObjectType = DataStructureObjectType.PRIMAIR_MC_IED_ACTIVATED;
                    IPCMNavigatorStructureObject functionNso = structure.CreateObject(holder, "Module", function);
                    functionNso.Dso.SetPropertyValue("FunctionID", function);
                    functionNso.Dso.SetPropertyValue("FunctionRevision", fbRef.GetAttribute("fbRevision"));
                }
            }
            Console.WriteLine("SCL import: " + file + " into " + nso.Caption);
        }

        public void ExportSCL(IPCMNavigatorStructureObject nso)
        {
            Console.WriteLine("SCL export of " + nso.Caption + " is not part of the stand-in");
        }

        private static IPCMNavigatorStructure Structure(IPCMNavigatorStructureObject nso, DataStructureType type)
        {
            foreach (IPCMNavigatorStructure structure in nso.Kernel.Navigator.GetStructures())
            {
                if (structure.StructureType == type)
                {
                    return structure;
                }
            }
            return null;
        }
    }
}
