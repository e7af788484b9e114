// Host program stand-in: a plain Parameter Setting Tool window ("PST") for a module. It shows
// the parameters and the menu of the module's functions from the module's brokers, and drives
// the parameter dispatcher the module hands out: read, write, setting group, store on close.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.PCMInterfaces.Tools.PST;
using PST;

namespace PCM
{
    /// <summary>
    /// The parameter setting tool for one module.
    /// </summary>
    public class ParameterToolWindow : ToolWindow
    {
        private IPCMNavigatorStructureObject m_module;
        private IPCMNavigatorStructureObject m_function;
        private IPCMParameterDispatcher m_dispatcher;
        private ComboBox m_functions = new ComboBox();
        private TreeView m_menu = new TreeView();
        private DataGridView m_parameters = new DataGridView();
        private ContextMenuStrip m_verbs = new ContextMenuStrip();

        public ParameterToolWindow(IPCMNavigatorStructureObject module)
            : base("Parameter Setting - " + module.Caption)
        {
            SplitContainer view = new SplitContainer();
            SetView(view);
            m_module = module;
            m_dispatcher = ((IPCMParameterDispatcherBroker)module.PCMObjectType).GetParameterDispatcher();
            m_dispatcher.ParameterJobReadyEvent += OnReady;
            m_dispatcher.ParameterJobStatusEvent += (status, description, count, total) => Log("Status: " + status + " " + count + "/" + total);
            m_functions.DropDownStyle = ComboBoxStyle.DropDownList;
            m_functions.Width = 200;
            foreach (IPCMNavigatorStructureObject function in module.GetAllNodesOnObject().Where(f => f.Dso.HasProperty("FunctionID")))
            {
                m_functions.Items.Add(function);
            }
            m_functions.SelectedIndexChanged += delegate { ShowFunction((IPCMNavigatorStructureObject)m_functions.SelectedItem); };
            AddToBar(m_functions);
            AddButton("Read", delegate { Read(); });
            AddButton("Write", delegate { Write(); });
            Button verbs = AddButton("Setting group...", null);
            verbs.Click += delegate { ShowVerbs(verbs); };
            m_menu.Dock = DockStyle.Fill;
            m_parameters.Dock = DockStyle.Fill;
            view.Panel1.Controls.Add(m_menu);
            view.Panel2.Controls.Add(m_parameters);
            m_parameters.AllowUserToAddRows = false;
            m_parameters.Columns.Add("Caption", "Parameter");
            m_parameters.Columns.Add("Name", "SPA name");
            m_parameters.Columns.Add("Value", "Value");
            m_parameters.Columns[0].ReadOnly = m_parameters.Columns[1].ReadOnly = true;
            FormClosing += delegate { m_dispatcher.Exit(); };
            if (m_functions.Items.Count > 0)
            {
                m_functions.SelectedIndex = 0;
            }
        }

        /// <summary>Shows the function's parameters and menu, from the module's broker.</summary>
        private void ShowFunction(IPCMNavigatorStructureObject function)
        {
            m_function = function;
            IPCMParameterTypeDataBroker broker = (IPCMParameterTypeDataBroker)m_module.PCMObjectType;
            m_parameters.Rows.Clear();
            foreach (ParameterData parameter in (broker.GetParameters(function) ?? new IParameterTypeData[0]).Cast<ParameterData>())
            {
                m_parameters.Rows.Add(parameter.Caption, parameter.Name, parameter.DefaultValue);
            }
            m_menu.Nodes.Clear();
            ParameterMenu menu = broker.GetMenu(function) as ParameterMenu;
            if (menu != null)
            {
                AddMenu(m_menu.Nodes, menu);
                m_menu.ExpandAll();
            }
        }

        private static void AddMenu(TreeNodeCollection nodes, ParameterMenu menu)
        {
            TreeNode node = nodes.Add(menu.Caption + (string.IsNullOrEmpty(menu.Link) ? "" : " (" + menu.Link + ")"));
            foreach (ParameterMenu item in menu.Items)
            {
                AddMenu(node.Nodes, item);
            }
        }

        private PCMParameterDescription[] Shown(bool withValues)
        {
            List<PCMParameterDescription> result = new List<PCMParameterDescription>();
            foreach (DataGridViewRow row in m_parameters.Rows)
            {
                string name = (string)row.Cells[1].Value;
                result.Add(withValues ? new PCMParameterDescription(name, Convert.ToString(row.Cells[2].Value)) : new PCMParameterDescription(name));
            }
            return result.ToArray();
        }

        private void Read()
        {
            try
            {
                m_dispatcher.BeginSession(m_module);
                m_dispatcher.StartParameterReadJob(Shown(false), ParameterJobControl.Direct);
            }
            catch (Exception e)
            {
                Log("Read failed: " + e.Message);
            }
        }

        private void Write()
        {
            try
            {
                m_dispatcher.BeginSession(m_module);
                m_dispatcher.StartParameterWriteJob(Shown(true), ParameterJobControl.Direct);
                m_dispatcher.EndSession();
            }
            catch (Exception e)
            {
                Log("Write failed: " + e.Message);
            }
        }

        private void OnReady(ParameterJobStatus status, PCMParameterDescription[] description)
        {
            if (InvokeRequired)
            {
                Post((ParameterJobReadyEventHandler)OnReady, status, description);
                return;
            }
            Log("Job " + status + ": " + string.Join(", ", description.Select(d => d.Name + "=" + d.Value + " (" + d.Status + ")")));
            // As the host's parameter tool, the parameter data server keeps the values a job read or wrote.
            IParameterDataServer server = m_module.Kernel.GetServiceTool("ParameterDataServer") as IParameterDataServer;
            if (status == ParameterJobStatus.Done && server != null && m_function != null)
            {
                foreach (PCMParameterDescription done in description.Where(d => d.Value != null))
                {
                    IParameter parameter = server.GetParameter(m_function, done.Name);
                    if (parameter != null)
                    {
                        parameter.SetValue(done.Value);
                    }
                }
            }
            foreach (DataGridViewRow row in m_parameters.Rows)
            {
                PCMParameterDescription read = description.FirstOrDefault(d => d.Name == (string)row.Cells[1].Value);
                if (read != null && read.Value != null && status == ParameterJobStatus.Done)
                {
                    row.Cells[2].Value = read.Value.ToString();
                }
            }
        }

        /// <summary>The dispatcher's verbs for the function (the setting group), as a menu.</summary>
        private void ShowVerbs(Control anchor)
        {
            m_verbs.Items.Clear();
            PCMVerbCollection verbs = m_function == null ? null : m_dispatcher.GetVerbs(m_function);
            if (verbs == null)
            {
                Log("No setting group for this module");
                return;
            }
            foreach (PCMVerb root in verbs)
            {
                root.PerformPopup(m_function);
                foreach (PCMVerb verb in root.PCMVerbs)
                {
                    PCMVerb sub = verb;
                    ToolStripMenuItem item = new ToolStripMenuItem(root.Text + ": " + sub.Text);
                    item.Checked = sub.Checked;
                    item.Click += delegate
                    {
                        sub.PerformClick(m_function);
                        root.PerformPopup(m_function);
                        if (!item.Checked && sub.Checked)
                        {
                            Log(root.Text + " set to " + sub.Text);
                        }
                    };
                    m_verbs.Items.Add(item);
                }
            }
            m_verbs.Show(anchor, new Point(0, anchor.Height));
        }
    }
}
