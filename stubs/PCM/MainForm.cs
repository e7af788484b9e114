// Host program stand-in: the main window. The project tree, the selected node's property grid,
// its verbs and document verbs on right-click, and a Tools menu with the tools the selected
// node's object type names.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.PCM.Framework;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools;

namespace PCM
{
    /// <summary>
    /// The host's main window.
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>The tool windows by tool name; each opens for the selected node.</summary>
        public static Dictionary<string, Func<IPCMNavigatorStructureObject, Form>> ToolWindows = new Dictionary<string, Func<IPCMNavigatorStructureObject, Form>>
        {
            { "DRHToolPCM600", nso => new DRToolWindow(nso) },
            { "PST", nso => new ParameterToolWindow(nso) },
            { "Signal Monitoring", nso => new MonitoringToolWindow(nso) }
        };

        private ExampleProject m_project;
        private TreeView m_tree = new TreeView();
        private PropertyGrid m_grid = new PropertyGrid();
        private ToolStripMenuItem m_tools = new ToolStripMenuItem("Tools");
        private ToolStripStatusLabel m_status = new ToolStripStatusLabel();
        private ImageList m_icons = new ImageList();
        private List<IPCMNavigatorStructure> m_shown = new List<IPCMNavigatorStructure>();

        public MainForm(ExampleProject project)
        {
            m_project = project;
            Text = "PCM - " + project.Kernel.ProductID;
            Size = new Size(900, 600);
            MenuStrip menu = new MenuStrip();
            ToolStripMenuItem view = new ToolStripMenuItem("View");
            m_shown.Add(project.NodeTypeView);
            m_shown.Add(project.Communication);
            foreach (IPCMNavigatorStructure structure in project.Kernel.GetStructures())
            {
                IPCMNavigatorStructure shown = structure;
                ToolStripMenuItem item = new ToolStripMenuItem(shown.StructureType.ToString());
                item.Checked = m_shown.Contains(shown);
                item.Click += delegate
                {
                    item.Checked = !item.Checked;
                    if (item.Checked) m_shown.Add(shown); else m_shown.Remove(shown);
                    FillTree();
                };
                view.DropDownItems.Add(item);
            }
            menu.Items.Add(view);
            menu.Items.Add(m_tools);
            m_tools.DropDownOpening += delegate { FillTools(); };
            SplitContainer split = new SplitContainer();
            split.Dock = DockStyle.Fill;
            Load += delegate { split.SplitterDistance = 450; };
            StatusStrip statusStrip = new StatusStrip();
            statusStrip.Items.Add(m_status);
            m_tree.ImageList = m_icons;
            m_tree.Dock = DockStyle.Fill;
            m_tree.HideSelection = false;
            m_grid.Dock = DockStyle.Fill;
            split.Panel1.Controls.Add(m_tree);
            split.Panel2.Controls.Add(m_grid);
            Controls.Add(split);
            Controls.Add(menu);
            Controls.Add(statusStrip);
            MainMenuStrip = menu;
            m_tree.AfterSelect += delegate { Select(Selected); };
            m_tree.NodeMouseClick += OnNodeMouseClick;
            m_grid.PropertyValueChanged += delegate { m_grid.Refresh(); };
            foreach (PCMNavigatorStructure structure in new PCMNavigatorStructure[] { project.Plant, project.Communication })
            {
                structure.Changed += delegate { if (IsHandleCreated && !IsDisposed) BeginInvoke((MethodInvoker)FillTree); };
            }
            FillTree();
        }

        /// <summary>The node selected in the tree.</summary>
        public IPCMNavigatorStructureObject Selected
        {
            get { return m_tree.SelectedNode == null ? null : (IPCMNavigatorStructureObject)m_tree.SelectedNode.Tag; }
        }

        /// <summary>Makes the node the selected one of its structure and the active structure.</summary>
        private void Select(IPCMNavigatorStructureObject nso)
        {
            if (nso == null)
            {
                return;
            }
            IPCMNavigatorStructure structure = m_project.Kernel.GetStructure(nso.StructureType);
            structure.SelectedObject = nso;
            m_project.Kernel.ActiveStructure = structure;
            m_grid.SelectedObject = new NodeProperties(nso);
            m_status.Text = nso.PCMObjectType.Name + ": " + nso.PCMObjectType.Description + " (group: " + nso.PCMObjectType.Group + ")";
        }

        private void FillTree()
        {
            IPCMNavigatorStructureObject selected = Selected;
            m_tree.BeginUpdate();
            m_tree.Nodes.Clear();
            m_icons.Images.Clear();
            m_icons.Images.Add(new Bitmap(16, 16));
            foreach (IPCMNavigatorStructure structure in m_shown)
            {
                AddNode(m_tree.Nodes, structure.GetRoot(), selected);
            }
            m_tree.ExpandAll();
            m_tree.EndUpdate();
            if (Selected == null)
            {
                // The selected node was deleted.
                m_grid.SelectedObject = null;
                m_status.Text = "";
            }
        }

        private void AddNode(TreeNodeCollection nodes, IPCMNavigatorStructureObject nso, IPCMNavigatorStructureObject selected)
        {
            TreeNode node = nodes.Add(nso.Caption + " [" + nso.PCMObjectType.Name + "]");
            Image icon = nso.PCMObjectType.Icon;
            if (icon != null)
            {
                m_icons.Images.Add(icon);
                node.ImageIndex = node.SelectedImageIndex = m_icons.Images.Count - 1;
            }
            node.Tag = nso;
            if (selected != null && nso.Dso == selected.Dso && nso.StructureType == selected.StructureType)
            {
                m_tree.SelectedNode = node;
            }
            foreach (IPCMNavigatorStructureObject child in nso.GetAllNodesOnObject())
            {
                AddNode(node.Nodes, child, selected);
            }
        }

        private void OnNodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Button != MouseButtons.Right)
            {
                return;
            }
            m_tree.SelectedNode = e.Node;
            IPCMNavigatorStructureObject nso = (IPCMNavigatorStructureObject)e.Node.Tag;
            ContextMenuStrip menu = new ContextMenuStrip();
            AddVerbs(menu.Items, nso.PCMObjectType.GetVerbs(nso), nso);
            IPCMDocumentViewer viewer = nso.PCMObjectType as IPCMDocumentViewer;
            if (viewer != null)
            {
                menu.Items.Add(new ToolStripSeparator());
                foreach (PCMDocumentVerb verb in viewer.GetDocumentVerbs(nso))
                {
                    PCMDocumentVerb document = verb;
                    menu.Items.Add(document.Caption, null, delegate { MessageBox.Show(this, document.Path, document.Caption); });
                }
            }
            menu.Show(m_tree, e.Location);
        }

        /// <summary>Adds the visible verbs, with their sub-verbs, as menu items.</summary>
        private void AddVerbs(ToolStripItemCollection items, PCMVerbCollection verbs, IPCMNavigatorStructureObject nso)
        {
            if (verbs == null)
            {
                return;
            }
            foreach (PCMVerb verb in verbs)
            {
                if (!verb.Visible)
                {
                    continue;
                }
                PCMVerb current = verb;
                ToolStripMenuItem item = new ToolStripMenuItem(current.Text);
                item.Checked = current.Checked;
                if (current.PCMVerbs.Count > 0)
                {
                    item.DropDownOpening += delegate
                    {
                        current.PerformPopup(nso);
                        item.DropDownItems.Clear();
                        AddVerbs(item.DropDownItems, current.PCMVerbs, nso);
                    };
                    item.DropDownItems.Add("...");
                }
                else
                {
                    item.Click += delegate { current.PerformClick(nso); FillTree(); Select(Selected); };
                }
                items.Add(item);
            }
        }

        private void FillTools()
        {
            m_tools.DropDownItems.Clear();
            IPCMNavigatorStructureObject nso = Selected;
            string[] tools = nso == null ? null : nso.PCMObjectType.ObjectTools;
            if (tools == null)
            {
                m_tools.DropDownItems.Add("(no tools for this node)").Enabled = false;
                return;
            }
            foreach (string tool in tools)
            {
                string name = tool;
                m_tools.DropDownItems.Add(name, null, delegate { OpenTool(name, nso); });
            }
        }

        /// <summary>Opens a tool's window for the node, as the host runs a tool.</summary>
        public void OpenTool(string name, IPCMNavigatorStructureObject nso)
        {
            Func<IPCMNavigatorStructureObject, Form> open;
            if (!ToolWindows.TryGetValue(name, out open))
            {
                MessageBox.Show(this, "The tool " + name + " is not part of this host stand-in.", name);
                return;
            }
            RunningTool running = new RunningTool(name);
            m_project.Kernel.RunningTools.Add(running);
            Form window = open(nso);
            window.FormClosed += delegate { m_project.Kernel.RunningTools.Remove(running); };
            window.Show(this);
        }
    }
}
