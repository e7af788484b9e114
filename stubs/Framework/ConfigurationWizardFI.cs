// Stand-in for the library DRAVEVIO.FI.ConfigurationWizard (not in the repository), written from
// its callers in the rack object type: the COM600 module-selection dialog and the helper that
// inserts and deletes module nodes.
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.FI.ConfigurationWizard
{
    /// <summary>
    /// Lets the user pick, in order, the modules of a rack among those the package's module
    /// mapping file names (of one family, SACO or SPACOM), and writes the choice into the rack's
    /// properties.
    /// </summary>
    public class COM610Configuration : Form
    {
        private static readonly string[] s_counts = { "One", "Two", "Three", "Four" };
        private IPCMNavigatorStructureObject m_nso;
        private ListBox m_available = new ListBox();
        private ListBox m_chosen = new ListBox();

        public COM610Configuration(IPCMNavigatorStructureObject nso)
        {
            m_nso = nso;
            Text = "Generate Configuration";
            ClientSize = new Size(420, 300);
            m_available.SetBounds(10, 10, 180, 240);
            m_chosen.SetBounds(230, 10, 180, 240);
            Button add = new Button();
            add.Text = ">";
            add.SetBounds(195, 100, 30, 25);
            add.Click += delegate
            {
                if (m_available.SelectedItem == null || m_chosen.Items.Count >= 4)
                {
                    return;
                }
                // As in the rack's configuration wizard, one rack holds SACO or SPACOM modules, not both.
                if (m_chosen.Items.Count > 0 && m_chosen.Items[0].ToString().StartsWith("SACO") != m_available.SelectedItem.ToString().StartsWith("SACO"))
                {
                    MessageBox.Show("SACO modules and SPACOM Modules cannot co-exist in a given rack");
                    return;
                }
                m_chosen.Items.Add(m_available.SelectedItem);
            };
            Button remove = new Button();
            remove.Text = "<";
            remove.SetBounds(195, 130, 30, 25);
            remove.Click += delegate { if (m_chosen.SelectedIndex >= 0) m_chosen.Items.RemoveAt(m_chosen.SelectedIndex); };
            Button ok = new Button();
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            ok.SetBounds(250, 260, 75, 25);
            Button cancel = new Button();
            cancel.Text = "Cancel";
            cancel.DialogResult = DialogResult.Cancel;
            cancel.SetBounds(335, 260, 75, 25);
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.AddRange(new Control[] { m_available, m_chosen, add, remove, ok, cancel });
            foreach (string module in MappedModules(Path.Combine(nso.Dso.GetPropertyValue("FolderPath").ToString(), "SPACOM_module_mappings.xml")))
            {
                m_available.Items.Add(module);
            }
        }

        /// <summary>Every module name the mapping file's terminals list, once each.</summary>
        private static ArrayList MappedModules(string mappingFile)
        {
            ArrayList modules = new ArrayList();
            XmlDocument doc = new XmlDocument();
            doc.Load(mappingFile);
            foreach (XmlElement module in doc.SelectNodes("//terminal/module"))
            {
                if (!modules.Contains(module.InnerText.Trim()))
                {
                    modules.Add(module.InnerText.Trim());
                }
            }
            return modules;
        }

        /// <summary>The chosen module names, in slot order.</summary>
        public ArrayList SelectedModules
        {
            get { return new ArrayList(m_chosen.Items); }
        }

        /// <summary>Writes the chosen configuration into the rack's properties: a custom rack
        /// (IEDType NA) of the chosen family, its module count and slots.</summary>
        public void UplaodPropertyBag()
        {
            ArrayList modules = SelectedModules;
            if (modules.Count == 0)
            {
                return;
            }
            string family = modules[0].ToString().StartsWith("SACO") ? "SACO" : "SPACOM";
            m_nso.Dso.SetPropertyValue("IEDType", "NA");
            m_nso.Dso.SetPropertyValue("TypeOfModule", family);
            m_nso.Dso.SetPropertyValue(family + "NumberOfModules", s_counts[modules.Count - 1]);
            for (int i = 0; i < modules.Count; i++)
            {
                m_nso.Dso.SetPropertyValue(family.ToLower() + "Module" + (i + 1), modules[i].ToString());
            }
            m_nso.Dso.SetPropertyValue("ConfiguredRack", true);
        }
    }

    /// <summary>
    /// Inserts module nodes under a rack (or its parent) and deletes nodes.
    /// </summary>
    public class COMGenerateImport
    {
        private IPCMNavigatorStructureObject m_nso;

        public COMGenerateImport(IPCMNavigatorStructureObject nso)
        {
            m_nso = nso;
        }

        private IPCMNavigatorStructure Structure()
        {
            foreach (IPCMNavigatorStructure structure in m_nso.Kernel.Navigator.GetStructures())
            {
                if (structure.StructureType == m_nso.StructureType)
                {
                    return structure;
                }
            }
            return null;
        }

        /// <summary>Creates a "SPACOM_module" node for the module under the parent, captioned
        /// and with the Module-Name of the module.</summary>
        public IPCMNavigatorStructureObject insertSPACOMModule(IPCMNavigatorStructureObject parent, string module, int instance)
        {
            IPCMNavigatorStructureObject nso = Structure().CreateObject(parent, "SPACOM_module", module);
            nso.Dso.CreatePropertySpec(new DRAVEVIO.PCM.Data.PropertySpec("Module-Name", typeof(string)), "General", module);
            return nso;
        }

        /// <summary>Deletes the nodes.</summary>
        public void DeleteNodes(IPCMNavigatorStructureObject[] nsos)
        {
            IPCMNavigatorStructure structure = Structure();
            foreach (IPCMNavigatorStructureObject nso in nsos)
            {
                structure.DeleteObject(nso);
            }
        }
    }
}
