/*
 * Runs a multi-page configuration dialog that fills a rack-type target object with module child
 * objects in the plant and communication structures. The host calls SetWizardControl, then
 * SetTargetObject, and takes the pages from GetWizardPages. The communication wizard's pages are
 * spliced in after the first page, and Next/Back are rerouted through per-page offset tables and a
 * back stack. Offline, modules come from combo boxes filled from WizardXML; online, a module count
 * is chosen and a scan identifies each module or fetches a configuration file by FTP. Finish
 * writes the result into the target's properties; Cancel rolls back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Crownwood.DotNetMagic.Controls;
using Crownwood.DotNetMagic.Forms;
using DRAVEVIO.PCM.CP.Common.FTPClient;
using DRAVEVIO.PCM.Communication;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.PCMConfigurationWizard;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

namespace ObjectTypeWizard
{
    /// <summary>
    /// Object Type Wizard
    /// </summary>
    public class ObjectTypeWizardMain : WizardDialog, IPCMConfigurationWizard, IDisposable
    {
        #region Constants

        /// <summary>
        /// Serves both as a rack-type item in rackTypeComboBox and as a name prefix: modules and
        /// relay keys starting with it are grouped apart from all others in the combo filling, scan
        /// check and property upload code.
        /// </summary>
        private const string SACO = "SACO";
        /// <summary>
        /// Both relative image folders end in a directory separator so a file name can be appended
        /// with plain string concatenation, as in PATH_MODULE_IMAGES + "BLANK.jpg"; the result is
        /// then combined with ConnectivityPackagePath.
        /// </summary>
        private static readonly string PATH_RELAY_IMAGES = Path.Combine("Images", "RelayImages") + Path.DirectorySeparatorChar;
        private static readonly string PATH_MODULE_IMAGES = Path.Combine("Images", "ModuleImages") + Path.DirectorySeparatorChar;
        /// <summary>
        /// Unlike the two image paths, this is a literal with a backslash; Initialize passes it to
        /// Path.Combine between the package folder and the language folder.
        /// </summary>
        private const string PATH_HELP_FILES = @"Help\";
        /// <summary>
        /// Name of the file requested from the gateway over FTP in StartFTPSession and then loaded
        /// as XML from the target folder in scanButton_Click; both sides must use the same name.
        /// </summary>
        private const string FILE_NAME = "SPAZC40x.cid";

        #endregion Constants

        #region Member Variables

        /// <summary>
        /// Created on demand by SetCommunication and set back to null by EndCommunication, so each
        /// ModuleIdentification call starts a fresh session and repeated EndCommunication calls do
        /// nothing.
        /// </summary>
        private PCMCommunicationWrapper communicationWrapper;
        /// <summary>
        /// Module name to description table read through WizardXML.GetModulesFromXML(); its keys
        /// also decide which names each slot combo box offers. Lookups against it ignore case in
        /// insertSPACOMModule, ModuleIdentification and SelectedModules_SelectedIndexChanged but
        /// are exact in AddControls.
        /// </summary>
        private Hashtable m_Modules = null;
        /// <summary>
        /// Relay name to description table, replaced on every rack change by
        /// WizardXML.GetTypesFromXML() and read by DisplayLabel and FillProductComboBoxes.
        /// </summary>
        private Hashtable m_Racks = new Hashtable();
        private string[] m_AsSWRevisions = new string[0];
        private string[] m_AsSWRevisionDescriptions = new string[0];
        private string[] m_AsModuleIdentificationParameters = new string[0];
        private string[] m_AsModuleIdentificationParameterValues = new string[0];
        /// <summary>
        /// Holds the page index pushed each time wizardControl_NextClick takes over navigation;
        /// wizardControl_BackClick pops it, so every rerouted Next is undone by one rerouted Back.
        /// </summary>
        private Stack BackIndex;
        /// <summary>
        /// Number of pages handed over by the communication wizard; it decides the layout of
        /// wizardPages and the contents of both offset tables.
        /// </summary>
        private int m_NumOfCommunicationWizardPages = 0;
        /// <summary>
        /// Per-page offsets for Next: from page n the wizard goes to n + offset[n] + 1, so a zero
        /// entry means the plain next page. The online and offline tables give the two paths their
        /// own page order over the same array.
        /// </summary>
        private int[] m_WizardPageOnlineOffsetValues;
        private int[] m_WizardPageOfflineOffsetValues;
        /// <summary>
        /// Scratch enumerator shared by several lookups; each one reassigns it from GetEnumerator
        /// before looping, so no value carries from one method to another.
        /// </summary>
        private IDictionaryEnumerator hashEnumerator;
        /// <summary>
        /// True until RelayModuleSelection_Enter has filled the rack, product and slot selections;
        /// choosing the online path sets it back to true so that returning to offline fills them
        /// again.
        /// </summary>
        private bool m_OfflinePathNotInitialized = true;
        private bool m_OnlinePathNotInitialized = true;
        /// <summary>
        /// Module count chosen in moduleCountComboBox for the online path; it sizes the address
        /// rows and scan slots in AddControls and bounds the insert loop in InsertObjects.
        /// </summary>
        private int m_OnlineNoOfModules = 0;
        /// <summary>
        /// Target object set by SetTargetObject; most methods read its Dso properties and child
        /// nodes, so they depend on that call having run.
        /// </summary>
        private IPCMNavigatorStructureObject nso;
        private DataStructureObject dso;
        /// <summary>
        /// Host control whose Next, Back and Finish states each page handler sets; assigned in
        /// SetWizardControl and already used by SetTargetObject, so SetWizardControl must come
        /// first.
        /// </summary>
        private IPCMConfigurationWizardControl parentWizard;
        /// <summary>
        /// Result of the last parameter read job, written by the communication callbacks before mre
        /// is set and read by ModuleIdentification after its wait returns; volatile so the waiting
        /// thread sees the written values.
        /// </summary>
        private volatile ParameterJobStatus jobStatus;
        private volatile PCMParameterDescription[] jobDesc;
        /// <summary>
        /// Signals the end of a read job; created in SetTargetObject, reset before each job in
        /// ModuleIdentification and set by either callback.
        /// </summary>
        private ManualResetEvent mre;
        /// <summary>
        /// Package folder read from the target's FolderPath property in Initialize; every image and
        /// help path is built from it.
        /// </summary>
        public string ConnectivityPackagePath = string.Empty;
        /// <summary>
        /// Reader for the rack, relay type and module lists; created in Initialize, so the combo
        /// handlers that use it need SetTargetObject to have run.
        /// </summary>
        private WizardXML ReadXml;
        /// <summary>
        /// Full relay names (product, space, module text) offered for the current rack, collected
        /// by FillProductComboBoxes and searched by UpdateRelayName to match the slot picks;
        /// cleared on each rack change.
        /// </summary>
        private ArrayList relayTypes = new ArrayList();
        /// <summary>
        /// Upper-case module names picked in the slot combo boxes, in slot order with blank picks
        /// left out; rebuilt by UpdateSelectedModules and used for address rows, object creation,
        /// CID validation and the offline property upload.
        /// </summary>
        private ArrayList m_SelectedModules = new ArrayList();
        /// <summary>
        /// One entry per online module: AddControls fills it with empty strings and
        /// ModuleIdentification replaces them with identified names; it stays null until
        /// AddControls has run on the online path.
        /// </summary>
        private ArrayList m_ScannedModules = null;
        /// <summary>
        /// Right edge in pixels of the last offline module picture, set by AddControls; the address
        /// pages widen the form to sz + 32 when it is narrower than this.
        /// </summary>
        private int sz = 0;
        /// <summary>
        /// Slot counters for ModuleIdentification: i picks the next Module label to fill and j the
        /// next description label; scanButton_Click sets both to zero before a scan.
        /// </summary>
        private int i = 0;
        private int j = 0;
        private int count = 0;
        /// <summary>
        /// Protocol text set by generateButton_TextChanged from resource strings;
        /// insertSPACOMModule and ModuleIdentification treat only the literal "SPA" as the
        /// address-and-description caption case.
        /// </summary>
        private string selectedProtocol = string.Empty;
        /// <summary>
        /// Source of the pages inserted between the first page and relay selection; it receives the
        /// same host control and target object as this wizard.
        /// </summary>
        private IPCMConfigurationWizard communicationWizard;
        /// <summary>
        /// Module object most recently created by insertSPACOMModule; the rest of that method sets
        /// its name, address and caption through this field.
        /// </summary>
        private IPCMNavigatorStructureObject SPACOMModuleNso = null;
        private IEC61850Configuration m_iecConfiguration = null;
        /// <summary>
        /// Names of the target's existing module children and their address values, gathered in
        /// SetTargetObject; an address is recorded only for named children carrying one of the two
        /// address properties, so the two lists may differ in length.
        /// </summary>
        private ArrayList m_childNsoNames = null;
        private ArrayList m_childNsosAddress = null;
        private FTPSession m_ftpSession = null;
        /// <summary>
        /// Local path of the file fetched by StartFTPSession; importButton_Click uses it as the
        /// import source on the online path.
        /// </summary>
        private string m_ftpFilePath = string.Empty;
        /// <summary>
        /// Set by InsertObjects and cleared by GetWizardPages; on Cancel it chooses between
        /// deleting created children and restoring the saved addresses.
        /// </summary>
        private bool m_ModulesCreated = false;
        /// <summary>
        /// Marks that a generate or insert ran; together with m_selectedIndex it decides whether
        /// UploadOfflinePropertyBag stores the current combo selection or the product captured at
        /// the generate click.
        /// </summary>
        private bool m_generated = false;
        /// <summary>
        /// Set by the FTP worker thread and read on the UI thread only after Join, which orders the
        /// write before the read.
        /// </summary>
        private bool m_GotFile = false;
        /// <summary>
        /// True after a successful scan; scanPage_Enter enables Next only while it is set, and a
        /// new module count or a changed online address clears it.
        /// </summary>
        private bool m_Scanned = false;

        /// <summary>
        /// Product combo index captured at the last generate or import click; -2 means no click
        /// happened yet and -1 means the custom product with no selected item.
        /// </summary>
        private int m_selectedIndex = -2;
        /// <summary>
        /// Cache for GetSPAZCNso; a null value is not treated as cached, so the lookup runs again
        /// on each access until it finds an object.
        /// </summary>
        private IPCMNavigatorStructureObject m_spazcNso = null;
        /// <summary>
        /// Slot controls built by AddImageControls, one per module position; the combo names end in
        /// the one-based slot digit that SelectedModules_SelectedIndexChanged parses back into an
        /// array index.
        /// </summary>
        private Label[] modulesLabel;
        private ComboBox[] modulesComboBox;
        private PictureBox[] modulesPictureBox;
        /// <summary>
        /// Pages actually shown, in the order the offset tables refer to; rebuilt by
        /// InitializeWizardPageArray on every GetWizardPages call.
        /// </summary>
        private WizardPage[] wizardPages;
        private WizardPage[] importedWizardPages;
        // Object used to store the wizards resource strings in the language of the current culture.
        public static ResourceManager resourceManager = new ResourceManager("ObjectTypeWizard.Dyn_WizardUITexts", Assembly.GetExecutingAssembly());
        /// <summary>
        /// Its HelpNamespace is set in Initialize, and its per-page keywords and navigators are
        /// what SetHelp forwards to the host control.
        /// </summary>
        public HelpProvider helpProvider;
        private System.Windows.Forms.Panel configurationModelabelPanel;
        private System.Windows.Forms.Panel relayModuleSelectionPanel;
        private System.Windows.Forms.RadioButton offlineConfigurationRadio;
        private System.Windows.Forms.GroupBox relayModuleGroup;
        private System.Windows.Forms.Label relayModuleStringLabel;
        private Crownwood.DotNetMagic.Controls.WizardPage onlineOffline;
        private Crownwood.DotNetMagic.Controls.WizardPage relayModuleSelection;
        private System.Windows.Forms.NumericUpDown spaAdressNumUpDown2;
        private System.Windows.Forms.NumericUpDown spaAdressNumUpDown3;
        private System.Windows.Forms.HScrollBar hScrollBar1;
        private System.Windows.Forms.Label configurationModeLabel;
        private System.Windows.Forms.GroupBox configurationModeGroup;
        private System.Windows.Forms.Panel configuratioModePanel;
        private System.Windows.Forms.RadioButton onlineConfigurationRadio;
        private Crownwood.DotNetMagic.Controls.WizardPage SPAAdress;
        private System.Windows.Forms.PictureBox relayPicture;
        private System.Windows.Forms.Label SPACOMFamilyLabel;
        private System.Windows.Forms.ComboBox rackTypeComboBox;
        private System.Windows.Forms.Label relayDescriptionLabel;
        private Crownwood.DotNetMagic.Controls.WizardPage generatePage;
        private Crownwood.DotNetMagic.Controls.WizardPage finishPage;
        private System.Windows.Forms.Label generateLabel;
        private System.Windows.Forms.Button generateButton;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox productComboBox;
        private System.Windows.Forms.ComboBox moduleComboBox;
        private System.Windows.Forms.PictureBox pictureBox7;
        private System.Windows.Forms.GroupBox imageGroupBox;
        private Crownwood.DotNetMagic.Controls.WizardPage modulesSelectionPage;
        private System.Windows.Forms.Label scanLabel;
        private System.Windows.Forms.Button scanButton;
        private Crownwood.DotNetMagic.Controls.WizardPage scanPage;
        private System.Windows.Forms.GroupBox scannedIamgegroupBox;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.PictureBox powerModuleImage;
        private System.Windows.Forms.Panel SPAAdressPanel;
        private System.Windows.Forms.Label SPAAdressLabel;
        private Crownwood.DotNetMagic.Controls.WizardPage IEC61850Adress;
        private System.Windows.Forms.GroupBox SPAAdressGroupBox;
        private System.Windows.Forms.Label modulesSelectionLabel;
        private System.Windows.Forms.ComboBox moduleCountComboBox;
        private System.Windows.Forms.Label noOfModuleslabel;
        private System.Windows.Forms.GroupBox modulesSelectionGroupBox;
        private System.Windows.Forms.Panel modulesSelectionPanel;
        private System.Windows.Forms.Panel SPAAdressOnlinePanel;
        private System.Windows.Forms.Panel SPAAdressOfflinePanel;

        /// <summary>
        /// Set by SPAAdress_Leave when a typed address differs from the one stored on a child; only
        /// then is the online scan page rebuilt.
        /// </summary>
        private bool m_Changed = false;
        /// <summary>
        /// Copy of the child addresses taken in SetTargetObject, before SPAAdress_Leave can change
        /// them; wizardControl_CancelClick writes these back by position.
        /// </summary>
        private ArrayList m_oldAddresses = null;
        /// <summary>
        /// True on the online (scan) path; both radio handlers keep it in step, and nearly every
        /// page, insert and upload method branches on it.
        /// </summary>
        private bool m_OnlinePathSelected = false;
        private System.ComponentModel.IContainer components = null;
        private System.ComponentModel.ComponentResourceManager resources = null;

        #endregion Member Variables

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public ObjectTypeWizardMain()
        {
            this.BackIndex = new Stack();
            // InitializeComponent has to run before the wiring below, because every handler
            // attaches to a page or control it creates.
            InitializeComponent();
            //Attaching loading events to different pages in the wizard control.
            this.relayModuleSelection.Enter += new EventHandler(RelayModuleSelection_Enter);
            this.modulesSelectionPage.Enter += new EventHandler(this.ModuleSelectionPage_Enter);
            this.generatePage.Enter += new EventHandler(this.generatePage_Enter);
            this.SPAAdress.Enter += new EventHandler(this.SPAAdress_Enter);
            this.SPAAdress.Leave += new EventHandler(this.SPAAdress_Leave);
            this.IEC61850Adress.Enter += new EventHandler(this.IEC61850Adress_Enter);
            this.onlineOffline.Enter += new EventHandler(this.OnlineOffline_Enter);
            this.finishPage.Enter += new EventHandler(this.finishPage_Enter);
            this.scanPage.Enter += new EventHandler(this.scanPage_Enter);

            //event handlers
            this.generateButton.TextChanged += new EventHandler(this.generateButton_TextChanged);
            // The two relay combo handlers are attached by method group;
            // FillRelayTypeCompoSelections, UpdateRelayName and FillProductComboBoxes detach and
            // reattach them to change selections without running the refill cascade.
            this.moduleComboBox.SelectedIndexChanged += this.moduleComboBox_SelectedIndexChanged;
            this.productComboBox.SelectedIndexChanged += this.productComboBox_SelectedIndexChanged;
            this.moduleCountComboBox.SelectedIndexChanged += new EventHandler(this.moduleCountComboBox_SelectedIndexChanged);
            this.scanButton.Click += new EventHandler(this.scanButton_Click);
            this.rackTypeComboBox.SelectedIndexChanged += new EventHandler(this.rackTypeComboBox_SelectedIndexChanged);
            // Instanciate class that handles the user IED sellection
            communicationWizard = new CommunicationConfigWizard();
            // Replaced by the table read from XML in Initialize; this empty table only covers
            // lookups made before SetTargetObject.
            m_Modules = new Hashtable();
        }

        #endregion Constructor

        #region Windows Forms Base Code

        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing">disposing</param>
        protected override void Dispose(bool disposing)
        {
            // Releases designer components only on an explicit dispose; the IDisposable.Dispose
            // implementation further down clears its references first and reaches this override
            // through base.Dispose().
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #region Wizard-Generated Code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ObjectTypeWizardMain));
            this.onlineOffline = new Crownwood.DotNetMagic.Controls.WizardPage();
            this.configurationModelabelPanel = new System.Windows.Forms.Panel();
            this.configurationModeLabel = new System.Windows.Forms.Label();
            this.configurationModeGroup = new System.Windows.Forms.GroupBox();
            this.configuratioModePanel = new System.Windows.Forms.Panel();
            this.onlineConfigurationRadio = new System.Windows.Forms.RadioButton();
            this.offlineConfigurationRadio = new System.Windows.Forms.RadioButton();
            this.helpProvider = new System.Windows.Forms.HelpProvider();
            this.relayModuleSelection = new Crownwood.DotNetMagic.Controls.WizardPage();
            this.relayModuleGroup = new System.Windows.Forms.GroupBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this.imageGroupBox = new System.Windows.Forms.GroupBox();
            this.pictureBox7 = new System.Windows.Forms.PictureBox();
            this.powerModuleImage = new System.Windows.Forms.PictureBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.moduleComboBox = new System.Windows.Forms.ComboBox();
            this.productComboBox = new System.Windows.Forms.ComboBox();
            this.relayPicture = new System.Windows.Forms.PictureBox();
            this.relayDescriptionLabel = new System.Windows.Forms.Label();
            this.rackTypeComboBox = new System.Windows.Forms.ComboBox();
            this.SPACOMFamilyLabel = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.relayModuleSelectionPanel = new System.Windows.Forms.Panel();
            this.relayModuleStringLabel = new System.Windows.Forms.Label();
            this.hScrollBar1 = new System.Windows.Forms.HScrollBar();
            this.spaAdressNumUpDown2 = new System.Windows.Forms.NumericUpDown();
            this.spaAdressNumUpDown3 = new System.Windows.Forms.NumericUpDown();
            this.SPAAdress = new Crownwood.DotNetMagic.Controls.WizardPage();
            this.SPAAdressPanel = new System.Windows.Forms.Panel();
            this.SPAAdressGroupBox = new System.Windows.Forms.GroupBox();
            this.SPAAdressOfflinePanel = new System.Windows.Forms.Panel();
            this.SPAAdressOnlinePanel = new System.Windows.Forms.Panel();
            this.SPAAdressLabel = new System.Windows.Forms.Label();
            this.generatePage = new Crownwood.DotNetMagic.Controls.WizardPage();
            this.generateButton = new System.Windows.Forms.Button();
            this.generateLabel = new System.Windows.Forms.Label();
            this.finishPage = new Crownwood.DotNetMagic.Controls.WizardPage();
            this.label1 = new System.Windows.Forms.Label();
            this.modulesSelectionPage = new Crownwood.DotNetMagic.Controls.WizardPage();
            this.modulesSelectionPanel = new System.Windows.Forms.Panel();
            this.modulesSelectionLabel = new System.Windows.Forms.Label();
            this.modulesSelectionGroupBox = new System.Windows.Forms.GroupBox();
            this.moduleCountComboBox = new System.Windows.Forms.ComboBox();
            this.noOfModuleslabel = new System.Windows.Forms.Label();
            this.scanPage = new Crownwood.DotNetMagic.Controls.WizardPage();
            this.panel3 = new System.Windows.Forms.Panel();
            this.panel4 = new System.Windows.Forms.Panel();
            this.scanButton = new System.Windows.Forms.Button();
            this.scanLabel = new System.Windows.Forms.Label();
            this.scannedIamgegroupBox = new System.Windows.Forms.GroupBox();
            this.IEC61850Adress = new Crownwood.DotNetMagic.Controls.WizardPage();
            this.onlineOffline.SuspendLayout();
            this.configurationModelabelPanel.SuspendLayout();
            this.configurationModeGroup.SuspendLayout();
            this.configuratioModePanel.SuspendLayout();
            this.relayModuleSelection.SuspendLayout();
            this.relayModuleGroup.SuspendLayout();
            this.panel2.SuspendLayout();
            this.imageGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox7)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.powerModuleImage)).BeginInit();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.relayPicture)).BeginInit();
            this.relayModuleSelectionPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spaAdressNumUpDown2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spaAdressNumUpDown3)).BeginInit();
            this.SPAAdressPanel.SuspendLayout();
            this.SPAAdressGroupBox.SuspendLayout();
            this.generatePage.SuspendLayout();
            this.finishPage.SuspendLayout();
            this.modulesSelectionPage.SuspendLayout();
            this.modulesSelectionPanel.SuspendLayout();
            this.modulesSelectionGroupBox.SuspendLayout();
            this.scanPage.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel4.SuspendLayout();
            this.IEC61850Adress.SuspendLayout();
            this.SuspendLayout();
            // 
            // wizardControl
            // 
            resources.ApplyResources(this.wizardControl, "wizardControl");
            this.wizardControl.BackColor = System.Drawing.Color.Silver;
            // 
            // wizardControl.HeaderPanel
            // 
            this.wizardControl.HeaderPanel.BackColor = System.Drawing.SystemColors.Window;
            this.wizardControl.HeaderPanel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("wizardControl.HeaderPanel.Dock")));
            this.wizardControl.HeaderPanel.Location = ((System.Drawing.Point)(resources.GetObject("wizardControl.HeaderPanel.Location")));
            this.wizardControl.HeaderPanel.Name = "_panelTop";
            this.wizardControl.HeaderPanel.Size = ((System.Drawing.Size)(resources.GetObject("wizardControl.HeaderPanel.Size")));
            this.wizardControl.HeaderPanel.TabIndex = ((int)(resources.GetObject("wizardControl.HeaderPanel.TabIndex")));
            this.helpProvider.SetHelpKeyword(this.wizardControl, resources.GetString("wizardControl.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.wizardControl, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("wizardControl.HelpNavigator"))));
            this.wizardControl.SelectedIndex = 0;
            this.helpProvider.SetShowHelp(this.wizardControl, ((bool)(resources.GetObject("wizardControl.ShowHelp"))));
            this.wizardControl.SubTitleFont = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            // 
            // wizardControl.TrailerPanel
            // 
            this.wizardControl.TrailerPanel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("wizardControl.TrailerPanel.Dock")));
            this.wizardControl.TrailerPanel.Location = ((System.Drawing.Point)(resources.GetObject("wizardControl.TrailerPanel.Location")));
            this.wizardControl.TrailerPanel.Name = "_panelBottom";
            this.wizardControl.TrailerPanel.Size = ((System.Drawing.Size)(resources.GetObject("wizardControl.TrailerPanel.Size")));
            this.wizardControl.TrailerPanel.TabIndex = ((int)(resources.GetObject("wizardControl.TrailerPanel.TabIndex")));
            this.wizardControl.WizardPages.AddRange(new Crownwood.DotNetMagic.Controls.WizardPage[] {
            this.onlineOffline,
            this.relayModuleSelection,
            this.generatePage,
            this.finishPage,
            this.modulesSelectionPage,
            this.scanPage,
            this.SPAAdress,
            this.IEC61850Adress});
            this.wizardControl.WizardPageEnter += new Crownwood.DotNetMagic.Controls.WizardControl.WizardPageHandler(this.wizardControl_WizardPageEnter);
            // 
            // onlineOffline
            // 
            resources.ApplyResources(this.onlineOffline, "onlineOffline");
            this.onlineOffline.Controls.Add(this.configurationModelabelPanel);
            this.onlineOffline.Controls.Add(this.configurationModeGroup);
            this.onlineOffline.FullPage = false;
            this.helpProvider.SetHelpKeyword(this.onlineOffline, resources.GetString("onlineOffline.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.onlineOffline, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("onlineOffline.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.onlineOffline, resources.GetString("onlineOffline.HelpString"));
            this.onlineOffline.InactiveBackColor = System.Drawing.Color.Empty;
            this.onlineOffline.InactiveTextBackColor = System.Drawing.Color.Empty;
            this.onlineOffline.InactiveTextColor = System.Drawing.Color.Empty;
            this.onlineOffline.Name = "onlineOffline";
            this.onlineOffline.SelectBackColor = System.Drawing.Color.Empty;
            this.onlineOffline.SelectTextBackColor = System.Drawing.Color.Empty;
            this.onlineOffline.SelectTextColor = System.Drawing.Color.Empty;
            this.helpProvider.SetShowHelp(this.onlineOffline, ((bool)(resources.GetObject("onlineOffline.ShowHelp"))));
            // 
            // configurationModelabelPanel
            // 
            this.configurationModelabelPanel.Controls.Add(this.configurationModeLabel);
            resources.ApplyResources(this.configurationModelabelPanel, "configurationModelabelPanel");
            this.configurationModelabelPanel.Name = "configurationModelabelPanel";
            this.helpProvider.SetShowHelp(this.configurationModelabelPanel, ((bool)(resources.GetObject("configurationModelabelPanel.ShowHelp"))));
            // 
            // configurationModeLabel
            // 
            this.helpProvider.SetHelpKeyword(this.configurationModeLabel, resources.GetString("configurationModeLabel.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.configurationModeLabel, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("configurationModeLabel.HelpNavigator"))));
            resources.ApplyResources(this.configurationModeLabel, "configurationModeLabel");
            this.configurationModeLabel.Name = "configurationModeLabel";
            this.helpProvider.SetShowHelp(this.configurationModeLabel, ((bool)(resources.GetObject("configurationModeLabel.ShowHelp"))));
            // 
            // configurationModeGroup
            // 
            this.configurationModeGroup.Controls.Add(this.configuratioModePanel);
            this.helpProvider.SetHelpKeyword(this.configurationModeGroup, resources.GetString("configurationModeGroup.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.configurationModeGroup, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("configurationModeGroup.HelpNavigator"))));
            resources.ApplyResources(this.configurationModeGroup, "configurationModeGroup");
            this.configurationModeGroup.Name = "configurationModeGroup";
            this.helpProvider.SetShowHelp(this.configurationModeGroup, ((bool)(resources.GetObject("configurationModeGroup.ShowHelp"))));
            this.configurationModeGroup.TabStop = false;
            // 
            // configuratioModePanel
            // 
            this.configuratioModePanel.Controls.Add(this.onlineConfigurationRadio);
            this.configuratioModePanel.Controls.Add(this.offlineConfigurationRadio);
            resources.ApplyResources(this.configuratioModePanel, "configuratioModePanel");
            this.configuratioModePanel.Name = "configuratioModePanel";
            this.helpProvider.SetShowHelp(this.configuratioModePanel, ((bool)(resources.GetObject("configuratioModePanel.ShowHelp"))));
            // 
            // onlineConfigurationRadio
            // 
            resources.ApplyResources(this.onlineConfigurationRadio, "onlineConfigurationRadio");
            this.helpProvider.SetHelpKeyword(this.onlineConfigurationRadio, resources.GetString("onlineConfigurationRadio.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.onlineConfigurationRadio, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("onlineConfigurationRadio.HelpNavigator"))));
            this.onlineConfigurationRadio.Name = "onlineConfigurationRadio";
            this.helpProvider.SetShowHelp(this.onlineConfigurationRadio, ((bool)(resources.GetObject("onlineConfigurationRadio.ShowHelp"))));
            this.onlineConfigurationRadio.TabStop = true;
            this.onlineConfigurationRadio.CheckedChanged += new System.EventHandler(this.OnlineConfigurationRadio_CheckedChanged);
            // 
            // offlineConfigurationRadio
            // 
            this.offlineConfigurationRadio.Checked = true;
            this.helpProvider.SetHelpKeyword(this.offlineConfigurationRadio, resources.GetString("offlineConfigurationRadio.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.offlineConfigurationRadio, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("offlineConfigurationRadio.HelpNavigator"))));
            resources.ApplyResources(this.offlineConfigurationRadio, "offlineConfigurationRadio");
            this.offlineConfigurationRadio.Name = "offlineConfigurationRadio";
            this.helpProvider.SetShowHelp(this.offlineConfigurationRadio, ((bool)(resources.GetObject("offlineConfigurationRadio.ShowHelp"))));
            this.offlineConfigurationRadio.TabStop = true;
            this.offlineConfigurationRadio.CheckedChanged += new System.EventHandler(this.OfflineConfigurationRadio_CheckedChanged);
            // 
            // relayModuleSelection
            // 
            resources.ApplyResources(this.relayModuleSelection, "relayModuleSelection");
            this.relayModuleSelection.Controls.Add(this.relayModuleGroup);
            this.relayModuleSelection.Controls.Add(this.relayModuleSelectionPanel);
            this.relayModuleSelection.FullPage = false;
            this.helpProvider.SetHelpKeyword(this.relayModuleSelection, resources.GetString("relayModuleSelection.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.relayModuleSelection, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("relayModuleSelection.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.relayModuleSelection, resources.GetString("relayModuleSelection.HelpString"));
            this.relayModuleSelection.InactiveBackColor = System.Drawing.Color.Empty;
            this.relayModuleSelection.InactiveTextBackColor = System.Drawing.Color.Empty;
            this.relayModuleSelection.InactiveTextColor = System.Drawing.Color.Empty;
            this.relayModuleSelection.Name = "relayModuleSelection";
            this.relayModuleSelection.SelectBackColor = System.Drawing.Color.Empty;
            this.relayModuleSelection.Selected = false;
            this.relayModuleSelection.SelectTextBackColor = System.Drawing.Color.Empty;
            this.relayModuleSelection.SelectTextColor = System.Drawing.Color.Empty;
            this.helpProvider.SetShowHelp(this.relayModuleSelection, ((bool)(resources.GetObject("relayModuleSelection.ShowHelp"))));
            // 
            // relayModuleGroup
            // 
            this.relayModuleGroup.Controls.Add(this.panel2);
            this.relayModuleGroup.Controls.Add(this.panel1);
            resources.ApplyResources(this.relayModuleGroup, "relayModuleGroup");
            this.relayModuleGroup.Name = "relayModuleGroup";
            this.helpProvider.SetShowHelp(this.relayModuleGroup, ((bool)(resources.GetObject("relayModuleGroup.ShowHelp"))));
            this.relayModuleGroup.TabStop = false;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.imageGroupBox);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            this.helpProvider.SetShowHelp(this.panel2, ((bool)(resources.GetObject("panel2.ShowHelp"))));
            // 
            // imageGroupBox
            // 
            this.imageGroupBox.Controls.Add(this.pictureBox7);
            this.imageGroupBox.Controls.Add(this.powerModuleImage);
            resources.ApplyResources(this.imageGroupBox, "imageGroupBox");
            this.imageGroupBox.Name = "imageGroupBox";
            this.helpProvider.SetShowHelp(this.imageGroupBox, ((bool)(resources.GetObject("imageGroupBox.ShowHelp"))));
            this.imageGroupBox.TabStop = false;
            // 
            // pictureBox7
            // 
            resources.ApplyResources(this.pictureBox7, "pictureBox7");
            this.pictureBox7.Name = "pictureBox7";
            this.helpProvider.SetShowHelp(this.pictureBox7, ((bool)(resources.GetObject("pictureBox7.ShowHelp"))));
            this.pictureBox7.TabStop = false;
            // 
            // powerModuleImage
            // 
            this.powerModuleImage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.powerModuleImage, "powerModuleImage");
            this.powerModuleImage.Name = "powerModuleImage";
            this.helpProvider.SetShowHelp(this.powerModuleImage, ((bool)(resources.GetObject("powerModuleImage.ShowHelp"))));
            this.powerModuleImage.TabStop = false;
            this.powerModuleImage.VisibleChanged += new System.EventHandler(this.powerModuleImage_VisibleChanged);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.moduleComboBox);
            this.panel1.Controls.Add(this.productComboBox);
            this.panel1.Controls.Add(this.relayPicture);
            this.panel1.Controls.Add(this.relayDescriptionLabel);
            this.panel1.Controls.Add(this.rackTypeComboBox);
            this.panel1.Controls.Add(this.SPACOMFamilyLabel);
            this.panel1.Controls.Add(this.label2);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            this.helpProvider.SetShowHelp(this.panel1, ((bool)(resources.GetObject("panel1.ShowHelp"))));
            // 
            // moduleComboBox
            // 
            this.moduleComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.moduleComboBox, "moduleComboBox");
            this.moduleComboBox.Name = "moduleComboBox";
            this.helpProvider.SetShowHelp(this.moduleComboBox, ((bool)(resources.GetObject("moduleComboBox.ShowHelp"))));
            // 
            // productComboBox
            // 
            this.productComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.productComboBox, "productComboBox");
            this.productComboBox.Name = "productComboBox";
            this.helpProvider.SetShowHelp(this.productComboBox, ((bool)(resources.GetObject("productComboBox.ShowHelp"))));
            // 
            // relayPicture
            // 
            resources.ApplyResources(this.relayPicture, "relayPicture");
            this.relayPicture.Name = "relayPicture";
            this.helpProvider.SetShowHelp(this.relayPicture, ((bool)(resources.GetObject("relayPicture.ShowHelp"))));
            this.relayPicture.TabStop = false;
            // 
            // relayDescriptionLabel
            // 
            resources.ApplyResources(this.relayDescriptionLabel, "relayDescriptionLabel");
            this.relayDescriptionLabel.Name = "relayDescriptionLabel";
            this.helpProvider.SetShowHelp(this.relayDescriptionLabel, ((bool)(resources.GetObject("relayDescriptionLabel.ShowHelp"))));
            // 
            // rackTypeComboBox
            // 
            this.rackTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.rackTypeComboBox, "rackTypeComboBox");
            this.rackTypeComboBox.Name = "rackTypeComboBox";
            this.helpProvider.SetShowHelp(this.rackTypeComboBox, ((bool)(resources.GetObject("rackTypeComboBox.ShowHelp"))));
            // 
            // SPACOMFamilyLabel
            // 
            resources.ApplyResources(this.SPACOMFamilyLabel, "SPACOMFamilyLabel");
            this.SPACOMFamilyLabel.Name = "SPACOMFamilyLabel";
            this.helpProvider.SetShowHelp(this.SPACOMFamilyLabel, ((bool)(resources.GetObject("SPACOMFamilyLabel.ShowHelp"))));
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            this.helpProvider.SetShowHelp(this.label2, ((bool)(resources.GetObject("label2.ShowHelp"))));
            // 
            // relayModuleSelectionPanel
            // 
            this.relayModuleSelectionPanel.Controls.Add(this.relayModuleStringLabel);
            resources.ApplyResources(this.relayModuleSelectionPanel, "relayModuleSelectionPanel");
            this.relayModuleSelectionPanel.Name = "relayModuleSelectionPanel";
            this.helpProvider.SetShowHelp(this.relayModuleSelectionPanel, ((bool)(resources.GetObject("relayModuleSelectionPanel.ShowHelp"))));
            // 
            // relayModuleStringLabel
            // 
            resources.ApplyResources(this.relayModuleStringLabel, "relayModuleStringLabel");
            this.relayModuleStringLabel.Name = "relayModuleStringLabel";
            this.helpProvider.SetShowHelp(this.relayModuleStringLabel, ((bool)(resources.GetObject("relayModuleStringLabel.ShowHelp"))));
            // 
            // hScrollBar1
            // 
            resources.ApplyResources(this.hScrollBar1, "hScrollBar1");
            this.hScrollBar1.Name = "hScrollBar1";
            this.helpProvider.SetShowHelp(this.hScrollBar1, ((bool)(resources.GetObject("hScrollBar1.ShowHelp"))));
            // 
            // spaAdressNumUpDown2
            // 
            resources.ApplyResources(this.spaAdressNumUpDown2, "spaAdressNumUpDown2");
            this.spaAdressNumUpDown2.Name = "spaAdressNumUpDown2";
            this.helpProvider.SetShowHelp(this.spaAdressNumUpDown2, ((bool)(resources.GetObject("spaAdressNumUpDown2.ShowHelp"))));
            // 
            // spaAdressNumUpDown3
            // 
            resources.ApplyResources(this.spaAdressNumUpDown3, "spaAdressNumUpDown3");
            this.spaAdressNumUpDown3.Name = "spaAdressNumUpDown3";
            this.helpProvider.SetShowHelp(this.spaAdressNumUpDown3, ((bool)(resources.GetObject("spaAdressNumUpDown3.ShowHelp"))));
            // 
            // SPAAdress
            // 
            resources.ApplyResources(this.SPAAdress, "SPAAdress");
            this.SPAAdress.FullPage = false;
            this.helpProvider.SetHelpKeyword(this.SPAAdress, resources.GetString("SPAAdress.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.SPAAdress, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("SPAAdress.HelpNavigator"))));
            this.SPAAdress.InactiveBackColor = System.Drawing.Color.Empty;
            this.SPAAdress.InactiveTextBackColor = System.Drawing.Color.Empty;
            this.SPAAdress.InactiveTextColor = System.Drawing.Color.Empty;
            this.SPAAdress.Name = "SPAAdress";
            this.SPAAdress.SelectBackColor = System.Drawing.Color.Empty;
            this.SPAAdress.Selected = false;
            this.SPAAdress.SelectTextBackColor = System.Drawing.Color.Empty;
            this.SPAAdress.SelectTextColor = System.Drawing.Color.Empty;
            this.helpProvider.SetShowHelp(this.SPAAdress, ((bool)(resources.GetObject("SPAAdress.ShowHelp"))));
            // 
            // SPAAdressPanel
            // 
            this.SPAAdressPanel.Controls.Add(this.SPAAdressGroupBox);
            this.SPAAdressPanel.Controls.Add(this.SPAAdressLabel);
            resources.ApplyResources(this.SPAAdressPanel, "SPAAdressPanel");
            this.SPAAdressPanel.Name = "SPAAdressPanel";
            this.helpProvider.SetShowHelp(this.SPAAdressPanel, ((bool)(resources.GetObject("SPAAdressPanel.ShowHelp"))));
            // 
            // SPAAdressGroupBox
            // 
            this.SPAAdressGroupBox.Controls.Add(this.SPAAdressOfflinePanel);
            this.SPAAdressGroupBox.Controls.Add(this.SPAAdressOnlinePanel);
            resources.ApplyResources(this.SPAAdressGroupBox, "SPAAdressGroupBox");
            this.SPAAdressGroupBox.Name = "SPAAdressGroupBox";
            this.helpProvider.SetShowHelp(this.SPAAdressGroupBox, ((bool)(resources.GetObject("SPAAdressGroupBox.ShowHelp"))));
            this.SPAAdressGroupBox.TabStop = false;
            // 
            // SPAAdressOfflinePanel
            // 
            resources.ApplyResources(this.SPAAdressOfflinePanel, "SPAAdressOfflinePanel");
            this.SPAAdressOfflinePanel.Name = "SPAAdressOfflinePanel";
            this.helpProvider.SetShowHelp(this.SPAAdressOfflinePanel, ((bool)(resources.GetObject("SPAAdressOfflinePanel.ShowHelp"))));
            // 
            // SPAAdressOnlinePanel
            // 
            resources.ApplyResources(this.SPAAdressOnlinePanel, "SPAAdressOnlinePanel");
            this.SPAAdressOnlinePanel.Name = "SPAAdressOnlinePanel";
            this.helpProvider.SetShowHelp(this.SPAAdressOnlinePanel, ((bool)(resources.GetObject("SPAAdressOnlinePanel.ShowHelp"))));
            // 
            // SPAAdressLabel
            // 
            resources.ApplyResources(this.SPAAdressLabel, "SPAAdressLabel");
            this.SPAAdressLabel.Name = "SPAAdressLabel";
            this.helpProvider.SetShowHelp(this.SPAAdressLabel, ((bool)(resources.GetObject("SPAAdressLabel.ShowHelp"))));
            // 
            // generatePage
            // 
            resources.ApplyResources(this.generatePage, "generatePage");
            this.generatePage.Controls.Add(this.generateButton);
            this.generatePage.Controls.Add(this.generateLabel);
            this.generatePage.FullPage = false;
            this.helpProvider.SetHelpKeyword(this.generatePage, resources.GetString("generatePage.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.generatePage, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("generatePage.HelpNavigator"))));
            this.generatePage.InactiveBackColor = System.Drawing.Color.Empty;
            this.generatePage.InactiveTextBackColor = System.Drawing.Color.Empty;
            this.generatePage.InactiveTextColor = System.Drawing.Color.Empty;
            this.generatePage.Name = "generatePage";
            this.generatePage.SelectBackColor = System.Drawing.Color.Empty;
            this.generatePage.Selected = false;
            this.generatePage.SelectTextBackColor = System.Drawing.Color.Empty;
            this.generatePage.SelectTextColor = System.Drawing.Color.Empty;
            this.helpProvider.SetShowHelp(this.generatePage, ((bool)(resources.GetObject("generatePage.ShowHelp"))));
            // 
            // generateButton
            // 
            resources.ApplyResources(this.generateButton, "generateButton");
            this.generateButton.Name = "generateButton";
            this.helpProvider.SetShowHelp(this.generateButton, ((bool)(resources.GetObject("generateButton.ShowHelp"))));
            // 
            // generateLabel
            // 
            resources.ApplyResources(this.generateLabel, "generateLabel");
            this.generateLabel.Name = "generateLabel";
            this.helpProvider.SetShowHelp(this.generateLabel, ((bool)(resources.GetObject("generateLabel.ShowHelp"))));
            // 
            // finishPage
            // 
            resources.ApplyResources(this.finishPage, "finishPage");
            this.finishPage.Controls.Add(this.label1);
            this.finishPage.FullPage = false;
            this.helpProvider.SetHelpKeyword(this.finishPage, resources.GetString("finishPage.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.finishPage, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("finishPage.HelpNavigator"))));
            this.finishPage.InactiveBackColor = System.Drawing.Color.Empty;
            this.finishPage.InactiveTextBackColor = System.Drawing.Color.Empty;
            this.finishPage.InactiveTextColor = System.Drawing.Color.Empty;
            this.finishPage.Name = "finishPage";
            this.finishPage.SelectBackColor = System.Drawing.Color.Empty;
            this.finishPage.Selected = false;
            this.finishPage.SelectTextBackColor = System.Drawing.Color.Empty;
            this.finishPage.SelectTextColor = System.Drawing.Color.Empty;
            this.helpProvider.SetShowHelp(this.finishPage, ((bool)(resources.GetObject("finishPage.ShowHelp"))));
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            this.helpProvider.SetShowHelp(this.label1, ((bool)(resources.GetObject("label1.ShowHelp"))));
            // 
            // modulesSelectionPage
            // 
            resources.ApplyResources(this.modulesSelectionPage, "modulesSelectionPage");
            this.modulesSelectionPage.Controls.Add(this.modulesSelectionPanel);
            this.modulesSelectionPage.Controls.Add(this.modulesSelectionGroupBox);
            this.modulesSelectionPage.FullPage = false;
            this.helpProvider.SetHelpKeyword(this.modulesSelectionPage, resources.GetString("modulesSelectionPage.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.modulesSelectionPage, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("modulesSelectionPage.HelpNavigator"))));
            this.modulesSelectionPage.InactiveBackColor = System.Drawing.Color.Empty;
            this.modulesSelectionPage.InactiveTextBackColor = System.Drawing.Color.Empty;
            this.modulesSelectionPage.InactiveTextColor = System.Drawing.Color.Empty;
            this.modulesSelectionPage.Name = "modulesSelectionPage";
            this.modulesSelectionPage.SelectBackColor = System.Drawing.Color.Empty;
            this.modulesSelectionPage.Selected = false;
            this.modulesSelectionPage.SelectTextBackColor = System.Drawing.Color.Empty;
            this.modulesSelectionPage.SelectTextColor = System.Drawing.Color.Empty;
            this.helpProvider.SetShowHelp(this.modulesSelectionPage, ((bool)(resources.GetObject("modulesSelectionPage.ShowHelp"))));
            // 
            // modulesSelectionPanel
            // 
            this.modulesSelectionPanel.Controls.Add(this.modulesSelectionLabel);
            resources.ApplyResources(this.modulesSelectionPanel, "modulesSelectionPanel");
            this.modulesSelectionPanel.Name = "modulesSelectionPanel";
            this.helpProvider.SetShowHelp(this.modulesSelectionPanel, ((bool)(resources.GetObject("modulesSelectionPanel.ShowHelp"))));
            // 
            // modulesSelectionLabel
            // 
            resources.ApplyResources(this.modulesSelectionLabel, "modulesSelectionLabel");
            this.modulesSelectionLabel.Name = "modulesSelectionLabel";
            this.helpProvider.SetShowHelp(this.modulesSelectionLabel, ((bool)(resources.GetObject("modulesSelectionLabel.ShowHelp"))));
            // 
            // modulesSelectionGroupBox
            // 
            this.modulesSelectionGroupBox.Controls.Add(this.moduleCountComboBox);
            this.modulesSelectionGroupBox.Controls.Add(this.noOfModuleslabel);
            resources.ApplyResources(this.modulesSelectionGroupBox, "modulesSelectionGroupBox");
            this.modulesSelectionGroupBox.Name = "modulesSelectionGroupBox";
            this.helpProvider.SetShowHelp(this.modulesSelectionGroupBox, ((bool)(resources.GetObject("modulesSelectionGroupBox.ShowHelp"))));
            this.modulesSelectionGroupBox.TabStop = false;
            // 
            // moduleCountComboBox
            // 
            this.moduleCountComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.moduleCountComboBox, "moduleCountComboBox");
            this.moduleCountComboBox.Items.AddRange(new object[] {
            resources.GetString("moduleCountComboBox.Items"),
            resources.GetString("moduleCountComboBox.Items1"),
            resources.GetString("moduleCountComboBox.Items2"),
            resources.GetString("moduleCountComboBox.Items3")});
            this.moduleCountComboBox.Name = "moduleCountComboBox";
            this.helpProvider.SetShowHelp(this.moduleCountComboBox, ((bool)(resources.GetObject("moduleCountComboBox.ShowHelp"))));
            // 
            // noOfModuleslabel
            // 
            resources.ApplyResources(this.noOfModuleslabel, "noOfModuleslabel");
            this.noOfModuleslabel.Name = "noOfModuleslabel";
            this.helpProvider.SetShowHelp(this.noOfModuleslabel, ((bool)(resources.GetObject("noOfModuleslabel.ShowHelp"))));
            // 
            // scanPage
            // 
            resources.ApplyResources(this.scanPage, "scanPage");
            this.scanPage.Controls.Add(this.panel3);
            this.scanPage.Controls.Add(this.scannedIamgegroupBox);
            this.scanPage.FullPage = false;
            this.helpProvider.SetHelpKeyword(this.scanPage, resources.GetString("scanPage.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.scanPage, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("scanPage.HelpNavigator"))));
            this.scanPage.InactiveBackColor = System.Drawing.Color.Empty;
            this.scanPage.InactiveTextBackColor = System.Drawing.Color.Empty;
            this.scanPage.InactiveTextColor = System.Drawing.Color.Empty;
            this.scanPage.Name = "scanPage";
            this.scanPage.SelectBackColor = System.Drawing.Color.Empty;
            this.scanPage.Selected = false;
            this.scanPage.SelectTextBackColor = System.Drawing.Color.Empty;
            this.scanPage.SelectTextColor = System.Drawing.Color.Empty;
            this.helpProvider.SetShowHelp(this.scanPage, ((bool)(resources.GetObject("scanPage.ShowHelp"))));
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.panel4);
            this.panel3.Controls.Add(this.scanLabel);
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.Name = "panel3";
            this.helpProvider.SetShowHelp(this.panel3, ((bool)(resources.GetObject("panel3.ShowHelp"))));
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.scanButton);
            resources.ApplyResources(this.panel4, "panel4");
            this.panel4.Name = "panel4";
            this.helpProvider.SetShowHelp(this.panel4, ((bool)(resources.GetObject("panel4.ShowHelp"))));
            // 
            // scanButton
            // 
            resources.ApplyResources(this.scanButton, "scanButton");
            this.scanButton.Name = "scanButton";
            this.helpProvider.SetShowHelp(this.scanButton, ((bool)(resources.GetObject("scanButton.ShowHelp"))));
            // 
            // scanLabel
            // 
            resources.ApplyResources(this.scanLabel, "scanLabel");
            this.scanLabel.Name = "scanLabel";
            this.helpProvider.SetShowHelp(this.scanLabel, ((bool)(resources.GetObject("scanLabel.ShowHelp"))));
            // 
            // scannedIamgegroupBox
            // 
            resources.ApplyResources(this.scannedIamgegroupBox, "scannedIamgegroupBox");
            this.scannedIamgegroupBox.Name = "scannedIamgegroupBox";
            this.helpProvider.SetShowHelp(this.scannedIamgegroupBox, ((bool)(resources.GetObject("scannedIamgegroupBox.ShowHelp"))));
            this.scannedIamgegroupBox.TabStop = false;
            // 
            // IEC61850Adress
            // 
            resources.ApplyResources(this.IEC61850Adress, "IEC61850Adress");
            this.IEC61850Adress.Controls.Add(this.SPAAdressPanel);
            this.IEC61850Adress.FullPage = false;
            this.helpProvider.SetHelpKeyword(this.IEC61850Adress, resources.GetString("IEC61850Adress.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.IEC61850Adress, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("IEC61850Adress.HelpNavigator"))));
            this.IEC61850Adress.InactiveBackColor = System.Drawing.Color.Empty;
            this.IEC61850Adress.InactiveTextBackColor = System.Drawing.Color.Empty;
            this.IEC61850Adress.InactiveTextColor = System.Drawing.Color.Empty;
            this.IEC61850Adress.Name = "IEC61850Adress";
            this.IEC61850Adress.SelectBackColor = System.Drawing.Color.Empty;
            this.IEC61850Adress.Selected = false;
            this.IEC61850Adress.SelectTextBackColor = System.Drawing.Color.Empty;
            this.IEC61850Adress.SelectTextColor = System.Drawing.Color.Empty;
            this.helpProvider.SetShowHelp(this.IEC61850Adress, ((bool)(resources.GetObject("IEC61850Adress.ShowHelp"))));
            // 
            // ObjectTypeWizardMain
            // 
            resources.ApplyResources(this, "$this");
            this.BackColor = System.Drawing.Color.CornflowerBlue;
            this.Controls.Add(this.hScrollBar1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ObjectTypeWizardMain";
            this.helpProvider.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            this.TopMost = true;
            this.Controls.SetChildIndex(this.hScrollBar1, 0);
            this.Controls.SetChildIndex(this.wizardControl, 0);
            this.onlineOffline.ResumeLayout(false);
            this.configurationModelabelPanel.ResumeLayout(false);
            this.configurationModeGroup.ResumeLayout(false);
            this.configuratioModePanel.ResumeLayout(false);
            this.relayModuleSelection.ResumeLayout(false);
            this.relayModuleGroup.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.imageGroupBox.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox7)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.powerModuleImage)).EndInit();
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.relayPicture)).EndInit();
            this.relayModuleSelectionPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.spaAdressNumUpDown2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spaAdressNumUpDown3)).EndInit();
            this.SPAAdressPanel.ResumeLayout(false);
            this.SPAAdressGroupBox.ResumeLayout(false);
            this.generatePage.ResumeLayout(false);
            this.finishPage.ResumeLayout(false);
            this.modulesSelectionPage.ResumeLayout(false);
            this.modulesSelectionPanel.ResumeLayout(false);
            this.modulesSelectionGroupBox.ResumeLayout(false);
            this.scanPage.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            this.IEC61850Adress.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion Wizard-Generated Code

        #endregion Windows Forms Base Code

        #region Public Methods

        /// <summary>
        /// Gets the wizard pages
        /// </summary>
        /// <returns>wizard pages</returns>
        public WizardPage[] GetWizardPages()
        {
            // The page array is rebuilt from whatever the communication wizard returns on this
            // call, and both flags are cleared so the run starts with nothing created or
            // generated.
            InitializeWizardPageArray();
            AddWizardPagesToWizardControl();
            this.m_ModulesCreated = false;
            this.m_generated = false;
            return wizardPages;
        }

        /// <summary>
        /// Sets the wizard control
        /// </summary>
        /// <param name="wizardControl">wizard control</param>
        public void SetWizardControl(IPCMConfigurationWizardControl wizardControl)
        {
            this.parentWizard = wizardControl;
            // Subscribing to the host's buttons is what lets NextClick and BackClick reroute
            // navigation and lets Finish and Cancel commit or roll back the created objects.
            this.parentWizard.NextClick += new System.ComponentModel.CancelEventHandler(this.wizardControl_NextClick);
            this.parentWizard.BackClick += new System.ComponentModel.CancelEventHandler(this.wizardControl_BackClick);
            this.parentWizard.FinishClick += new System.EventHandler(this.wizardControl_FinishClick);
            this.parentWizard.CancelClick += new EventHandler(wizardControl_CancelClick);
            this.communicationWizard.SetWizardControl(this.parentWizard);
            // Finish stays hidden until finishPage_Enter shows it.
            this.parentWizard.ShowFinishButton = Status.No;
        }

        /// <summary>
        /// Sets the target object
        /// </summary>
        /// <param name="nso">nso</param>
        public void SetTargetObject(IPCMNavigatorStructureObject nso)
        {
            // nso must be set before Initialize, which reads the package folder from its
            // FolderPath property, and before the child scan below.
            this.nso = nso;
            this.dso = (DataStructureObject)nso.Dso;
            Initialize();
            this.communicationWizard.SetTargetObject(nso);
            // Existing children are recorded before any page can change their addresses, so Cancel
            // and CompareLists work against the state on entry.
            GetCreatedModulesInformation(nso);
            this.parentWizard.Title = nso.Caption + " " + resourceManager.GetString("wizard");
            // The event exists only after this call, so online module identification depends on
            // SetTargetObject having run.
            this.mre = new ManualResetEvent(false);
        }


        /// Get the list of modules already created under the IED in the structure and createing 
        /// a list of modules and it's addresses, so as to override them if they are not unique.
        /// 
        /// if the selection path is online then the above mentioned step is unnecessary
        /// as the user will be prompted to scan and override the previous information anyway.
        /// it is necessary only if the selection path is offline.
        private void GetCreatedModulesInformation(IPCMNavigatorStructureObject selectedNso)
        {
            // Fresh lists on every call replace those of an earlier target.
            this.m_childNsoNames = new ArrayList();
            this.m_childNsosAddress = new ArrayList();

            if (selectedNso.GetAllNodesOnObject().Length > 0)
            {
                this.m_childNsoNames.Clear();
                this.m_childNsosAddress.Clear();
                if (null != selectedNso.Dso)
                {
                    IPCMNavigatorStructureObject[] structObjs = selectedNso.GetAllNodesOnObject();
                    foreach (IPCMNavigatorStructureObject nsoObject in structObjs)
                    {
                        // Children that yield no name, neither directly nor through a grandchild,
                        // are skipped entirely and add no address either.
                        string nsoModulename = this.GetNameOfModule(nsoObject);
                        if (nsoModulename != string.Empty && nsoModulename != "")
                        {
                            this.m_childNsoNames.Add(nsoModulename);

                            // StationAddress wins over SPATCPDevice when a child has both; a named
                            // child with neither adds a name but no address.
                            if (nsoObject.Dso.HasProperty("StationAddress"))
                            {
                                this.m_childNsosAddress.Add(nsoObject.Dso.GetPropertyValue("StationAddress").ToString());
                            }
                            else if (nsoObject.Dso.HasProperty("SPATCPDevice"))
                            {
                                this.m_childNsosAddress.Add(nsoObject.Dso.GetPropertyValue("SPATCPDevice").ToString());
                            }
                        }
                    }
                    // Cloned so later edits of m_childNsosAddress in SPAAdress_Leave leave the
                    // snapshot used by Cancel unchanged; it stays null when the target has no
                    // children or no Dso.
                    m_oldAddresses = (ArrayList)this.m_childNsosAddress.Clone();
                }
            }
        }

        /// checking if the created PCMStructure objects are same as the existing 
        /// plant structure objects. 
        /// if they are, no need to delete and re-create if the user cancells the operation.
        private bool CompareLists()
        {
            // Decides whether AddControls preloads existing addresses. Online, only counts are
            // compared: three existing children and "3" chosen in moduleCountComboBox gives true.
            // Offline, the picked names must equal the existing names position by position,
            // ignoring case. Any empty list gives false.
            bool bStatus = false;

            if (this.m_OnlinePathSelected)
            {
                if ((this.m_childNsoNames.Count > 0) && (moduleCountComboBox.SelectedItem.ToString() == this.m_childNsoNames.Count.ToString()))
                {
                    bStatus = true;
                }
                else
                {
                    bStatus = false;
                }
            }
            else
            {
                if (this.m_childNsoNames.Count > 0 && this.m_SelectedModules.Count > 0)
                {
                    if (this.m_SelectedModules.Count == this.m_childNsoNames.Count)
                    {
                        //comparing to check if they are same.
                        for (int iCounter = 0; iCounter < this.m_SelectedModules.Count; iCounter++)
                        {
                            // One mismatch ends the loop with false; order matters, so the same
                            // names in another order also give false.
                            if (string.Compare(this.m_SelectedModules[iCounter].ToString(), this.m_childNsoNames[iCounter].ToString(), true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                            {
                                bStatus = true;
                            }
                            else
                            {
                                bStatus = false;
                                break;
                            }
                        }
                    }
                }
            }
            return bStatus;
        }

        /// getting the name of the module from the pcmstr object selected, in case it is a device
        /// it will check for it's parent until it finds a object 
        /// with Module-Name property from which the name of module is returned.
        private string GetNameOfModule(IPCMNavigatorStructureObject selectedNso)
        {
            // Returns the Module-Name property when present; otherwise it searches two levels down
            // for an object of Module type with a FunctionID and returns the text before its first
            // underscore, e.g. "X12_3" gives "X12". Without a match the result stays empty.
            string sName = string.Empty;

            if (selectedNso.Dso.HasProperty("Module-Name"))
            {
                sName = selectedNso.Dso.GetPropertyValue("Module-Name").ToString();
            }
            else
            {
                IPCMNavigatorStructureObject[] nsoChildNodes = null;
                nsoChildNodes = selectedNso.GetAllNodesOnObject();
                bool bStatus = false;

                if (nsoChildNodes.Length > 0)
                {
                    foreach (IPCMNavigatorStructureObject nsoTemp in nsoChildNodes)
                    {
                        IPCMNavigatorStructureObject[] nsoNodeObjects = nsoTemp.GetAllNodesOnObject();
                        foreach (IPCMNavigatorStructureObject nsoObject in nsoNodeObjects)
                        {
                            if (nsoObject.PCMObjectType.Type == DRAVEVIO.PCM.Data.EnumTypes.DataStructureObjectType.Module)
                            {
                                string strFunctionID = string.Empty;

                                if (nsoObject.Dso.HasProperty("FunctionID"))
                                {
                                    strFunctionID = nsoObject.Dso.GetPropertyValue("FunctionID").ToString();
                                    // A FunctionID without an underscore makes IndexOf return -1,
                                    // and Substring(0, -1) then throws
                                    // ArgumentOutOfRangeException.
                                    sName = strFunctionID.Substring(0, strFunctionID.IndexOf("_"));
                                    bStatus = true;
                                    break;
                                }
                            }
                        }
                        // bStatus carries the inner break out to the outer loop, so the first
                        // matching grandchild wins.
                        if (bStatus) 
                            break;
                    }
                }
            }
            return sName;
        }

        #endregion Public Methods

        #region Event Handlers

        //Handling cancel click, deleting the created objects if are not same.
        private void wizardControl_CancelClick(object sender, EventArgs e)
        {
            // Nothing was created, so only the addresses that SPAAdress_Leave may have written
            // are rolled back, even when the module pick has changed since.
            if (!this.m_ModulesCreated)
            {
                // iCounter advances for every child, including ones with neither address property,
                // so the n-th child receives the n-th saved address.
                int iCounter = 0;
                //revert back to the old adress information
                IPCMNavigatorStructureObject[] structchildOjects = this.nso.GetAllNodesOnObject();

                foreach (IPCMNavigatorStructureObject pcmstrObjec in structchildOjects)
                {
                    if (pcmstrObjec.Dso.HasProperty("StationAddress"))
                    {
                        pcmstrObjec.Dso.SetPropertyValue("StationAddress", Convert.ToInt32(this.m_oldAddresses[iCounter]));
                    }
                    else
                    {
                        if (pcmstrObjec.Dso.HasProperty("SPATCPDevice"))
                        {
                            pcmstrObjec.Dso.SetPropertyValue("SPATCPDevice", Convert.ToInt32(this.m_oldAddresses[iCounter]));
                        }
                    }
                    iCounter++;
                }
            }
            else
            {
                // Modules were created during this run, so they are deleted and the rack's
                // ConfiguredRack flag is cleared, the reverse of what Finish sets.
                DeleteCreatedNodes();
                if (this.nso.Dso.HasProperty("ConfiguredRack"))
                {
                    this.nso.Dso.SetPropertyValue("ConfiguredRack", false);
                }
            }
            this.Close();
        }

        /// <summary>
        /// Handles the click event – Next button
        /// </summary>
        /// <param name="sender">wizard control</param>
        /// <param name="e">cancel event arguments</param>
        private void wizardControl_NextClick(object sender, CancelEventArgs e)
        {
            WizardControl WC = (Crownwood.DotNetMagic.Controls.WizardControl)sender;
            int nextPage;

            if (m_OnlinePathSelected)
            {
                // Example with two imported pages (0 first page, 1-2 imported, 3 relay, 4
                // generate, 5 finish, 6 module count, 7 scan): online offsets send 0 to 6, 6 to 1,
                // 2 to 7, 7 to 4 and 4 to 5, so the order is first page, count, imported pages,
                // scan, generate, finish.
                nextPage = WC.SelectedIndex + m_WizardPageOnlineOffsetValues[WC.SelectedIndex] + 1;
                // A target inside 2..imported count is an imported page reached from the one
                // before it; the event is left uncancelled so the control steps forward itself and
                // nothing is pushed, matching the native step back in wizardControl_BackClick.
                if (nextPage > 1 && nextPage <= importedWizardPages.GetLength(0))
                {
                    //the communication wizard pages are navigated by the wizard control itself
                }
                else
                {
                    // The current index is pushed before jumping so Back returns to this exact
                    // page; cancelling stops the control's own one-step move.
                    this.BackIndex.Push(WC.SelectedIndex);
                    WC.SelectedIndex += m_WizardPageOnlineOffsetValues[WC.SelectedIndex] + 1;
                    e.Cancel = true;
                }
            }
            else
            {
                // Offline, with the same eight pages, 0 goes to 3 (relay), 3 back to 1, 2 on to 4
                // (generate) and 4 to 5, so the order is first page, relay, imported pages,
                // generate, finish.
                nextPage = WC.SelectedIndex + m_WizardPageOfflineOffsetValues[WC.SelectedIndex] + 1;
                // With no imported pages the range 2..0 is empty, so every Next step is rerouted
                // and pushed.
                if (nextPage > 1 && nextPage <= importedWizardPages.GetLength(0))
                {
                    //the communication wizard pages are navigated by the wizard control itself
                }
                else
                {
                    this.BackIndex.Push(WC.SelectedIndex);
                    WC.SelectedIndex += m_WizardPageOfflineOffsetValues[WC.SelectedIndex] + 1;
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Handles the click event – Back button
        /// </summary>
        /// <param name="sender">wizard control</param>
        /// <param name="e">cancel event arguments</param>
        private void wizardControl_BackClick(object sender, CancelEventArgs e)
        {
            WizardControl WC = (Crownwood.DotNetMagic.Controls.WizardControl)sender;

            // Inside 2..imported count the control steps back on its own; any other page returns
            // to the index pushed by the matching Next, e.g. scan at 7 pops back to 2 on the
            // online path above.
            if (WC.SelectedIndex > 1 && WC.SelectedIndex <= importedWizardPages.GetLength(0))
            {
                //do nothing
            }
            else
            {
                // Every page reached by a rerouted Next has an index waiting on the stack; the
                // first page disables Back in OnlineOffline_Enter, so the stack is not popped from
                // there.
                WC.SelectedIndex = (int)this.BackIndex.Pop();
                e.Cancel = true;
            }
            //we have backed up to the last page
            if (WC.SelectedIndex == (WC.WizardPages.Count - 1))
            {
                this.parentWizard.ShowFinishButton = Status.No;
                this.parentWizard.EnableBackButton = Status.Yes;
                this.parentWizard.ShowNextButton = Status.Yes;
            }
        }

        /// <summary>
        /// Handles the click event – Finish button
        /// </summary>
        /// <param name="sender">wizard control</param>
        /// <param name="e">cancel event arguments</param>
        private void wizardControl_FinishClick(object sender, System.EventArgs e)
        {
            // The rack is marked as configured before the upload; Cancel clears the same flag when
            // it deletes created modules.
            if (this.nso.Dso.HasProperty("ConfiguredRack"))
            {
                this.nso.Dso.SetPropertyValue("ConfiguredRack", true);
            }

            // The offline upload reads the rack and combo selections, the online one the scanned
            // names and chosen count.
            if (!this.m_OnlinePathSelected)
            {
                UploadOfflinePropertyBag();
            }
            else
            {
                UploadOnlinePropertyBag();
            }
            this.Close();
        }

        /// Handled Radio Button selection event for offline configuration and
        /// sets the variable m_OnlinePathSelected accordingly
        private void OfflineConfigurationRadio_CheckedChanged(object sender, EventArgs e)
        {
            // Both radio handlers derive the flag from their own button, so whichever
            // CheckedChanged fires first, the final value is the same.
            this.m_OnlinePathSelected = !((RadioButton)sender).Checked;
        }

        /// Handled Radio Button selection event for online scan configuration and
        /// sets the variable m_OnlinePathSelected accordingly
        private void OnlineConfigurationRadio_CheckedChanged(object sender, EventArgs e)
        {
            this.m_OnlinePathSelected = ((RadioButton)sender).Checked;
            if (this.m_OnlinePathSelected)
            {
                this.m_OfflinePathNotInitialized = true;
                // TypeOfModule names the family part of a count property: a value such as "saco"
                // becomes "SACO" and the count is read from "SACONumberOfModules" through
                // Convert.ToInt32.
                string sModulType = this.nso.Dso.GetPropertyValue("TypeOfModule").ToString().ToUpperInvariant();
                int iNumOfModules = Convert.ToInt32(this.nso.Dso.GetPropertyValue(sModulType + "NumberOfModules"));
                // The count is looked up as text among the combo items; SelectedIndex = count - 1
                // takes those items to be "1" to "4" in order, so a count of 3 selects index 2.
                if (this.moduleCountComboBox.Items.Contains(iNumOfModules.ToString()))
                {
                    this.moduleCountComboBox.SelectedIndex = iNumOfModules - 1;
                }
            }
            else
            {
                this.m_OnlinePathNotInitialized = true;
            }
            
            // Swaps the address panel so the address page matches the newly chosen path.
            this.ConfigurationModeSelected();
        }

        private void ConfigurationModeSelected()
        {
            if (this.m_OnlinePathSelected)
            {
                // Only one of the two panels sits in the group box at a time;
                // GetSelectedSPAAddresses reads the panel that matches the path, so the other
                // panel's boxes are ignored even while they exist.
                SPAAdressGroupBox.Controls.Clear();
                SPAAdressGroupBox.Controls.Add(this.SPAAdressOnlinePanel);
                SPAAdressOnlinePanel.Dock = DockStyle.Fill;
                SPAAdressLabel.Text = "Please enter the addresses of the selected modules";
                SPAAdressLabel.TextAlign = ContentAlignment.MiddleLeft;
            }
            else
            {
                SPAAdressGroupBox.Controls.Clear();
                SPAAdressGroupBox.Controls.Add(this.SPAAdressOfflinePanel);
                SPAAdressOfflinePanel.Dock = DockStyle.Fill;
                SPAAdressOfflinePanel.Text = "";
            }
        }

        #endregion Event Handlers

        #region Methods

        /// selection between SPA and IEC61850 protocol if SPACOM Gateway already exists
        /// s/w will not allow to create another IEC61850 GW & it's childern
        /// and will only recofigure the existing gateway
        public string ProtocolSelected
        {
            get
            {
                return this.selectedProtocol;
            }
        }

        /// check if the IEC ED exists in the structure
        private void SetProtocol()
        {
            IPCMNavigatorStructure[] structures = nso.Kernel.Navigator.GetStructures();

            IPCMNavigatorStructure commStructure = null;
            IPCMNavigatorStructureObject spazcNso = null;

            foreach (IPCMNavigatorStructure structure in structures)
            {
                if (structure.StructureType.Equals(DataStructureType.CommunicationStructure))
                {
                    commStructure = structure;
                }
            }
            spazcNso = this.GetSPAZCNso;
            if (spazcNso == null)
            {
                this.generateButton.Text = "Generate";
                this.selectedProtocol = "SPA";
            }
            else
            {
                this.generateButton.Text = "Import";
                this.selectedProtocol = "IEC61850";
            }
        }

        /// removing the dummy wizardpages that are passed by the communicationwizard
        /// and adding the actual wizardpages to the wizard control on various contitions.
        private void InitializeWizardPageArray()
        {
            //These wizard pages are from the communication wizard. The communication wizard has to be included inbetween the online offline and relay selection
            importedWizardPages = communicationWizard.GetWizardPages();
            this.m_NumOfCommunicationWizardPages = importedWizardPages.Length;

            // With no imported pages only four pages exist and the offline table stays all zeros,
            // giving first page, relay, generate, finish. The online entry 1 = 1 makes Next from
            // relay land on finish, since 1 + 1 + 1 = 3.
            if (m_NumOfCommunicationWizardPages == 0)
            {
                wizardPages = new WizardPage[4];
                wizardPages[0] = this.onlineOffline;
                wizardPages[1] = this.relayModuleSelection;
                wizardPages[2] = this.generatePage;
                wizardPages[3] = this.finishPage;
                this.m_WizardPageOfflineOffsetValues = new int[3];
                this.m_WizardPageOnlineOffsetValues = new int[3];
                this.m_WizardPageOnlineOffsetValues[1] = 1;
                // Offline: Next from generatePage (2) goes to 2+0+1 = 3, which is finishPage.
                this.m_WizardPageOfflineOffsetValues[2] = 0;
            }
            else
            {
                // Layout: page 0, then the N imported pages at 1..N, then relay, generate, finish,
                // module count and scan at N+1..N+5, so the array has N + 6 entries.
                wizardPages = new WizardPage[(6 + importedWizardPages.GetLength(0))];
                wizardPages[0] = this.onlineOffline;
                for (int i = 0; i < importedWizardPages.GetLength(0); i++)
                {
                    wizardPages[i + 1] = importedWizardPages[i];
                }
                wizardPages[importedWizardPages.GetLength(0) + 1] = this.relayModuleSelection;
                wizardPages[importedWizardPages.GetLength(0) + 2] = this.generatePage;
                wizardPages[importedWizardPages.GetLength(0) + 3] = this.finishPage;
                wizardPages[importedWizardPages.GetLength(0) + 4] = this.modulesSelectionPage;
                wizardPages[importedWizardPages.GetLength(0) + 5] = this.scanPage;
                // Online entries: 0 jumps to the module count page at N+4 (offset length - 3 = N +
                // 3, plus 1), N jumps to scan at N+5, scan goes back to generate at N+2, and the
                // count page returns to page 1; all other entries are zero.
                m_WizardPageOnlineOffsetValues = new int[wizardPages.Length];
                m_WizardPageOnlineOffsetValues[this.m_NumOfCommunicationWizardPages] = 4;
                m_WizardPageOnlineOffsetValues[0] = wizardPages.Length - 3;
                m_WizardPageOnlineOffsetValues[wizardPages.Length - 1] = -4;
                m_WizardPageOnlineOffsetValues[wizardPages.Length - 2] = (-wizardPages.Length) + 2;
                // Offline entries: 0 goes to relay at N+1, relay returns to page 1, and the last
                // imported page N skips over relay to generate at N+2.
                m_WizardPageOfflineOffsetValues = new int[wizardPages.Length];
                m_WizardPageOfflineOffsetValues[0] = this.m_NumOfCommunicationWizardPages;
                m_WizardPageOfflineOffsetValues[m_NumOfCommunicationWizardPages + 1] = -m_NumOfCommunicationWizardPages - 1;
                m_WizardPageOfflineOffsetValues[m_NumOfCommunicationWizardPages] = 1;
            }
        }

        /// adding the WizardPages belonging to this class as sell as the communicationWizard's wizard pages to the wizardcontroller
        private void AddWizardPagesToWizardControl()
        {
            // Replaces every page the designer added, including the two address pages, with the
            // built array; SelectedIndex 0 starts the run on the first page.
            this.wizardControl.WizardPages.Clear();
            this.wizardControl.WizardPages.AddRange(wizardPages);
            this.wizardControl.SelectedIndex = 0;
        }

        /// Initializes the various controls and variables (arrays,.xml files et)
        private void Initialize()
        {
            // The package folder must be known before the image, XML and help file below are
            // loaded from it.
            this.ConnectivityPackagePath = this.GetAssemblyFolderPath();
            Image image;
            // Image.FromFile throws when the power supply image is missing, which aborts
            // SetTargetObject; a 112 x 200 thumbnail is kept so the source image can be disposed,
            // releasing the file.
            image = Image.FromFile(Path.Combine(this.ConnectivityPackagePath, PATH_MODULE_IMAGES + "PowerSupply.jpg"));
            this.powerModuleImage.Image = image.GetThumbnailImage(112, 200, null, new System.IntPtr());
            image.Dispose();
            // Sets up the address panel for the offline radio, which is checked by default.
            this.ConfigurationModeSelected();
            this.ReadXml = new WizardXML(this.ConnectivityPackagePath);
            // Rack names go straight into rackTypeComboBox; selecting one later triggers the whole
            // product and slot fill cascade.
            this.rackTypeComboBox.Items.AddRange(ReadXml.GetRackNames().ToArray());
            this.m_Modules = ReadXml.GetModulesFromXML();
            string language = GetLanguage();

            // Help path: package folder, help folder, two-letter language, the standard folder
            // from GetStandard, then a file name ending in the language plus "a.chm"; language
            // "de" gives a name ending in "dea.chm".
            string helpFileURI = Path.Combine(Path.Combine(Path.Combine(this.ConnectivityPackagePath, PATH_HELP_FILES), language), this.GetStandard() + @"//IEDConfWizard_SPACOM_" + language + "a.chm");
            // A missing localized file falls back to the English folder and file name.
            if (!File.Exists(helpFileURI))
            {
                language = "EN";
                if (!File.Exists(helpFileURI = Path.Combine(Path.Combine(Path.Combine(this.ConnectivityPackagePath, PATH_HELP_FILES), language), this.GetStandard() + @"//IEDConfWizard_SPACOM_" + language + "a.chm")))
                {
                    helpFileURI = Path.Combine(Path.Combine(Path.Combine(this.ConnectivityPackagePath, PATH_HELP_FILES), "EN"), @"IEC//IEDConfWizard_SPACOM_" + language + "a.chm");
                }

            }
            this.helpProvider.HelpNamespace = helpFileURI;
        }

        private void wizardControl_WizardPageEnter(WizardPage wp, WizardControl wc)
        {
            this.SetHelp(wp);
        }

        private void SetHelp(WizardPage selectedPage)
        {
            // Help is forwarded to the host by reflection, and only when the host type has public
            // UnsetWizardControlHelp and SetWizardControlHelp methods; otherwise entering a page
            // changes no help.
            Type thisType = this.parentWizard.GetType();
            if (thisType.GetMethod("UnsetWizardControlHelp") != null && null != thisType.GetMethod("SetWizardControlHelp"))
            {
                BindingFlags flags = System.Reflection.BindingFlags.DeclaredOnly | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.InvokeMethod;

                object oHelpFileName = this.helpProvider.HelpNamespace;
                object oNavigatorObject = this.helpProvider.GetHelpNavigator(selectedPage);
                object oKeyword = this.helpProvider.GetHelpKeyword(selectedPage);
                // The three arguments are the help file, the page's navigator and its keyword,
                // passed in that order.
                object[] oParameters = new object[] { oHelpFileName, oNavigatorObject, oKeyword };

                // The host's help is always cleared first and set again only for pages other than
                // this wizard's own eight, that is, for pages supplied by the communication
                // wizard; names are compared ignoring case.
                thisType.InvokeMember("UnsetWizardControlHelp", flags, null, this.parentWizard, null);

                if (string.Compare(selectedPage.Name, this.generatePage.Name, true, System.Globalization.CultureInfo.InvariantCulture) != 0 &&
                    string.Compare(selectedPage.Name, this.finishPage.Name, true, System.Globalization.CultureInfo.InvariantCulture) != 0 &&
                    string.Compare(selectedPage.Name, this.modulesSelectionPage.Name, true, System.Globalization.CultureInfo.InvariantCulture) != 0 &&
                    string.Compare(selectedPage.Name, this.scanPage.Name, true, System.Globalization.CultureInfo.InvariantCulture) != 0 &&
                    string.Compare(selectedPage.Name, this.relayModuleSelection.Name, true, System.Globalization.CultureInfo.InvariantCulture) != 0 &&
                    string.Compare(selectedPage.Name, this.onlineOffline.Name, true, System.Globalization.CultureInfo.InvariantCulture) != 0 &&
                    string.Compare(selectedPage.Name, this.SPAAdress.Name, true, System.Globalization.CultureInfo.InvariantCulture) != 0 &&
                    string.Compare(selectedPage.Name, this.IEC61850Adress.Name, true, System.Globalization.CultureInfo.InvariantCulture) != 0)
                {
                    thisType.InvokeMember("SetWizardControlHelp", flags, null, this.parentWizard, oParameters);
                }
            }
        }

        private void OnlineOffline_Enter(object sender, EventArgs e)
        {
            this.parentWizard.Title = resourceManager.GetString("objectTypeWizard");
            // Each page sets the hosting form's size itself, so the dialog resizes on every page
            // change; the first page uses the compact 416 x 324.
            Size size = new Size(416, 324);
            ((WizardPage)sender).FindForm().Size = size;
            SetDRAVEVIOLogo();
            // Back is disabled on the first page, which keeps BackIndex from being popped while it
            // is empty.
            this.parentWizard.EnableBackButton = Status.No;
            this.parentWizard.EnableNextButton = Status.Yes;
            this.parentWizard.ShowFinishButton = Status.No;
            this.parentWizard.ShowNextButton = Status.Yes;
            this.parentWizard.ShowBackButton = Status.Yes;
        }

        private void RelayModuleSelection_Enter(object sender, EventArgs e)
        {
            //Setting Wizardpage buttons
            this.parentWizard.EnableNextButton = Status.No;

            // The relay page is the largest, 575 x 600, to hold up to four module slots with
            // pictures.
            Size size = new Size(575, 600);
            ((WizardPage)sender).FindForm().Size = size;

            // The fill runs once per offline visit: it selects the rack, which cascades through
            // the product and module combo handlers, and presets the slots from the target's
            // stored properties.
            if (this.m_OfflinePathNotInitialized)
            {
                FillRelayTypeCompoSelections();
                m_OfflinePathNotInitialized = false;
            }

            // Next follows m_SelectedModules, which UpdateSelectedModules keeps in step with the
            // slot combos.
            if (this.m_SelectedModules.Count > 0)
                this.parentWizard.EnableNextButton = Status.Yes;
            else
                this.parentWizard.EnableNextButton = Status.No;

            SetDRAVEVIOLogo();
            this.parentWizard.EnableBackButton = Status.Yes;
            this.parentWizard.ShowFinishButton = Status.No;
        }

        private void ModuleSelectionPage_Enter(object sender, EventArgs e)
        {
            Size size = new Size(416, 324);
            ((WizardPage)sender).FindForm().Size = size;
            // Next requires a chosen module count; choosing one later also enables Next through
            // moduleCountComboBox_SelectedIndexChanged.
            if (moduleCountComboBox.SelectedIndex != -1)
            {
                this.parentWizard.EnableNextButton = Status.Yes;
            }
            else
                this.parentWizard.EnableNextButton = Status.No;
            this.parentWizard.EnableBackButton = Status.Yes;
        }

        private void SPAAdress_Enter(object sender, EventArgs e)
        {
            // Name is assigned before Text because the chained assignment runs right to left;
            // generateButton_TextChanged, raised by the Text change, reads Name to pick the click
            // handler. If the text is unchanged no event fires and the handler stays as it was.
            generateButton.Text = generateButton.Name = resourceManager.GetString("generateBtnText");
            WizardPage w = (WizardPage)sender;
            // The single address panel moves into whichever address page is entered, since a
            // control can have only one parent.
            w.Controls.Add(this.SPAAdressPanel);
            // Online, the form is sized for two address rows; more rows need the taller form.
            if (!this.m_OnlinePathSelected || this.m_OnlineNoOfModules > 2)
            {
                // When the form is narrower than the module strip (sz) it is widened to sz + 32
                // and made 540 high; otherwise only its height changes, to 535.
                if (w.FindForm().Size.Width < sz)
                {
                    w.FindForm().Size = new Size(sz + 32, 540);
                }
                else
                    w.FindForm().Size = new Size(w.Size.Width, 535);
            }
            this.parentWizard.ShowFinishButton = Status.No;
        }

        private void SPAAdress_Leave(object sender, EventArgs e)
        {
            ArrayList arrayListSPAAdresses;
            this.GetSelectedSPAAddresses(out arrayListSPAAdresses);
            // Addresses are written back only when there is one box per existing child, so boxes
            // and children can be matched by position.
            if (arrayListSPAAdresses.Count == nso.GetAllNodesOnObject().Length)
            {
                this.m_childNsosAddress.Clear();
                int iCounter = 0;
                IPCMNavigatorStructureObject[] structchildOjects = nso.GetAllNodesOnObject();
                // Children are compared in order with the box at the same position; the first
                // differing value is stored on that child and the loop stops, so m_Changed ends
                // true only if some child differed. Boxes [1, 2] against stored [1, 5] set child 1
                // to 2 and leave m_childNsosAddress holding just 2.
                foreach (IPCMNavigatorStructureObject pcmstrObjec in structchildOjects)
                {
                    if (pcmstrObjec.Dso.HasProperty("StationAddress"))
                    {
                        if (Convert.ToInt32(arrayListSPAAdresses[iCounter]) != Convert.ToInt32(pcmstrObjec.Dso.GetPropertyValue("StationAddress")))
                        {
                            pcmstrObjec.Dso.SetPropertyValue("StationAddress", Convert.ToInt32(arrayListSPAAdresses[iCounter]));
                            this.m_childNsosAddress.Add(arrayListSPAAdresses[iCounter]);
                            this.m_Changed = true;
                            break;
                        }
                        else
                        {
                            this.m_Changed = false;
                        }
                    }
                    else
                    {
                        // A child without StationAddress is treated as one using SPATCPDevice.
                        if (Convert.ToInt32(arrayListSPAAdresses[iCounter]) != Convert.ToInt32(pcmstrObjec.Dso.GetPropertyValue("SPATCPDevice")))
                        {
                            pcmstrObjec.Dso.SetPropertyValue("SPATCPDevice", Convert.ToInt32(arrayListSPAAdresses[iCounter]));
                            this.m_childNsosAddress.Add(arrayListSPAAdresses[iCounter]);
                            this.m_Changed = true;
                            break;
                        }
                        else
                        {
                            this.m_Changed = false;
                        }
                    }
                    iCounter++;
                }

                // An address change online invalidates the earlier scan: m_Scanned is cleared and
                // the scan slots and m_ScannedModules are rebuilt, so Next on the scan page stays
                // off until a new scan.
                if (this.m_Changed)
                {
                    if (this.m_OnlinePathSelected)
                    {
                        this.m_Scanned = false;
                        foreach (WizardPage wp in wizardControl.WizardPages)
                        {
                            if (wp.Name == "scanPage")
                                this.AddControls(wp);
                        }
                    }
                }
            }

        }

        private void IEC61850Adress_Enter(object sender, EventArgs e)
        {
            // Same layout steps as SPAAdress_Enter, but the button takes the import text, which
            // generateButton_TextChanged compares with "Generate" to choose the click handler.
            generateButton.Text = generateButton.Name = resourceManager.GetString("importBtnText");
            WizardPage w = (WizardPage)sender;
            w.Controls.Add(this.SPAAdressPanel);
            if (!this.m_OnlinePathSelected || this.m_OnlineNoOfModules > 2)
            {
                if (w.FindForm().Size.Width < sz)
                {
                    w.FindForm().Size = new Size(sz + 32, 540);
                }
                else
                    w.FindForm().Size = new Size(w.Size.Width, 535);
            }
            this.parentWizard.ShowFinishButton = Status.No;

        }

        private void scanPage_Enter(object sender, EventArgs e)
        {
            Size size = new Size(500, 550);
            ((WizardPage)sender).FindForm().Size = size;
            // Next stays off until a scan has succeeded, so the generate page cannot be reached
            // without scanned module names.
            if (this.m_Scanned)
                this.parentWizard.EnableNextButton = Status.Yes;
            else
                this.parentWizard.EnableNextButton = Status.No;
        }

        private void generatePage_Enter(object sender, EventArgs e)
        {
            // Generate and import are started from the button on this page, so Next stays
            // available and Finish hidden.
            Size size = new Size(450, 500);
            ((WizardPage)sender).FindForm().Size = size;
            this.parentWizard.ShowNextButton = Status.Yes;
            this.parentWizard.EnableNextButton = Status.Yes;
            parentWizard.ShowFinishButton = Status.No;
        }

        private void finishPage_Enter(object sender, EventArgs e)
        {
            // Finish is the only way forward from here; Next is hidden and disabled.
            this.parentWizard.ShowNextButton = Status.No;
            this.parentWizard.EnableNextButton = Status.No;
            parentWizard.ShowFinishButton = Status.Yes;
            parentWizard.ShowBackButton = Status.Yes;
            parentWizard.EnableBackButton = Status.Yes;
            parentWizard.EnableFinishButton = Status.Yes;
        }

        /// trying to set the wizard relay image from the specified path OR 
        /// if the image is not present sets the DRAVEVIO image (default)
        private void SetWizardRelayImage()
        {
            try
            {
                Image image = Image.FromFile(Path.Combine(this.ConnectivityPackagePath, "SPACOM.jpg"));
                Size size = parentWizard.Picture.Size;
                parentWizard.Picture = image.GetThumbnailImage(size.Width, size.Height, null, new System.IntPtr());
                image.Dispose();
            }
            catch (FileNotFoundException)
            {
                SetDRAVEVIOLogo();
            }
        }

        private void SetDRAVEVIOLogo()
        {
            string Delimiter = Path.DirectorySeparatorChar.ToString();
            char[] Delim = Delimiter.ToCharArray();
            string[] SplittedFolderPath = null;
            // The package path is split at the directory separator and its last three segments
            // dropped to get a base folder: six segments A\B\C\D\E\F keep A\B\C. With fewer than
            // three segments the count is negative and String.Join throws before the try block.
            SplittedFolderPath = this.ConnectivityPackagePath.Split(Delim);
            string BackFolderPath = string.Empty;
            if (SplittedFolderPath.Length > 0)
                BackFolderPath = String.Join(Delimiter, SplittedFolderPath, 0, SplittedFolderPath.Length - 3);
            try
            {
                // The logo is loaded from a fixed two-level sub-folder of that base and shown as a
                // 64 x 64 thumbnail; a missing file is caught.
                Image image = Image.FromFile(Path.Combine(Path.Combine(Path.Combine(BackFolderPath, "FI IED Common"), "Configuration Wizard"), "dravevio_SPACOMlogo.gif"));
                parentWizard.Picture = image.GetThumbnailImage(64, 64, null, new System.IntPtr());
                image.Dispose();
            }
            catch
            {
                new PCMToolException(resourceManager.GetString("imagenotfound"));
            }
        }

        /// <summary>
        /// Shows the label of relay configuration
        /// </summary>
        /// <param name="relayName">name of relay</param>
        private void DisplayLabel(string relayName)
        {
            // Scans the rack table for an exact, case-sensitive key match; Hashtable keys are
            // unique, so at most one description is found, and a miss shows a fixed prompt.
            this.hashEnumerator = this.m_Racks.GetEnumerator();
            bool foundIt = false;
            string strTempDescription = string.Empty;
            while (hashEnumerator.MoveNext())
            {
                if (hashEnumerator.Key.ToString()
                    == relayName)
                {
                    strTempDescription = hashEnumerator.Value.ToString();
                    foundIt = true;
                }
            }
            if (foundIt)
            {
                this.relayDescriptionLabel.Text = strTempDescription;
            }
            else
            {
                this.relayDescriptionLabel.Text = "Configure the Relay";
            }
        }

        /// <summary>
        /// Display image information for the selected SPACOM device.
        /// </summary>
        /// <param name="relayName">Name of the selected SPACOM device.</param>
        private void DisplayImageControl(string relayName)
        {
            // For racks other than the SACO constant only the first eight characters name the
            // image, so "ABCD 123C" uses "ABCD 123.jpg"; a name under eight characters throws
            // here, outside the try block.
            if (rackTypeComboBox.SelectedItem.ToString() != SACO)
            {
                relayName = relayName.Substring(0, 8);
            }
            try
            {
                // A missing image file is caught and the previous picture stays.
                Image image = Image.FromFile(Path.Combine(this.ConnectivityPackagePath, PATH_RELAY_IMAGES + relayName + ".jpg"));
                relayPicture.Image = image.GetThumbnailImage(104, 72, null, new System.IntPtr());
                image.Dispose();
            }
            catch
            {
                new PCMToolException(resourceManager.GetString("imagenotfound"));
            }
        }

        /// finding the correct location for top-left corner of the image panel for the given number of modules 
        /// as listing of modules can start from middle as well.
        private int GetLocation(int count)
        {
            // Left offset in pixels that centres a slot strip: 0 for four slots, 75 for three, 135
            // for one; any other count, two included, gets 0.
            int modulesLocation = 0;
            switch (count)
            {
                case 4:
                    modulesLocation = 0;
                    break;

                case 3:
                    modulesLocation = 75;
                    break;

                case 1:
                    modulesLocation = 135;
                    break;
            }
            return modulesLocation;
        }

        /// <summary>
        /// Adds the modules combo boxes and images to the wizard page
        /// </summary>
        /// <param name="modulesCount">count of modules</param>
        private void AddImageControls(int modulesCount)
        {
            int modulesLocation = 0;
            //Setting the Location for the addtional controls depending upon number of boards
            modulesLocation = this.GetLocation(modulesCount);

            // New arrays replace the old ones on each call; the earlier slot controls leave with
            // the cleared group box below.
            modulesLabel = new Label[modulesCount];
            modulesPictureBox = new PictureBox[modulesCount];
            modulesComboBox = new ComboBox[modulesCount];
            foreach (WizardPage wp in wizardControl.WizardPages)
            {
                // Controls are built only if the relay page is among the current wizard pages; the
                // name match ignores case.
                if (string.Compare(wp.Name.ToUpperInvariant(), "RELAYMODULESELECTION", true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                {
                    for (int j = 0; j < modulesCount; j++)
                    {
                        //initializing the Module Combobox
                        modulesComboBox[j] = new ComboBox();
                        modulesComboBox[j].Name = "ModuleComboBox" + (j + 1);
                        // Slot j sits at x = 136 + 84 j + offset; for three slots the offset is
                        // 75, giving x = 211, 295 and 379.
                        modulesComboBox[j].Location = new Point(136 + (j * 84) + modulesLocation, 23);
                        modulesComboBox[j].Size = new Size(84, 21);
                        modulesComboBox[j].Sorted = true;
                        modulesComboBox[j].DropDownStyle = ComboBoxStyle.DropDownList;
                        // Every combo starts with one blank item, which stands for no module in
                        // that slot.
                        modulesComboBox[j].Items.Add("");
                        modulesComboBox[j].SelectedIndexChanged += new EventHandler(this.SelectedModules_SelectedIndexChanged);
                        modulesPictureBox[j] = new PictureBox();
                        modulesPictureBox[j].Name = "Image" + (j + 1);
                        modulesPictureBox[j].Location = new Point(136 + (j * 84) + modulesLocation, 48);
                        modulesPictureBox[j].Size = new Size(84, 200);
                        modulesPictureBox[j].BorderStyle = BorderStyle.FixedSingle;
                        modulesPictureBox[j].BackColor = System.Drawing.Color.FromArgb(255, 255, 192);
                        modulesLabel[j] = new Label();
                        modulesLabel[j].Text = "Module" + (j + 1);
                        modulesLabel[j].Name = "Module" + (j + 1);
                        modulesLabel[j].Location = new Point(136 + (j * 84) + modulesLocation, 250);
                        modulesLabel[j].Size = new Size(84, 55);
                        modulesPictureBox[j].Visible = true;
                        modulesComboBox[j].Visible = true;
                        modulesLabel[j].Visible = true;
                    }
                    //Removing the Panel which Display Power Supply
                    imageGroupBox.Controls.Clear();

                    //Setting the Power Supply Image Location
                    powerModuleImage.Location = new Point(modulesPictureBox[0].Location.X - powerModuleImage.Size.Width, powerModuleImage.Location.Y);
                    // The power image is re-added first and placed flush left of slot 0; clearing
                    // the box also removed the designer's other picture, which is not added back.
                    imageGroupBox.Controls.Add(this.powerModuleImage);
                    imageGroupBox.Controls.AddRange(this.modulesLabel);
                    imageGroupBox.Controls.AddRange(this.modulesPictureBox);
                    imageGroupBox.Controls.AddRange(this.modulesComboBox);
                }
            }
        }

        /// <summary>
        /// VisibleChanged event handler for powerModuleImage,
        /// which will resize the other pictureBoxes in case the poweModuleImage is inivisible
        /// </summary>
        /// <param name="sender">powerModuleImage</param>
        /// <param name="e">empty event args</param>
        private void powerModuleImage_VisibleChanged(object sender, EventArgs e)
        {
            // When the power image is hidden its space goes to the slots: every other control in
            // the group box moves left by an amount that depends on the slot count.
            if (!((PictureBox)sender).Visible)
            {
                int xModifier = 0;
                switch (this.modulesPictureBox.Length)
                {
                    // With one slot the picture doubles to 168 wide and the blank choice is
                    // removed, so that slot can no longer be left empty; all other controls move
                    // 112 pixels left.
                    case 1:
                        xModifier = 112;
                        modulesPictureBox[0].Size = new Size(modulesPictureBox[0].Size.Width * 2, modulesPictureBox[0].Size.Height);
                        modulesComboBox[0].Items.Remove("");
                        break;
                    // Three slots shift by 30 and four by 0; two slots match no case and keep a
                    // shift of 0.
                    case 3:
                        xModifier = 30;
                        break;
                    case 4:
                        xModifier = 0;
                        break;
                }
                foreach (Control c in imageGroupBox.Controls)
                {
                    if (string.Compare(c.Name, "powerModuleImage", true, System.Globalization.CultureInfo.InvariantCulture) != 0)
                        c.Location = new Point(c.Location.X - xModifier, c.Location.Y);
                }
            }
            else
            {
                // Showing the power image again resets the first slot picture to its 84 x 200
                // size.
                this.modulesPictureBox[0].Size = new Size(84, 200);
            }
        }

        private void AddControls(WizardPage wizardPage)
        {
            int noOfModules = 0;
            NumericUpDown[] numericModules;

            if (this.m_OnlinePathSelected)
            {
                noOfModules = this.m_OnlineNoOfModules;
            }
            else
            {
                noOfModules = (int)(this.m_SelectedModules.Capacity);
            }
            numericModules = new NumericUpDown[noOfModules];

            if (this.m_OnlinePathSelected)
            {
                noOfModules = this.m_OnlineNoOfModules;
                // Every online call replaces the scanned list, but only the scan page branch fills
                // it with one empty entry per module, so the scan page has to be built after any
                // address page for the list to have its slots.
                m_ScannedModules = new ArrayList();
                if (wizardPage.Name == "scanPage")
                {
                    // Scan slots are 80 pixels apart starting at x = 32 (32, 112, 192, 272 for
                    // four); the Module, Image and DescriptionLabel names end in the one-based
                    // slot digit that ModuleIdentification and ScannedLabel_TextChanged match on.
                    Label[] labels = new Label[noOfModules];
                    PictureBox[] pictures = new PictureBox[noOfModules];
                    Label[] descriptionLabels = new Label[noOfModules];
                    string strCaption = string.Empty;

                    for (int i = 0; i < noOfModules; i++)
                    {
                        labels[i] = new Label();
                        labels[i].Text = "Module" + (i + 1);
                        labels[i].Name = "Module" + (i + 1);
                        m_ScannedModules.Add(string.Empty);
                        labels[i].Location = new Point(32 + (i * 80), 25);
                        labels[i].Size = new Size(69, 21);
                        labels[i].Visible = true;
                        pictures[i] = new PictureBox();
                        pictures[i].Name = "Image" + (i + 1);
                        pictures[i].Location = new Point(32 + (i * 80), 51);
                        pictures[i].Size = new Size(76, 200);
                        pictures[i].BorderStyle = BorderStyle.FixedSingle;
                        pictures[i].Visible = true;
                        pictures[i].BackColor = System.Drawing.Color.FromArgb(255, 255, 192);
                        descriptionLabels[i] = new Label();
                        descriptionLabels[i].Name = "DescriptionLabel" + (i + 1);
                        descriptionLabels[i].Size = new Size(76, 55);
                        descriptionLabels[i].Location = new Point(32 + (i * 80), 256);
                    }
                    // Labels are added before pictures and description labels, so a search by name
                    // digit over the controls meets a slot's Module label first.
                    this.scannedIamgegroupBox.Controls.Clear();
                    this.scannedIamgegroupBox.Controls.AddRange(labels);
                    this.scannedIamgegroupBox.Controls.AddRange(pictures);
                    this.scannedIamgegroupBox.Controls.AddRange(descriptionLabels);
                }
                else
                {
                    Label[] labels = new Label[noOfModules];
                    PictureBox[] pictures = new PictureBox[noOfModules];

                    for (int i = 0; i < noOfModules; i++)
                    {
                        labels[i] = new Label();
                        labels[i].Size = new Size(125, 21);
                        // Online address rows are 60 pixels apart; each box accepts 1 to 999 and
                        // starts at the existing child's address when CompareLists reports the
                        // same module set, otherwise at its slot number 1, 2, 3 and so on.
                        labels[i].Location = new Point(52, (15 + (i * 60)));
                        labels[i].Name = "label" + (i + 1);
                        labels[i].Text = "Module" + (i + 1) + " address:";
                        labels[i].Visible = true;
                        numericModules[i] = new NumericUpDown();
                        numericModules[i].Location = new Point(190, (15 + (i * 60)));
                        numericModules[i].Visible = true;
                        numericModules[i].Size = new Size(64, 20);
                        numericModules[i].Name = "spaAdressNumUpDown" + (i + 1);
                        numericModules[i].Maximum = 999;
                        numericModules[i].Minimum = 1;
                        int a = 0;
                        // CompareLists is evaluated again for every row; when it is true,
                        // m_childNsosAddress must hold at least as many entries as there are rows.
                        if (CompareLists()) //same set of modules found under the IED selected
                        {
                            a = Convert.ToInt32(this.m_childNsosAddress[i].ToString());
                        }
                        else
                        {
                            a = (i + 1);
                        }
                        numericModules[i].Value = a;
                        numericModules[i].TabIndex = i;
                    }
                    this.SPAAdressOnlinePanel.Controls.Clear();
                    this.SPAAdressOnlinePanel.Controls.AddRange(labels);
                    this.SPAAdressOnlinePanel.Controls.AddRange(numericModules);
                }
            }
            else
            {
                // Offline, the number of columns is the number of picked modules.
                noOfModules = this.m_SelectedModules.Count;

                Label[] labels = new Label[noOfModules];
                PictureBox[] p = new PictureBox[noOfModules];
                Label[] descriptionLabels = new Label[noOfModules];
                string Gname = string.Empty;

                for (int moduleCounter = 0; moduleCounter < noOfModules; moduleCounter++)
                {
                    labels[moduleCounter] = new Label();
                    labels[moduleCounter].Text = this.m_SelectedModules[moduleCounter].ToString();
                    labels[moduleCounter].Size = new Size(74, 19);
                    labels[moduleCounter].Name = "label" + (moduleCounter + 1);
                    labels[moduleCounter].Visible = true;
                    numericModules[moduleCounter] = new NumericUpDown();
                    numericModules[moduleCounter].Visible = true;
                    numericModules[moduleCounter].Size = new Size(64, 20);
                    numericModules[moduleCounter].Name = "spaAdressNumUpDown" + (moduleCounter + 1);
                    Gname = this.m_SelectedModules[moduleCounter].ToString();
                    numericModules[moduleCounter].Maximum = 999;
                    numericModules[moduleCounter].Minimum = 1;
                    int a = 0;
                    if (CompareLists()) //same set of modules found under the IED selected
                    {
                        a = Convert.ToInt32(this.m_childNsosAddress[moduleCounter].ToString());
                    }
                    else
                    {
                        a = (moduleCounter + 1);
                    }
                    numericModules[moduleCounter].Value = a;
                    numericModules[moduleCounter].TabIndex = moduleCounter;
                    p[moduleCounter] = new PictureBox();
                    p[moduleCounter].Name = "Image" + (moduleCounter + 1);
                    descriptionLabels[moduleCounter] = new Label();
                    descriptionLabels[moduleCounter].Name = "Label" + (moduleCounter + 1);
                    descriptionLabels[moduleCounter].Size = new Size(76, 55);
                    // The description comes from m_Modules by exact, case-sensitive key match,
                    // unlike the case-insensitive lookups elsewhere.
                    hashEnumerator = m_Modules.GetEnumerator();
                    descriptionLabels[moduleCounter].Visible = true;

                    while (hashEnumerator.MoveNext())
                    {
                        if (hashEnumerator.Key.ToString() == Gname)
                            descriptionLabels[moduleCounter].Text = hashEnumerator.Value.ToString();

                    }

                    Image image = null;
                    // Names starting with "SPTO" get a double-width 152 pixel picture, all others
                    // 76; a missing image file is caught and leaves the box empty.
                    if (Gname.StartsWith("SPTO"))
                    {
                        p[moduleCounter].Size = new Size(152, 200);
                        try
                        {
                            image = Image.FromFile(Path.Combine(this.ConnectivityPackagePath, PATH_MODULE_IMAGES + Gname + ".jpg"));
                            p[moduleCounter].Image = image.GetThumbnailImage(152, 200, null, new System.IntPtr());
                            image.Dispose();
                        }
                        catch
                        {
                            new DRAVEVIO.PCM.Utility.Exceptions.PCMToolException("moduleimage" + image);
                        }
                    }
                    else
                    {
                        p[moduleCounter].Size = new Size(76, 200);
                        try
                        {
                            image = Image.FromFile(Path.Combine(this.ConnectivityPackagePath, PATH_MODULE_IMAGES + Gname + ".jpg"));
                            p[moduleCounter].Image = image.GetThumbnailImage(76, 200, null, new System.IntPtr());
                            image.Dispose();
                        }
                        catch
                        {
                            new DRAVEVIO.PCM.Utility.Exceptions.PCMToolException("moduleimage" + image);
                        }
                    }
                    // Each column after the first starts 15 pixels right of the previous picture:
                    // a 76-wide picture at 32 ends at 108, so the next column starts at 123; if
                    // that one is 152 wide, sz becomes 275. sz is set only from the second column
                    // on.
                    if (moduleCounter > 0)
                    {
                        labels[moduleCounter].Location = new Point(15 + p[moduleCounter - 1].Location.X + p[moduleCounter - 1].Size.Width, 2);
                        numericModules[moduleCounter].Location = new Point(15 + p[moduleCounter - 1].Location.X + p[moduleCounter - 1].Size.Width, 22);
                        p[moduleCounter].Location = new Point(15 + p[moduleCounter - 1].Location.X + p[moduleCounter - 1].Size.Width, 52);
                        descriptionLabels[moduleCounter].Location = new Point(15 + p[moduleCounter - 1].Location.X + p[moduleCounter - 1].Size.Width, 262);
                        sz = p[moduleCounter].Location.X + p[moduleCounter].Size.Width;
                    }
                    else
                    {
                        labels[moduleCounter].Location = new Point(32, 2);
                        numericModules[moduleCounter].Location = new Point(32, 22);
                        p[moduleCounter].Location = new Point(32, 52);
                        descriptionLabels[moduleCounter].Location = new Point(32, 262);

                    }
                }
                // Clearing drops the boxes of an earlier pick; the numeric boxes are added in
                // column order, which GetSelectedSPAAddresses relies on to pair each value with
                // its module.
                this.SPAAdressOfflinePanel.Controls.Clear();
                this.SPAAdressOfflinePanel.Controls.AddRange(labels);
                this.SPAAdressOfflinePanel.Controls.AddRange(numericModules);
                this.SPAAdressOfflinePanel.Controls.AddRange(p);
                this.SPAAdressOfflinePanel.Controls.AddRange(descriptionLabels);
            }
        }

        public IPCMNavigatorStructureObject GetSPAZCGuid()
        {
            IPCMNavigatorStructureObject spazcNso = null;
            string spazcGuid = string.Empty;
            try
            {
                // The gateway Guid comes from the first module definition of the target's object
                // type; if that type does not implement the interface the cast throws and the
                // exception is swallowed, so no Guid is taken.
                IPCMSPACOMCommunication spcCom = (IPCMSPACOMCommunication)this.nso.PCMObjectType;

                SPACOMModuleDefinition[] moduleDefinitons = spcCom.GetSPACOMModuleDefinitions();
                if (moduleDefinitons != null)
                {
                    if (moduleDefinitons.Length > 0)
                    {
                        spazcGuid = moduleDefinitons[0].GatewayGuid;
                    }
                }

            }
            catch
            {
            }
            IPCMNavigatorStructure[] structures = nso.Kernel.Navigator.GetStructures();

            IPCMNavigatorStructure commStructure = null;

            // When several structures are communication structures, the last one in the list is
            // used.
            foreach (IPCMNavigatorStructure structure in structures)
            {
                if (structure.StructureType.Equals(DataStructureType.CommunicationStructure))
                {
                    commStructure = structure;
                }
            }
            // Without a Guid, each child's parent in the communication structure is looked up, and
            // the first one whose type caption equals the literal "IEC61850 GW IED" is taken.
            if (spazcGuid == string.Empty || spazcGuid == "")
            {
                IPCMNavigatorStructureObject[] structObjs = nso.GetAllNodesOnObject();
                foreach (IPCMNavigatorStructureObject structObj in structObjs)
                {
                    IDataStructureObject dso = structObj.Dso;

                    if (null != dso)
                    {
                        IPCMNavigatorStructureObject comBus = commStructure.GetObject(dso.GetParent(DataStructureType.CommunicationStructure));
                        if (comBus.PCMObjectType.Caption == "IEC61850 GW IED")
                        {
                            spazcNso = comBus;
                            break;
                        }
                    }
                }
            }
            else
            {
                // With a Guid the object is fetched directly; new Guid throws FormatException for
                // text that is not a Guid.
                spazcNso = commStructure.GetObject(new System.Guid(spazcGuid));
            }
            // The result, found or null, is stored, but GetSPAZCNso treats null as not cached and
            // searches again on the next access.
            this.m_spazcNso = spazcNso;
            return spazcNso;
        }

        public IPCMNavigatorStructureObject GetSPAZCNso
        {
            get
            {
                if (this.m_spazcNso != null)
                {
                    return this.m_spazcNso;
                }
                else
                {
                    return this.GetSPAZCGuid();
                }
            }
        }

        /// Get modules from checkbox control, name and description of the modules from comboBox,
        /// address from numeric boxes. 
        /// Fill this data into collections, these collections are used in the InsertObjects() 
        /// and UploadOfflinePropertyBag() methods.
        private void UpdateSelectedModules()
        {
            //Getting the Selected Modules
            m_SelectedModules.Clear();

            // Every combo box in the group box counts, in control order; a blank pick or no pick
            // leaves that slot out, so picks in slots 1 and 3 give a two-entry list.
            foreach (Control c in imageGroupBox.Controls)
            {
                if (c.GetType().Name == "ComboBox")
                {
                    ComboBox combo = (ComboBox)c;
                    if (combo.SelectedIndex != -1)
                    {
                        if (combo.SelectedItem.ToString().ToUpperInvariant() != "")
                        {
                            m_SelectedModules.Add(combo.SelectedItem.ToString().ToUpperInvariant());
                        }
                    }
                }
            }
            if (m_SelectedModules.Count > 0)
            {
                this.parentWizard.EnableNextButton = Status.Yes;
                this.parentWizard.EnableBackButton = Status.Yes;
                // Both address pages get their columns rebuilt, so they always show the current
                // picks; addresses typed earlier are replaced by preloaded or default values.
                foreach (WizardPage w in wizardControl.WizardPages)
                {
                    if (string.Compare(w.Name, "SPAAdress", true, System.Globalization.CultureInfo.InvariantCulture) == 0
                        || string.Compare(w.Name, "IEC61850Adress", true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                        this.AddControls(w);
                }
            }
            else
            {
                this.parentWizard.EnableNextButton = Status.No;
                this.parentWizard.EnableBackButton = Status.Yes;
            }
        }

        //get all the nso's supposed to be deleted
        private IPCMNavigatorStructureObject[] GetCreatedNodeObjects()
        {
            try
            {
                ArrayList creationNsos = new ArrayList();
                int createdNsoCounter = 0;

                foreach (IPCMNavigatorStructureObject nsoObject in nso.GetAllNodesOnObject())
                {
                    try
                    {
                        //this is the list of verbs of that object if any one of them matches with the ones the wizard had used then only we accept that object
                        foreach (PCMVerb pcmVerb in (ArrayList)nsoObject.PCMObjectType.GetVerbs(nsoObject))
                        {
                            // A child counts as created by the wizard when one of its verbs starts
                            // with "ImportFromModule"; it is added once for each such verb.
                            if (pcmVerb.Text.StartsWith("ImportFromModule") == true)
                            {
                                creationNsos.Add(nsoObject);
                                createdNsoCounter++;
                            }
                        }
                    }
                    catch
                    {
                        new PCMToolException(resourceManager.GetString("deleteobject") + "  " + nsoObject.Caption + "from PCMStr");
                    }
                }
                return (IPCMNavigatorStructureObject[])creationNsos.ToArray(typeof(IPCMNavigatorStructureObject));
            }
            catch (System.Exception err)
            {
                // On an outer failure the error is shown and null returned, which DeleteNodes
                // accepts as nothing to delete.
                MessageBox.Show(err.Message);
                return null;
            }
        }

        //delete the created nodes.
        private void DeleteNodes(IPCMNavigatorStructureObject[] deletionNso)
        {
            // A null or empty array deletes nothing, not even communication children.
            if (deletionNso != null && deletionNso.Length > 0)
            {
                IPCMNavigatorStructure[] structures = nso.Kernel.Navigator.GetStructures();
                IPCMNavigatorStructure commStructure = null;
                IPCMNavigatorStructure plantStructure = null;
                IPCMNavigatorStructureObject commStrObj = null;
                foreach (IPCMNavigatorStructure structure in structures)
                {
                    if (structure.StructureType.Equals(DataStructureType.CommunicationStructure))
                    {
                        commStructure = structure;
                    }
                    if (structure.StructureType.Equals(DataStructureType.Plant))
                    {
                        plantStructure = structure;
                    }
                }

                //delete the child modules of the node
                if (((ArrayList)((DataStructureObject)this.nso.Dso).DataStructureTypeCollection).Contains(DataStructureType.CommunicationStructure))
                {
                    // When the target itself lives in the communication structure, all children of
                    // its communication counterpart are deleted, not only the given objects.
                    commStrObj = commStructure.GetObject(this.nso.Dso);
                    if (commStrObj.GetAllNodesOnObject().Length > 0)
                    {
                        foreach (IPCMNavigatorStructureObject child in commStrObj.GetAllNodesOnObject())
                            try
                            {
                                commStructure.DeleteObject(child);
                            }
                            catch
                            {
                                new PCMToolMessage("Could not delete" + child.Caption + "from the CommunicationStructure", Category.Error);
                            }
                    }
                }
                else
                {
                    //deleting in the communicationStructure
                    commStrObj = this.GetSPAZCNso;
                    // Otherwise every child of the gateway object is deleted, if a gateway exists.
                    if (commStrObj != null)
                    {
                        if (commStrObj.GetAllNodesOnObject().Length > 0)
                        {
                            foreach (IPCMNavigatorStructureObject child in commStrObj.GetAllNodesOnObject())
                                try
                                {
                                    commStructure.DeleteObject(child);
                                }
                                catch
                                {
                                    new PCMToolMessage("Could not delete" + child.Caption + "from the CommunicationStructure", Category.Error);
                                }

                        }
                    }
                }

                // Plant objects are deleted one by one; a failure on one is logged and the rest
                // continue.
                foreach (IPCMNavigatorStructureObject deletionnodeObject in deletionNso)
                {
                    try
                    {
                        plantStructure.DeleteObject(deletionnodeObject);
                    }
                    catch
                    {
                        new PCMToolMessage("Could not delete" + deletionnodeObject.Caption + "from the PlantStructure", Category.Error);
                    }
                }
            }
        }

        /// Generate button's Click event handler
        /// erasing previously created modules and.
        /// calling the create-methods to activate the necessary verb for the selected object.
        private void generateButton_Click(object sender, EventArgs e)
        {
            // Both fields are recorded first, so the offline upload later uses the product chosen
            // at this click.
            this.m_generated = true;
            this.m_selectedIndex = productComboBox.SelectedIndex;
            // Offline, earlier wizard-created children are removed and the picks inserted anew;
            // online the scan has already inserted them.
            if (!this.m_OnlinePathSelected)
            {
                this.DeleteCreatedNodes();
                try
                {
                    this.InsertObjects();
                }
                catch (System.Exception)
                {
                    new PCMToolException(resourceManager.GetString("insertobject"));
                    return;
                }
            }
            try
            {
                //This is necessary to tell the control we want to process the relay, and to know which category of relay we want to use.
                foreach (IPCMNavigatorStructureObject nsoObject in nso.GetAllNodesOnObject())
                {
                    // Every matching verb on every child is performed; the first exception stops
                    // the rest and is reported only as a failed generation.
                    foreach (PCMVerb pcmVerb in (ArrayList)nsoObject.PCMObjectType.GetVerbs(nsoObject))
                    {
                        if (pcmVerb.Text.StartsWith("ImportFromModule") == true)
                        {
                            pcmVerb.PerformClick(nsoObject);
                        }
                    }
                }
                new PCMToolMessage("Generation completed successfully", Category.Information);
            }
            catch (System.Exception)
            {
                new PCMToolMessage("Generation failed", Category.Information);
            }
        }

        private void generateButton_TextChanged(object sender, EventArgs e)
        {
            Button btn = (Button)sender;
            System.ComponentModel.ComponentResourceManager resources = new
            System.ComponentModel.ComponentResourceManager(typeof(ObjectTypeWizardMain));
            // The button's Name, set together with its Text, picks the click handler; the other
            // handler is removed before adding so a click does not run both.
            if (string.Compare(btn.Name, "Generate", true, System.Globalization.CultureInfo.InvariantCulture) == 0)
            {
                btn.Click -= new EventHandler(this.importButton_Click);
                btn.Click += new EventHandler(this.generateButton_Click);
                this.helpProvider.SetHelpKeyword(this.generatePage, resources.GetString("generatePage.HelpKeyword"));
                this.helpProvider.SetHelpNavigator(this.generatePage, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("generatePage.HelpNavigator"))));
                this.generateLabel.Text = resourceManager.GetString("generateLabel.Text");
                this.selectedProtocol = resourceManager.GetString("spaProtocol");
            }
            else
            {
                btn.Click -= new EventHandler(this.generateButton_Click);
                btn.Click += new EventHandler(this.importButton_Click);
                // Import help differs between the online and offline paths; keyword and navigator
                // come from the culture resources rather than the form resources.
                if (this.m_OnlinePathSelected)
                {
                    this.helpProvider.SetHelpKeyword(this.generatePage, resourceManager.GetString("importPage.Online.HelpKeyword"));
                    this.helpProvider.SetHelpNavigator(this.generatePage, ((System.Windows.Forms.HelpNavigator)(resourceManager.GetObject("importPage.Online.HelpNavigator"))));
                }
                else
                {
                    this.helpProvider.SetHelpKeyword(this.generatePage, resourceManager.GetString("importPage.HelpKeyword"));
                    this.helpProvider.SetHelpNavigator(this.generatePage, ((System.Windows.Forms.HelpNavigator)(resourceManager.GetObject("importPage.HelpNavigator"))));
                }
                this.generateLabel.Text = resourceManager.GetString("importLabel.Text");
                // selectedProtocol takes resource text here, so the literal "SPA" tests elsewhere
                // depend on those resource values.
                this.selectedProtocol = resourceManager.GetString("iec61850Protocol");
            }
        }

        private void importButton_Click(object sender, EventArgs e)
        {
            // The product index is captured at the click for UploadOfflinePropertyBag, and the
            // addresses are read before any objects are recreated.
            this.m_selectedIndex = productComboBox.SelectedIndex;
            string cidFilePath = string.Empty;
            ArrayList arrayListSPAAdresses;
            this.GetSelectedSPAAddresses(out arrayListSPAAdresses);

            // Offline asks for a file and, for a ".cid" extension in any letter case, recreates
            // the module objects before importing; cancelling the dialog changes nothing. Online
            // imports the file fetched by the last scan.
            if (!this.m_OnlinePathSelected)
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Title = "Import";
                openFileDialog.RestoreDirectory = true;
                openFileDialog.FilterIndex = 0;
                openFileDialog.DefaultExt = "ar";
                openFileDialog.Filter = "IED Configuration files (*.cid)|*.cid";

                if (openFileDialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                if (Path.GetExtension(openFileDialog.FileName).ToUpperInvariant().Equals(".CID"))
                {
                    cidFilePath = openFileDialog.FileName;
                    this.DeleteCreatedNodes();
                    this.InsertObjects();
                }
                else
                {
                    MessageBox.Show("SelectedFileNotValid");
                    return;
                }
            }
            else
            {
                cidFilePath = this.m_ftpFilePath;
            }

            this.m_iecConfiguration = new IEC61850Configuration();
            // Module names read from the file must equal the wizard's list in count and order,
            // ignoring case, before anything is imported.
            List<string> lstModulNames = this.m_iecConfiguration.GetModuleNamesFromSCL(cidFilePath);

            if (ValidateTheSelectedCIDFile(lstModulNames))
            {
                string lDName = this.m_iecConfiguration.GetIEDTypeFromSCL(cidFilePath);
                List<string> lstCidModuleNames = this.m_iecConfiguration.GetCidModNameFromSCL(cidFilePath);
                IPCMNavigatorStructureObject spazcNso = null;
                spazcNso = this.GetSPAZCNso;
                // With no gateway the caption loop below sees an empty array and renames nothing.
                IPCMNavigatorStructureObject[] structObject = spazcNso != null ? spazcNso.GetAllNodesOnObject() : new IPCMNavigatorStructureObject[0];
                int structObjectCounter = 0;
                // One cursor walks the gateway children once; a child whose Module-Name does not
                // match is skipped for good, while a child without that property takes the next
                // caption unconditionally. Children named M2, M1, M2 against file names M1, M2:
                // the first child is skipped, the second and third renamed.
                for (int lstCidCounter = 0; lstCidCounter < lstCidModuleNames.Count; lstCidCounter++)
                {
                    while (structObjectCounter < structObject.Length)
                    {
                        if (structObject[structObjectCounter].Dso.HasProperty("Module-Name"))
                        {
                            if (string.Compare(structObject[structObjectCounter].Dso.GetPropertyValue("Module-Name").ToString().ToUpperInvariant(), lstModulNames[lstCidCounter], true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                            {
                                structObject[structObjectCounter].Caption = lstCidModuleNames[lstCidCounter];
                                structObjectCounter++;
                                break;
                            }
                        }
                        else
                        {
                            structObject[structObjectCounter].Caption = lstCidModuleNames[lstCidCounter];
                            structObjectCounter++;
                            break;
                        }
                        structObjectCounter++;
                    }
                }
                if (spazcNso != null)
                {
                    spazcNso.Dso.SetPropertyValue("SCLIedType", lDName);
                    // The address is read before ImportFile and written back after it, so whatever
                    // the import stores in IP is replaced by the earlier value.
                    string serverIP = this.GetTcpAddress();
                    try
                    {
                        this.m_iecConfiguration.ImportFile(nso, lDName, cidFilePath, spazcNso);
                        int name = 0;
                        try
                        {
                            if (spazcNso != null && spazcNso.Dso != null)
                            {
                                if (spazcNso.Dso.HasProperty("IP"))
                                {
                                    spazcNso.Dso.SetPropertyValue("IP", serverIP);
                                }
                            }
                        }
                        catch (System.Exception)
                        {
                            new PCMToolException("Could not set the ip address to the the SPAZC NSo as we could not get its reference");
                        }

                        // Addresses are assigned by child position, so the n-th child gets the
                        // n-th box value; more children than boxes throws, which the outer catch
                        // reports as a failed import.
                        foreach (IPCMNavigatorStructureObject structClildNsos in nso.GetAllNodesOnObject())
                        {
                            if (structClildNsos.Dso.HasProperty("SPATCPDevice"))
                                structClildNsos.Dso.SetPropertyValue("SPATCPDevice", Convert.ToInt32(arrayListSPAAdresses[name]));
                            // A missing open-password property is created with default 1 in the
                            // General category and then given a readable display name.
                            if (!structClildNsos.Dso.HasProperty("PwdOpenSpaParamValue"))
                            {
                                structClildNsos.Dso.CreatePropertySpec(new DRAVEVIO.PCM.Data.PropertySpec("PwdOpenSpaParamValue", typeof(System.Int32), "[080] Interlock and Synchro Check Override", "SPA value for open password", (int)1, typeof(System.Drawing.Design.UITypeEditor), typeof(System.ComponentModel.TypeConverter)), "General", 1);
                                DRAVEVIO.PCM.Data.PropertySpec pSpec = structClildNsos.Dso.GetPropertySpec("PwdOpenSpaParamValue");
                                pSpec.DisplayName = "SPA Value for Open Password";
                            }
                            name++;
                        }
                        new PCMToolMessage("Importing completed successfully", Category.Information);
                    }
                    catch (System.Exception)
                    {
                        new PCMToolMessage("Importing failed", Category.Information);
                    }
                }
                else
                    new PCMToolMessage("SPAZC Does not exist", Category.Error);
            }
            else
            {
                try
                {
                    // On a mismatch every child of the target is deleted, whatever created it, and
                    // the user is told the file does not match.
                    IPCMNavigatorStructure[] structures = nso.Kernel.Navigator.GetStructures();
                    IPCMNavigatorStructureObject[] creationNsos = nso.GetAllNodesOnObject();
                    if (creationNsos.Length > 0)
                        this.DeleteNodes(creationNsos);
                }
                catch
                {
                }
                System.Windows.Forms.MessageBox.Show("The CID file configuration does not match the configuration wizard selections--could not import",
                "Message", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                new PCMToolMessage("The CID file configuration does not match the configuration wizard selections--could not import", Category.Warning);
            }
        }

        /// validating the Cid file not to contain different list of modules than the configuration wizard selection
        /// modules list has to be same.
        private bool ValidateTheSelectedCIDFile(List<string> modNames)
        {
            // True only when both lists have the same length and match position by position,
            // ignoring case; two empty lists give false because the loop never sets the flag, and
            // a null name list also gives false.
            bool bStatus = false;
            ArrayList lstWizardModules = new ArrayList();
            if (this.m_OnlinePathSelected)
            {
                lstWizardModules = this.m_ScannedModules;
            }
            else
            {
                lstWizardModules = this.m_SelectedModules;
            }
            if (null != modNames)
            {
                if (lstWizardModules.Count == modNames.Count)
                {
                    for (int iCounter = 0; iCounter < lstWizardModules.Count; iCounter++)
                    {
                        if (string.Compare(lstWizardModules[iCounter].ToString(), modNames[iCounter], true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                        {
                            bStatus = true;
                        }
                        else
                        {
                            bStatus = false;
                            break;
                        }
                    }
                }
            }
            return bStatus;
        }

        /// method takes only a few inputs that are necessary to create an object and determine what type of object it will be.
        private void InsertObjects()
        {
            // Both flags are set before any insert, so even a failed insert makes Cancel delete
            // rather than restore.
            m_generated = true;
            this.m_ModulesCreated = true;
            ArrayList arrayListSPAAdresses;
            this.GetSelectedSPAAddresses(out arrayListSPAAdresses);
            int i = 0;
            string caption = string.Empty;

            //loop to create the required number of objects...
            if (!m_OnlinePathSelected)
            {
                try
                {
                    // The n-th picked module gets the n-th address box value and index n + 1, e.g.
                    // the second module gets the second box and caption index 2.
                    foreach (string selectedModule in m_SelectedModules)
                    {
                        insertSPACOMModule(this.nso, selectedModule, Convert.ToInt32(arrayListSPAAdresses[i]), i + 1);
                        i++;
                    }
                }
                catch (System.Exception ex)
                {
                    // On failure every child of the target is deleted before the exception is
                    // passed on, so a partial insert does not remain.
                    try
                    {
                        IPCMNavigatorStructure[] structures = nso.Kernel.Navigator.GetStructures();
                        IPCMNavigatorStructureObject[] creationNsos = nso.GetAllNodesOnObject();
                        if (creationNsos.Length > 0)
                            this.DeleteNodes(creationNsos);
                    }
                    catch { }
                    throw ex;

                }
            }
            else
            {
                try
                {
                    for (i = 0; i < this.m_OnlineNoOfModules; i++)
                    {
                        // Online captions start as "Module0", "Module1" and so on; with the "SPA"
                        // protocol ModuleIdentification replaces them with the identified name and
                        // description.
                        insertSPACOMModule(this.nso, "Module" + i, Convert.ToInt32(arrayListSPAAdresses[i]), i + 1);
                    }
                }
                catch (System.Exception ex)
                {
                    try
                    {
                        IPCMNavigatorStructure[] structures = nso.Kernel.Navigator.GetStructures();
                        IPCMNavigatorStructureObject[] creationNsos = nso.GetAllNodesOnObject();
                        if (creationNsos.Length > 0)
                            this.DeleteNodes(creationNsos);
                    }
                    catch
                    {
                        new PCMToolMessage("Error deleting the created nso objects after failed communication",DRAVEVIO.PCM.Utility.Logging.Category.Alarm);
                    }
                    throw ex;
                }
            }

        }
        /// inserts the SPACOMRack, SPACOMModule & Spatcp devices. in the given communication and plant structure 
        /// after identification of the modulues in online path.
        private void insertSPACOMModule(IPCMNavigatorStructureObject SPACOMRackNso, string caption, int address, int index)
        {
            IPCMNavigatorStructure[] structures = nso.Kernel.Navigator.GetStructures();

            IPCMNavigatorStructure commStructure = null;
            IPCMNavigatorStructure plantStructure = null;
            IPCMNavigatorStructureObject commStrObj = null;
            IPCMNavigatorStructureObject spazcNso = null;
            string spazcDescription = string.Empty;

            foreach (IPCMNavigatorStructure structure in structures)
            {
                if (structure.StructureType.Equals(DataStructureType.CommunicationStructure))
                {
                    commStructure = structure;
                }
                if (structure.StructureType.Equals(DataStructureType.Plant))
                {
                    plantStructure = structure;
                }
            }
            string sModuleDescription = string.Empty;

            // Offline the description comes from m_Modules by case-insensitive name match; online
            // it stays blank because the module is identified only after insertion.
            if (this.m_OnlinePathSelected == false)
            {
                hashEnumerator = m_Modules.GetEnumerator();
                while (hashEnumerator.MoveNext())
                {
                    if (string.Compare(hashEnumerator.Key.ToString(), caption, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                    {
                        sModuleDescription = hashEnumerator.Value.ToString();
                        break;
                    }
                }
            }
            // The "SPA" protocol captions the module with its name and bracketed description; any
            // other value uses "LD" plus the one-based index, e.g. "LD2".
            if (ProtocolSelected == "SPA")
            {
                spazcDescription = caption + " [" + sModuleDescription + "] ";
            }
            else
            {
                spazcDescription = "LD" + index;
            }
            //insert the childnodes- Module and add the properties and if uses SPA then spa address also,
            if (null != plantStructure)
            {
                // The plant object is created under the rack with a fixed type name; Module-Name
                // is stored on it, its property spec being created first when the type lacks one.
                SPACOMModuleNso = plantStructure.CreateObject(SPACOMRackNso, "SPACOM_module", spazcDescription);

                if (this.SPACOMModuleNso.Dso.HasProperty("Module-Name"))
                {
                    this.SPACOMModuleNso.Dso.SetPropertyValue("Module-Name", caption);
                }
                else
                {
                    this.SPACOMModuleNso.Dso.CreatePropertySpec(new DRAVEVIO.PCM.Data.PropertySpec("Module-Name", "System.String"));
                    this.SPACOMModuleNso.Dso.SetPropertyValue("Module-Name", caption);
                }
            }

            //insert the corresponding node in the communication structure only if it has a communcation bus otherwise insert it in the generic MMSMini GW under a IECIED
            if (null != commStructure)
            {
                //need to insert SPAtcpDevice first
                if (((ArrayList)((DataStructureObject)this.nso.Dso).DataStructureTypeCollection).Contains(DataStructureType.CommunicationStructure))
                {
                    // A rack that is itself in the communication structure receives the module
                    // there; otherwise the module goes under the gateway object.
                    commStrObj = commStructure.GetObject(SPACOMRackNso.Dso);
                }
                else
                {
                    commStrObj = this.GetSPAZCNso;
                }

                // Without a parent in the communication structure the method logs and returns,
                // skipping the address, caption and online identification.
                if (commStrObj == null)
                {
                    new PCMToolMessage("Unable to find the required object in the communication Structure", Category.Information);//failed to get the required object from the communication structure.
                    return;//quit.
                }
                else
                {
                    try
                    {
                        // commStrObj now refers to the inserted communication object, which
                        // ModuleIdentification captions later.
                        commStrObj = commStructure.InsertObject(this.SPACOMModuleNso, commStrObj);

                        //after inserting both the nodes; need to set address for SPAtcpDevice.
                        if (this.ProtocolSelected != "SPA")
                        {
                            // Non-SPA modules carry the address in SPATCPDevice and get the
                            // caption "LD" plus index; SPA modules use StationAddress. A missing
                            // property leaves the address unset.
                            if (this.SPACOMModuleNso.Dso.HasProperty("SPATCPDevice"))
                                this.SPACOMModuleNso.Dso.SetPropertyValue("SPATCPDevice", address);
                            this.SPACOMModuleNso.Caption = "LD" + index;
                        }
                        else
                        {
                            if (this.SPACOMModuleNso.Dso.HasProperty("StationAddress"))
                                this.SPACOMModuleNso.Dso.SetPropertyValue("StationAddress", address);
                        }
                    }
                    catch
                    {
                        throw new PCMToolException("Error while insertingthe modules into the communication structure", Category.Warning);
                    }

                }
            }
            // Identification of the newly inserted modules in the online path.
            if (this.m_OnlinePathSelected)
            {
                try
                {
                    // Online, the module just inserted is identified at once, one module per call,
                    // which also advances the scan slot counters.
                    this.ModuleIdentification(this.SPACOMModuleNso, commStrObj);

                }
                catch (System.Exception ex)
                {
                    throw ex;
                }

            }
        }

        private void FillRelayTypeCompoSelections()
        {
            // IEDType is lowered for the switch on its upper form and then turned into a property
            // name by upper-casing every 's'; "SACO" becomes "saco" and then "Saco".
            string iedType = this.nso.Dso.GetPropertyValue("IEDType").ToString().ToLowerInvariant();
            string moduleTypeCollection;
            int m_ModuleCount;
            string iedTypeNumberOfModules;
            //selecting rack type combobox and setting up the Product combobox
            switch (iedType.ToUpperInvariant())
            {
                // Setting the rack item raises rackTypeComboBox_SelectedIndexChanged, which fills
                // the products, selects the first and, through the product and module handlers,
                // builds the slot combos; the code below relies on those slots existing.
                case "NA":
                    rackTypeComboBox.SelectedItem = "NA";
                    break;
                case "SPACOM100":
                    rackTypeComboBox.SelectedItem = "SPACOM 100";
                    break;
                case "SPACOM300":
                    rackTypeComboBox.SelectedItem = "SPACOM 300";
                    break;
                case "SPACOM500":
                    rackTypeComboBox.SelectedItem = "SPACOM 500";
                    break;
                case "SPACOM600":
                    rackTypeComboBox.SelectedItem = "SPACOM 600";
                    break;
                case SACO:
                    rackTypeComboBox.SelectedItem = SACO;
                    break;
            }
            iedType = iedType.Replace("s", "S");
            var iedtypelength = iedType.Length;
            // Values of two characters or fewer, such as "na", take the count-based branch at the
            // end.
            if (iedtypelength > 2)
            {
                moduleTypeCollection = this.nso.Dso.GetPropertyValue(iedType).ToString();
                // The stored collection joins product and module with an underscore, as
                // UploadOfflinePropertyBag writes it; here the underscore becomes a space.
                moduleTypeCollection = moduleTypeCollection.Replace("_", " ");

                // A collection of two characters or fewer (e.g. "NA") means a custom set: slot
                // combos are preset from existing child names where offered, else to their first
                // item, and the product and module boxes switch to free text with handlers
                // detached so no cascade runs.
                if (moduleTypeCollection.Length <= 2)
                {
                    if (rackTypeComboBox.SelectedItem.ToString() == SACO)
                    {
                        moduleComboBox.SelectedItem = "64D4";
                    }
                    if (this.m_childNsoNames.Count > 0)
                    {
                        int count = 0;
                        foreach (ComboBox combo in modulesComboBox)
                        {
                            if (count < modulesComboBox.Length && count < this.m_childNsoNames.Count)
                            {
                                if (combo.Items.Contains(this.m_childNsoNames[count].ToString()))
                                {
                                    combo.SelectedItem = this.m_childNsoNames[count].ToString();
                                }
                                else
                                {
                                    combo.SelectedIndex = 0;
                                }
                            }
                            else
                            {
                                combo.SelectedIndex = 0;
                            }
                            count++;
                        }
                    }
                    else
                    {
                        foreach (ComboBox combo in modulesComboBox)
                        {
                            combo.SelectedIndex = 0;
                        }
                    }
                    this.moduleComboBox.SelectedIndexChanged -= this.moduleComboBox_SelectedIndexChanged;
                    productComboBox.SelectedIndexChanged -= this.productComboBox_SelectedIndexChanged;
                    HandleForCustomConfiguration();
                    this.moduleComboBox.SelectedIndexChanged += this.moduleComboBox_SelectedIndexChanged;
                    productComboBox.SelectedIndexChanged += this.productComboBox_SelectedIndexChanged;
                }
                else
                {
                    // The product is set first because its handler refills the module list that
                    // the module lookup needs. "ABCD 123C" selects product "ABCD" and then module
                    // "123C"; an unknown value gives index -1 and no selection.
                    productComboBox.SelectedIndex = productComboBox.Items.IndexOf(moduleTypeCollection.Substring(0, 4).ToUpperInvariant());
                    moduleComboBox.SelectedIndex = moduleComboBox.Items.IndexOf(moduleTypeCollection.Substring(5, moduleTypeCollection.Length - 5).ToUpperInvariant());
                }
            }
            else
            {
                // The count comes from "<TYPE>NumberOfModules", and FillingModuleComboBoxes with a
                // non-zero count presets each slot from the stored module properties.
                iedTypeNumberOfModules = this.nso.Dso.GetPropertyValue("TypeOfModule").ToString().ToUpperInvariant();
                m_ModuleCount = Convert.ToInt32(this.nso.Dso.GetPropertyValue(iedTypeNumberOfModules + "NumberOfModules"));
                this.FillingModuleComboBoxes(m_ModuleCount);
            }
        }

        /// uploading the PropertyBag with the information about whether SACO or SPACOM or SACO+SPACOM
        /// i.e. updating the collection if the modules are created/re-created
        /// for offline method.
        private void UploadOfflinePropertyBag()
        {
            // The rack text without spaces becomes the IED type; the lower-case copy is reused
            // below to build a property name.
            string m_sIEDType = rackTypeComboBox.SelectedItem.ToString().Replace(" ", "").ToLowerInvariant();

            if (this.nso != null && this.nso.Dso != null)
            {
                this.nso.Dso.SetPropertyValue("IEDType", m_sIEDType.ToUpperInvariant());

                string modulesCollection = string.Empty;

                // Before any generate the current selection is stored: typed text for a custom
                // product with no index, else product and module joined by "_", e.g. "ABCD_123C",
                // the format FillRelayTypeCompoSelections reads back.
                if (!this.m_generated && this.m_selectedIndex == -2)//nothing generated yet; hence using the current selection of the comboboxes
                {
                    if (productComboBox.SelectedIndex == -1)
                    {
                        modulesCollection = productComboBox.Text.ToUpperInvariant();//custom config, hence string as typed in the combobox
                    }
                    else
                    {
                        modulesCollection = productComboBox.SelectedItem.ToString().ToUpperInvariant() + "_" + moduleComboBox.SelectedItem.ToString().ToUpperInvariant();
                    }
                }
                else//generation has happened; hence using the product selected at that time
                {
                    // After a generate the product captured then is used with the current module;
                    // a custom product captured as -1 is stored as "NA".
                    if (this.m_selectedIndex == -1)
                    {
                        modulesCollection = "NA";
                    }
                    else
                    {
                        modulesCollection = productComboBox.Items[this.m_selectedIndex].ToString().ToUpperInvariant() + "_" + moduleComboBox.SelectedItem.ToString().ToUpperInvariant();
                    }
                }
                // For a named rack the collection goes to the rack's own property: rack "SACO"
                // gives "saco" and property "Saco".
                if (m_sIEDType.ToUpperInvariant() != "NA")
                {
                    this.nso.Dso.SetPropertyValue(m_sIEDType.Replace("s", "S"), modulesCollection);
                }
                else
                {
                    string typeOfModule = string.Empty;
                    // A custom rack stores the family taken from the first picked module's prefix,
                    // the count as a word "One" to "Four", and each module under its own property;
                    // an empty pick list throws at index 0, and more than four modules leaves the
                    // count word blank.
                    if (this.m_SelectedModules[0].ToString().StartsWith(SACO))
                    {
                        typeOfModule = SACO;
                    }
                    else
                    {
                        typeOfModule = "SPACOM";
                    }
                    try
                    {
                        this.nso.Dso.SetPropertyValue("TypeOfModule", typeOfModule.ToString());
                    }
                    catch (System.Exception ex)
                    {
                        new PCMToolException("The given Module Type" + typeOfModule.ToString() + "is not valid", DRAVEVIO.PCM.Utility.Logging.Category.Error);
                    }
                    if (typeOfModule != string.Empty)
                    {

                        string m_NoOfMod = "";
                        switch (m_SelectedModules.Count.ToString())
                        {
                            case "1":
                                m_NoOfMod = "One";
                                break;

                            case "2":
                                m_NoOfMod = "Two";
                                break;

                            case "3":
                                m_NoOfMod = "Three";
                                break;

                            case "4":
                                m_NoOfMod = "Four";
                                break;
                        }

                        if (this.nso.Dso.HasProperty(typeOfModule + "NumberOfModules"))
                        {
                            try
                            {
                                this.nso.Dso.SetPropertyValue(typeOfModule + "NumberOfModules", m_NoOfMod);
                            }
                            catch (System.Exception ex)
                            {
                                new PCMToolException("The Number of Modules information:" + m_NoOfMod.ToString() + "is not valid", DRAVEVIO.PCM.Utility.Logging.Category.Warning);
                            }
                        }
                        int iCounter = 0;
                        foreach (string moduleCaption in m_SelectedModules)
                        {
                            // Module property names use the lower-case family and a one-based
                            // number, e.g. "sacoModule2", the names FillingModuleComboBoxes reads
                            // back.
                            this.nso.Dso.SetPropertyValue(typeOfModule.ToLowerInvariant() + "Module" + (iCounter + 1).ToString(), moduleCaption.ToUpperInvariant());
                            iCounter++;
                        }
                    }
                    else
                    {
                        new PCMToolException("There are no modules created newly so the property bag could not be updated", DRAVEVIO.PCM.Utility.Logging.Category.Alarm);
                    }
                }
            }
        }

        private void UploadOnlinePropertyBag()
        {
            // The online path always stores the custom IED type and describes the modules by their
            // scanned names.
            string m_sIEDType = "NA";
            if (this.nso != null && this.nso.Dso != null)
            {
                this.nso.Dso.SetPropertyValue("IEDType", m_sIEDType.ToUpperInvariant());

                // This local string hides the m_Modules field; it holds the count word "One" to
                // "Four" for the chosen count.
                string m_Modules = string.Empty;
                switch (moduleCountComboBox.SelectedItem.ToString())
                {
                    case "1":
                        m_Modules = "One";
                        break;

                    case "2":
                        m_Modules = "Two";
                        break;

                    case "3":
                        m_Modules = "Three";
                        break;

                    case "4":
                        m_Modules = "Four";
                        break;
                }
                string typeOfModule = string.Empty;
                // Family, module names and count are written only when the scan produced names;
                // otherwise only IEDType changes.
                if (this.m_ScannedModules!=null && this.m_ScannedModules.Count > 0)
                {
                    if (this.m_ScannedModules[0].ToString().ToUpperInvariant().StartsWith(SACO))
                    {
                        typeOfModule = SACO;
                    }
                    else
                    {
                        typeOfModule = "SPACOM";
                    }
                    this.nso.Dso.SetPropertyValue("TypeOfModule", typeOfModule);

                    for (int i = 0; i < this.m_ScannedModules.Count; i++)
                    {
                        this.nso.Dso.SetPropertyValue(typeOfModule.ToLowerInvariant() + "Module" + (i + 1).ToString(), this.m_ScannedModules[i].ToString());
                    }
                }
                if (typeOfModule != string.Empty)
                {
                    this.nso.Dso.SetPropertyValue(typeOfModule + "NumberOfModules", m_Modules);
                }
                else
                {
                    new PCMToolException("There are no modules created newly so the property bag could not be updated", DRAVEVIO.PCM.Utility.Logging.Category.Alarm);
                }
            }
        }

        private void rackTypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A new rack re-enables the module box, reloads the relay table and clears relayTypes,
            // so FillProductComboBoxes collects only this rack's relays.
            this.moduleComboBox.Enabled = true;
            this.m_Racks = ReadXml.GetTypesFromXML();
            this.relayTypes.Clear();
            FillProductComboBoxes(sender, this.m_Racks);
        }

        private void productComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // With the product box as sender, FillProductComboBoxes refills only the module box
            // for the selected product.
            FillProductComboBoxes(sender, this.m_Racks);
        }

        private void moduleComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBox combo = (ComboBox)sender;

            if (combo.SelectedIndex != m_selectedIndex)
            {
                this.m_generated = false;
            }
            // Zero means the slot layout comes from the XML module list of the selected product
            // and module.
            FillingModuleComboBoxes(0);
        }

        private void FillingModuleComboBoxes(int count)
        {
            ArrayList modulesList = new ArrayList();
            ArrayList modulesBoards = new ArrayList();
            ArrayList commModulesBoards = new ArrayList();
            ArrayList nonLocalAvailableModules = new ArrayList();
            string relayName = string.Empty;

            // With count 0 the relay name is the current product and module joined by a space, and
            // its label and picture are shown; a non-zero count uses a default relay for the
            // stored family instead.
            if (count == 0)
            {
                relayName = productComboBox.SelectedItem.ToString().ToUpperInvariant() + " " + moduleComboBox.SelectedItem.ToString().ToUpperInvariant();
                this.DisplayLabel(relayName);
                this.DisplayImageControl(relayName);
            }
            else
            {
                //type or following format - SPAD 346C or SACO 64D4
                string typeOfModule = this.nso.Dso.GetPropertyValue("TypeOfModule").ToString().ToUpperInvariant();
                switch (typeOfModule)
                {
                    case "SPACOM":
                        relayName = "SPAD 346C";
                        break;
                    case SACO:
                        relayName = "SACO 64D4";
                        break;
                }

            }
            string str = relayName;
            // The relay's module list fixes the slot count when count is 0 and the kind of choices
            // each slot offers.
            modulesList = this.ReadXml.GetModulesFromXML(str);

            // Keys longer than four characters are sorted into choice lists: "SPTO" keys whose
            // seventh character is not "D" become board choices, and keys outside the "SPTO" and
            // SACO prefixes become general choices; keys of four characters or fewer are ignored.
            foreach (string modStr in this.m_Modules.Keys)
            {
                if (modStr.Length > 4)
                {
                    switch (modStr.Substring(0, 4))
                    {
                        case "SPTO":
                            if (modStr.Substring(6, 1) != "D")
                                modulesBoards.Add(modStr);
                            break;
                        case SACO:
                            commModulesBoards.Add(modStr);
                            break;
                        default:
                            if (modStr == "")
                                nonLocalAvailableModules.Insert(0, modStr);
                            else
                                nonLocalAvailableModules.Add(modStr);
                            break;
                    }
                }
            }

            int modulesCount = 0;
            if (count == 0)
            {
                modulesCount = modulesList.Count;
            }
            else
            {
                modulesCount = count;
            }
            if (modulesCount > 0)
            {
                // AddImageControls replaces the slot controls; each combo is then cleared below,
                // which also drops the blank item added there.
                this.AddImageControls(modulesCount);
                this.imageGroupBox.Visible = true;
                this.powerModuleImage.Visible = true;

                //Filling the ComboBoxes
                for (int i = 0; i < modulesCount; i++)
                {
                    modulesComboBox[i].Items.Clear();
                    try
                    {
                        if (i < modulesComboBox.Length)
                        {
                            if (i < modulesCount)
                            {
                                string intLocalInd = modulesList[i].ToString().Length > 4 ? modulesList[i].ToString().Substring(0, 4) : string.Empty;

                                // The slot's entry in the relay list decides its choices: a board
                                // slot offers all boards, a "D" slot only its fixed module, a SACO
                                // slot a blank and its module, others a blank plus the general
                                // list. Hiding the power image raises its VisibleChanged handler,
                                // which shifts the slots left.
                                switch (intLocalInd)
                                {
                                    case "SPTO":
                                        if (modulesList[i].ToString().Substring(6, 1) != "D")
                                        {
                                            if (modulesCount < 4)
                                                this.powerModuleImage.Visible = true;
                                            modulesComboBox[i].Items.AddRange(modulesBoards.ToArray());
                                        }
                                        else
                                        {
                                            modulesComboBox[i].Items.Add(modulesList[i].ToString());
                                            this.powerModuleImage.Visible = false;
                                        }
                                        break;
                                    case SACO:
                                        modulesComboBox[i].Items.Add("");
                                        this.powerModuleImage.Visible = false;
                                        modulesComboBox[i].Items.Add(modulesList[i].ToString());
                                        this.powerModuleImage.Visible = false;
                                        break;
                                    default:
                                        // Only a rack ending in "300" with product "SPAC" hides
                                        // the power image for general slots.
                                        if (this.rackTypeComboBox.SelectedItem.ToString().EndsWith("300") && this.productComboBox.SelectedItem.ToString() == "SPAC")
                                        {
                                            this.powerModuleImage.Visible = false;
                                        }
                                        else
                                        {
                                            this.powerModuleImage.Visible = true;
                                        }
                                        modulesComboBox[i].Items.Add("");
                                        modulesComboBox[i].Items.AddRange(nonLocalAvailableModules.ToArray());
                                        break;
                                }
                                int k = 0;
                                // With count 0 the slot selects the relay's listed module, or
                                // nothing if it is not offered; otherwise it selects the module
                                // stored in "sacoModule<n>" or "spacomModule<n>". Setting
                                // SelectedIndex raises SelectedModules_SelectedIndexChanged for
                                // that slot.
                                if (count == 0)
                                {
                                    k = modulesComboBox[i].Items.IndexOf(modulesList[i]);
                                }
                                else
                                {
                                    string moduleName = string.Empty;
                                    if (relayName.StartsWith(SACO))
                                    {
                                        moduleName = "sacoModule" + (i + 1).ToString();
                                    }
                                    else
                                    {
                                        moduleName = "spacomModule" + (i + 1).ToString();
                                    }
                                    k = modulesComboBox[i].Items.IndexOf(this.nso.Dso.GetPropertyValue(moduleName).ToString());
                                }
                                modulesComboBox[i].SelectedIndex = k;
                            }
                            else
                            {
                                modulesComboBox[i].SelectedIndex = modulesComboBox[i].Items.IndexOf("");
                            }
                        }
                    }
                    catch (System.Exception err)
                    {
                        // A failure in one slot, such as a relay list shorter than the count, is
                        // shown and the next slot is still filled.
                        System.Windows.Forms.MessageBox.Show(err.Message);
                    }
                }
            }
        }

        private void GetRelayName()
        {
            bool foundRelay = false;
            string relayName = string.Empty;

            ArrayList modulesList = new ArrayList();
            foreach (string tempRelayName in this.relayTypes)
            {
                modulesList = this.ReadXml.GetModulesFromXML(tempRelayName);
                if (modulesList.Count == this.m_ScannedModules.Count)
                {
                    for (int i = 0; i < modulesList.Count; i++)
                    {
                        if (modulesList[i].ToString() != string.Empty)
                        {
                            if (modulesList[i].ToString() == m_ScannedModules[i].ToString())
                                foundRelay = true;
                            else
                            {
                                foundRelay = false;
                                modulesList.Clear();
                                break; //Breaking from the forloop
                            }
                        }
                        else
                            return;
                    }
                    if (foundRelay)
                    {
                        relayName = tempRelayName;
                        break;
                    }
                    else
                        relayName = string.Empty;
                }
                else
                {
                    modulesList.Clear();
                    relayName = string.Empty;
                }
            }
        }

        private void UpdateRelayName()
        {
            bool foundRelay = false;
            string relayName = string.Empty;

            ArrayList modulesList = new ArrayList();
            // Looks for a relay of the current rack whose module list has one entry per slot and
            // equals the slot picks in order, ignoring case; if a slot has no pick the method
            // returns before the handlers are touched.
            foreach (string tempRelayName in this.relayTypes)
            {
                modulesList = this.ReadXml.GetModulesFromXML(tempRelayName);
                if (modulesList.Count == this.modulesComboBox.Length)
                {
                    for (int i = 0; i < modulesList.Count; i++)
                    {
                        if (modulesComboBox[i].SelectedIndex >= 0)
                        {
                            if (string.Compare(modulesList[i].ToString(), modulesComboBox[i].SelectedItem.ToString(), true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                                foundRelay = true;
                            else
                            {
                                foundRelay = false;
                                modulesList.Clear();
                                break; //Breaking from the forloop
                            }
                        }
                        else
                            return;
                    }
                    if (foundRelay)
                    {
                        relayName = tempRelayName;
                        break;
                    }
                    else
                        relayName = string.Empty;
                }
                else
                {
                    modulesList.Clear();
                    relayName = string.Empty;
                }
            }
            // Both handlers are detached so setting the boxes below does not start another slot
            // refill.
            moduleComboBox.SelectedIndexChanged -= this.moduleComboBox_SelectedIndexChanged;
            productComboBox.SelectedIndexChanged -= this.productComboBox_SelectedIndexChanged;
            // No matching relay switches to custom configuration.
            if (relayName == string.Empty)
            {
                this.HandleForCustomConfiguration();
                productComboBox.SelectedIndexChanged += this.productComboBox_SelectedIndexChanged;
            }
            else
            {
                productComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
                moduleComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
                int indx = 0;
                // The product handler is reattached before the product is set so its refill of the
                // module list runs; the module handler stays detached until the end so the slots
                // are not rebuilt. "ABCD 123C" gives product "ABCD" and module "123C".
                indx = productComboBox.Items.IndexOf(relayName.Substring(0, 4).ToUpperInvariant());
                productComboBox.SelectedIndexChanged += this.productComboBox_SelectedIndexChanged;
                productComboBox.SelectedIndex = indx;
                indx = moduleComboBox.Items.IndexOf(relayName.Substring(5, relayName.Length - 5).ToUpperInvariant());
                moduleComboBox.SelectedIndex = indx;
                string relaygName = productComboBox.SelectedItem.ToString().ToUpperInvariant() + " " + moduleComboBox.SelectedItem.ToString().ToUpperInvariant();
                this.DisplayLabel(relaygName);
                this.relayPicture.Visible = true;
                this.DisplayImageControl(relaygName);
            }
            this.moduleComboBox.SelectedIndexChanged += moduleComboBox_SelectedIndexChanged;
        }

        private void HandleForCustomConfiguration()
        {
            // DropDown style lets both boxes show the text "NA" with no selected item, which
            // UploadOfflinePropertyBag then stores as the typed product text; the module list is
            // emptied and the relay picture hidden.
            this.productComboBox.DropDownStyle = ComboBoxStyle.DropDown;
            this.moduleComboBox.DropDownStyle = ComboBoxStyle.DropDown;
            productComboBox.SelectedIndex = -1;
            moduleComboBox.SelectedIndex = -1;
            productComboBox.Text = "NA";
            moduleComboBox.Text = "NA";
            moduleComboBox.Items.Clear();
            this.relayDescriptionLabel.Text = "Custom Relay Configuration";
            this.relayPicture.Visible = false;
        }

        private void SelectedModules_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBox combo = (ComboBox)sender;
            int comboBoxNum = 0;
            int fillingComboBoxes = 0;

            // The slot index comes from the last character of the combo name: "ModuleComboBox3"
            // gives 3 and index 2, so at most nine slots can be told apart.
            string incrementingComboBoxNum = combo.Name.Substring(combo.Name.Length - 1, 1);
            comboBoxNum = Convert.ToInt32(incrementingComboBoxNum);
            fillingComboBoxes = comboBoxNum - 1;
            // The slot label shows the module description when the name is a key of m_Modules,
            // ignoring case; otherwise it keeps its text.
            hashEnumerator = m_Modules.GetEnumerator();
            while (hashEnumerator.MoveNext())
            {
                if (string.Compare(hashEnumerator.Key.ToString(), combo.SelectedItem.ToString(), true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                    modulesLabel[fillingComboBoxes].Text = hashEnumerator.Value.ToString();
            }

            // A "SPTO" module takes two slot widths: the next slot is hidden and this picture
            // grows to 168, twice 84; any other pick shows the next slot again.
            if (combo.SelectedItem.ToString().ToUpperInvariant().StartsWith("SPTO"))
            {
                if (fillingComboBoxes < modulesComboBox.Length - 1)
                {
                    this.modulesPictureBox[fillingComboBoxes + 1].Visible = false;
                    this.modulesComboBox[fillingComboBoxes + 1].Visible = false;
                    this.modulesLabel[fillingComboBoxes + 1].Visible = false;
                }
                this.modulesPictureBox[fillingComboBoxes].Size = new Size(168, 200);
                if (combo.SelectedItem.ToString() == "")
                {
                    //Setting the Empty Image
                    try
                    {
                        Image image;
                        // A blank pick shows the blank image, any other pick the image named after
                        // the upper-case module; the height comes from the first slot's picture,
                        // and a missing file is reported in a message box.
                        image = Image.FromFile(Path.Combine(this.ConnectivityPackagePath, PATH_MODULE_IMAGES + "BLANK.jpg"));
                        modulesPictureBox[fillingComboBoxes].Image = image.GetThumbnailImage(modulesPictureBox[fillingComboBoxes].Size.Width, modulesPictureBox[0].Size.Height, null, new System.IntPtr());
                        image.Dispose();
                    }
                    catch (System.Exception err)
                    {
                        System.Windows.Forms.MessageBox.Show("Module Image Not Found" + err.Message);
                    }
                }
                else
                {
                    try
                    {
                        Image image;
                        image = Image.FromFile(Path.Combine(this.ConnectivityPackagePath, PATH_MODULE_IMAGES + combo.SelectedItem.ToString().ToUpperInvariant() + ".jpg"));
                        modulesPictureBox[fillingComboBoxes].Image = image.GetThumbnailImage(modulesPictureBox[fillingComboBoxes].Size.Width, modulesPictureBox[0].Size.Height, null, new System.IntPtr());
                        image.Dispose();
                    }
                    catch (System.Exception err)
                    {
                        System.Windows.Forms.MessageBox.Show("Module Image Not Found" + err.Message);
                    }
                }
            }
            else
            {
                if (fillingComboBoxes < modulesComboBox.Length - 1)
                {
                    this.modulesPictureBox[fillingComboBoxes + 1].Visible = true;
                    this.modulesComboBox[fillingComboBoxes + 1].Visible = true;
                    this.modulesLabel[fillingComboBoxes + 1].Visible = true;
                }
                if (combo.SelectedItem.ToString() == "")
                {
                    //Setting the Empty Image
                    try
                    {
                        Image image;
                        image = Image.FromFile(Path.Combine(this.ConnectivityPackagePath, PATH_MODULE_IMAGES + "BLANK.jpg"));
                        modulesPictureBox[fillingComboBoxes].Image = image.GetThumbnailImage(modulesPictureBox[fillingComboBoxes].Size.Width, modulesPictureBox[0].Size.Height, null, new System.IntPtr());
                        image.Dispose();
                    }
                    catch (System.Exception err)
                    {
                        System.Windows.Forms.MessageBox.Show("Module Image Not Found" + err.Message);
                    }
                }
                else
                {
                    try
                    {
                        Image image;
                        image = Image.FromFile(Path.Combine(this.ConnectivityPackagePath, PATH_MODULE_IMAGES + combo.SelectedItem.ToString().ToUpperInvariant() + ".jpg"));
                        modulesPictureBox[fillingComboBoxes].Image = image.GetThumbnailImage(modulesPictureBox[fillingComboBoxes].Size.Width, modulesPictureBox[0].Size.Height, null, new System.IntPtr());
                        image.Dispose();
                    }
                    catch (System.Exception err)
                    {
                        System.Windows.Forms.MessageBox.Show("Module Image Not Found" + err.Message);
                    }
                }
            }

            relayModuleSelection.FindForm().StartPosition = FormStartPosition.CenterParent;

            // Counts slots with any pick, blank included, so relay matching starts only when every
            // slot has a choice.
            int modules = 0;
            foreach (ComboBox comb in modulesComboBox)
            {
                if (comb.SelectedIndex >= 0)
                    modules++;
            }

            string m_relayName = string.Empty;
            //Getting the RelayName
            if (productComboBox.SelectedItem != null && moduleComboBox.SelectedItem != null)
            {
                m_relayName = productComboBox.SelectedItem.ToString().ToUpperInvariant() + " " + moduleComboBox.SelectedItem.ToString().ToUpperInvariant();
            }
            // Two fixed relay and module pairings show the relay directly without matching;
            // otherwise the relay is looked up from all slots, but not while the user is working
            // in the module box.
            if (m_relayName == "SPAJ 140C" && combo.SelectedItem.ToString() == "SPCJ4D29" || m_relayName == "SACO 16D1" && combo.SelectedItem.ToString() == "SACO16D2B")
            {
                this.DisplayLabel(m_relayName);
                this.relayPicture.Visible = true;
                this.DisplayImageControl(m_relayName);
            }
            else if (!moduleComboBox.Focused && modules == modulesComboBox.Length)
                this.UpdateRelayName();
            // Runs on every slot change so the picked list, the Next state and the address pages
            // follow the slots.
            UpdateSelectedModules();
        }

        /// fill all the combobox present in the relay selection page
        /// based on the collection for SACO16D1,SACO 2DO, SPAC or SPAJ or SPAU
        private void FillProductComboBoxes(object sender, Hashtable moduleNames)
        {
            ComboBox combo = (ComboBox)sender;
            // The sender decides the level: the rack box rebuilds the product list and relayTypes,
            // the product box rebuilds the module list for its selected product.
            if (combo.Name != "productComboBox")
                this.productComboBox.Items.Clear();
            else
                moduleComboBox.Items.Clear();

            switch (rackTypeComboBox.SelectedItem.ToString())
            {
                // A rack of "NA" switches to custom configuration with the relay handlers detached
                // so no cascade runs.
                case "NA":
                    //In case of NA selection, the custom configuration is used.
                    moduleComboBox.SelectedIndexChanged -= this.moduleComboBox_SelectedIndexChanged;
                    productComboBox.SelectedIndexChanged -= this.productComboBox_SelectedIndexChanged;
                    HandleForCustomConfiguration();
                    this.moduleComboBox.SelectedIndexChanged += this.moduleComboBox_SelectedIndexChanged;
                    productComboBox.SelectedIndexChanged += this.productComboBox_SelectedIndexChanged;
                    break;

                // A SACO rack takes keys starting with the SACO constant, ignoring case; the first
                // four characters give the product and the text from the sixth character the
                // module.
                case SACO:
                    foreach (string mName in moduleNames.Keys)
                    {
                        if (string.Compare(mName.Substring(0, 4).ToUpperInvariant(), SACO, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                        {
                            if (combo.Name != "productComboBox")
                            {
                                if (!productComboBox.Items.Contains(mName.Substring(0, 4).ToUpperInvariant()))
                                    productComboBox.Items.Add(mName.Substring(0, 4).ToUpperInvariant());
                                if (!this.relayTypes.Contains(mName))
                                    this.relayTypes.Add(mName);
                            }
                            else
                            {
                                if (string.Compare(mName.Substring(0, 4).ToUpperInvariant(), productComboBox.SelectedItem.ToString().ToUpperInvariant(), true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                                    moduleComboBox.Items.Add(mName.Substring(5, mName.Length - 5).ToUpperInvariant());
                            }
                        }
                    }
                    break;

                default:
                    foreach (string mName in moduleNames.Keys)
                    {
                        if (string.Compare(mName.Substring(0, 4).ToUpperInvariant(), SACO, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                            continue;
                        // Other racks match the key's sixth character with the rack text's eighth:
                        // rack "ABCDEF 300" and key "PQRS 310C" both have "3" there, giving
                        // product "PQRS" and module "310C". Keys shorter than six characters throw
                        // here.
                        if (mName.Substring(5, 1).ToUpperInvariant() == this.rackTypeComboBox.SelectedItem.ToString().Substring(7, 1))
                        {
                            if (combo.Name != "productComboBox")
                            {
                                if (!productComboBox.Items.Contains(mName.Substring(0, 4).ToUpperInvariant()))
                                    productComboBox.Items.Add(mName.Substring(0, 4).ToUpperInvariant());
                                if (!this.relayTypes.Contains(mName))
                                    this.relayTypes.Add(mName);
                            }
                            else
                            {
                                if (mName.Substring(0, 4).ToUpperInvariant() == productComboBox.SelectedItem.ToString().ToUpperInvariant())
                                    moduleComboBox.Items.Add(mName.Substring(5, mName.Length - 5).ToUpperInvariant());
                            }
                        }
                    }
                    break;
            }

            if (combo.Name != "productComboBox")
            {
                // The filled box is sorted and its first item selected, which raises its own
                // handler and continues the cascade down to the slot combos.
                productComboBox.Sorted = true;
                if (productComboBox.Items != null && productComboBox.Items.Count > 0)
                    productComboBox.SelectedIndex = 0;
            }
            else
            {
                moduleComboBox.Sorted = true;
                if (moduleComboBox.Items != null && moduleComboBox.Items.Count > 0)
                    moduleComboBox.SelectedIndex = 0;
            }
        }

        private void moduleCountComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The count is parsed from the item text, and any earlier scan no longer applies.
            this.m_OnlineNoOfModules = Convert.ToInt32((moduleCountComboBox.SelectedItem.ToString()));
            this.m_Scanned = false;
            // Address rows and scan slots are rebuilt for the new count; pages are matched by
            // name, so only pages present in the control are rebuilt.
            foreach (WizardPage w in wizardControl.WizardPages)
            {
                if (w.Name == "SPAAdress" || w.Name == "IEC61850Adress")
                    this.AddControls(w);
                if (w.Name == "scanPage")
                    this.AddControls(w);
            }
            parentWizard.EnableNextButton = Status.Yes;
        }

        private void ScannedLabel_TextChanged(object sender, EventArgs e)
        {
            Label scannedLabel = (Label)sender;
            ArrayList scannedPictures = new ArrayList();
            ArrayList scannedLabels = new ArrayList();
            // Pictures and Module labels are collected in control order, which AddControls made
            // slot order; description labels are left out by their name.
            foreach (Control c in scannedIamgegroupBox.Controls)
            {
                if (c.GetType().ToString() == "System.Windows.Forms.PictureBox")
                {
                    scannedPictures.Add(c);
                }
                else if (c.Name.StartsWith("Module"))
                {
                    scannedLabels.Add(c);
                }
            }
            for (int i = 0; i < scannedPictures.Count; i++)
            {
                PictureBox pic = (PictureBox)scannedPictures[i];
                // The picture for the changed label is found by the same trailing digit; "SPTO"
                // modules get a 152-wide picture, others 76.
                if (pic.Name.Substring(pic.Name.Length - 1, 1) == scannedLabel.Name.Substring(scannedLabel.Name.Length - 1, 1))
                {
                    try
                    {
                        int xSize = 76, ySize = 200;

                        if (scannedLabel.Text.ToUpperInvariant().StartsWith("SPTO"))
                        {
                            xSize = 152;
                        }
                        pic.Size = new Size(xSize, ySize);
                        Image image;
                        image = Image.FromFile(Path.Combine(this.ConnectivityPackagePath, PATH_MODULE_IMAGES + scannedLabel.Text + ".jpg"));
                        pic.Image = image.GetThumbnailImage(xSize, ySize, null, new System.IntPtr());
                        image.Dispose();

                        // Each later picture and its label move 4 pixels right of the previous
                        // picture, so a 152-wide picture at 32 puts the next at 188; this relies
                        // on labels changing in slot order, as ModuleIdentification does.
                        if (i > 0)
                        {
                            Label lbl = (Label)scannedLabels[i];
                            Label prevLbl = (Label)scannedLabels[i - 1];
                            PictureBox prevPic = (PictureBox)scannedPictures[i - 1];

                            pic.Location = new Point(4 + prevPic.Location.X + prevPic.Size.Width, prevPic.Location.Y);
                            lbl.Location = new Point(4 + prevPic.Location.X + prevPic.Size.Width, prevLbl.Location.Y);
                        }
                    }
                    catch
                    {
                        new PCMToolException("Address of the module" + scannedLabel.Text + "not set properly");
                    }
                }
            }
        }

        private void scanButton_Click(object sender, EventArgs e)
        {
            // Counters are reset so identification fills slot 1 first; the button and Next stay
            // off while scanning.
            this.m_generated = false;
            this.i = 0;
            this.j = 0;
            this.parentWizard.EnableNextButton = Status.No;

            this.scanButton.Enabled = false;
            SetWaitCursor(true);

            // Without a gateway object, modules are inserted and each one identified over the
            // communication wrapper in turn.
            if (this.GetSPAZCNso == null)
            {
                this.DeleteCreatedNodes();
                try
                {
                    this.InsertObjects();

                    //Once we insert them we should check if the modules are mixed in that case disable the NextButton
                    bool bStatus = false;
                    // This check has to run after InsertObjects, because that is when the scan
                    // fills the module names. Each module is compared with the one before it.
                    for (int i = 0; i < this.m_ScannedModules.Count; i++)
                    {
                        // Passing needs all names in one family: either all start with the SACO
                        // constant or none does, so two SACO-prefixed names pass while one of each
                        // fails. An empty list also fails, since the flag is only set inside the
                        // loop.
                        if (i > 0)
                        {
                            if ((m_ScannedModules[i - 1].ToString().ToUpperInvariant().StartsWith(SACO) && m_ScannedModules[i].ToString().ToUpperInvariant().StartsWith(SACO))
                                || ((!m_ScannedModules[i - 1].ToString().ToUpperInvariant().StartsWith(SACO)) && (!m_ScannedModules[i].ToString().ToUpperInvariant().StartsWith(SACO))))
                            {
                                bStatus = true;
                            }
                            else
                            {
                                bStatus = false;
                                break;
                            }
                        }
                        else
                        {
                            bStatus = true;
                        }
                    }

                    // The thrown message lands in the catch below, which re-enables the button,
                    // keeps Next off and shows the text.
                    if (!bStatus)
                    {
                        throw new System.Exception("SACO modules and SPACOM Modules cannot co-exist in a given rack");
                    }

                    this.parentWizard.EnableNextButton = Status.Yes;
                    GetRelayName();
                    SetWaitCursor(false);
                    this.scanButton.Enabled = true;
                    this.m_Scanned = true;

                }
                catch (System.Exception err)
                {
                    this.scanButton.Enabled = true;
                    this.m_Scanned = false;
                    this.parentWizard.EnableNextButton = Status.No;

                    System.Windows.Forms.MessageBox.Show(err.Message);
                    new PCMToolException(err.Message);
                }
            }
            else
            {
                this.DeleteCreatedNodes();
                // With a gateway, the configuration file is fetched into a fixed folder under the
                // data location, created if missing.
                string iecFoldPath = Path.Combine(nso.Kernel.PCMDataLocation, "FIConPackImportedCID");
                string fTPFilePath = string.Empty;
                if (!Directory.Exists(iecFoldPath))
                {
                    Directory.CreateDirectory(iecFoldPath);
                }
                fTPFilePath = Path.Combine(iecFoldPath, "SPAZC40x_CID");
                if (!Directory.Exists(fTPFilePath))
                {
                    Directory.CreateDirectory(fTPFilePath);
                }
                //start ftp communication in another thread and get the CID file
                this.m_GotFile = false;
                // The transfer runs on a separate named thread that receives the target folder as
                // its start argument.
                Thread ftptransferThread = new Thread(new ParameterizedThreadStart(StartFTPSession));
                ftptransferThread.Name = "FTP Thread";
                ftptransferThread.Priority = ThreadPriority.AboveNormal;
                ftptransferThread.Start(fTPFilePath);
                // Join blocks the UI thread until the FTP transfer finishes. The worker leaves the
                // controls alone; they are set here, on this thread, once it has ended.
                ftptransferThread.Join();

                if (this.m_GotFile)
                {
                    bool gotFileValid = false; //determines if the selected file is valid
                    XmlDocument doc = new XmlDocument();
                    // A null XmlResolver stops XmlDocument from resolving external resources such
                    // as DTDs while the file is test-parsed.
                    doc.XmlResolver = null;
                    try
                    {
                        // Only parsing is checked here; the module names in the file are compared
                        // with the wizard's list later in importButton_Click.
                        doc.Load(Path.Combine(fTPFilePath, FILE_NAME));
                        gotFileValid = true;
                    }
                    catch
                    {
                        gotFileValid = false;
                        this.scanButton.Enabled = true;
                        this.m_Scanned = false;
                        this.parentWizard.EnableNextButton = Status.No;
                        System.Windows.Forms.MessageBox.Show("The CID file obtained from the SPA-ZC40x is not valid",
                            "File Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                        new PCMToolException("The CID file obtained from the SPA-ZC40x is not valid", Category.Error);
                    }
                    if (gotFileValid)
                    {
                        // A new IEC61850 configuration reader is created for the later import; the
                        // modules are then inserted and identified as on the path without a
                        // gateway.
                        this.m_iecConfiguration = new IEC61850Configuration();
                        try
                        {
                            //File is valid; so start inserting the objects...
                            this.InsertObjects();
                            this.parentWizard.EnableNextButton = Status.Yes;
                            GetRelayName();
                            SetWaitCursor(false);
                            this.scanButton.Enabled = true;
                            this.m_Scanned = true;
                        }
                        catch (System.Exception err)
                        {
                            this.scanButton.Enabled = true;
                            this.m_Scanned = false;
                            this.parentWizard.EnableNextButton = Status.No;
                            // Any insert failure here is reported to the user with the timeout
                            // text.
                            System.Windows.Forms.MessageBox.Show(resourceManager.GetString("timeout"),
                                "Communication Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                            new PCMToolException(resourceManager.GetString("timeout") + err.Message, Category.Error);
                        }
                    }
                }
                else
                {
                    // No file means the scan failed; the button is re-enabled and Next stays off.
                    this.scanButton.Enabled = true;
                    this.m_Scanned = false;
                    this.parentWizard.EnableNextButton = Status.No;
                }
            }
        }

        private void DeleteCreatedNodes()
        {
            // Deletion runs only when the wizard could have created something: scanned names or a
            // chosen count online, picked modules offline.
            bool bCanContinue = false;
            if (this.m_OnlinePathSelected)
            {
                if (this.m_ScannedModules.Count > 0 || this.m_OnlineNoOfModules > 0)
                {
                    bCanContinue = true;
                }
            }
            else
            {
                if (this.m_SelectedModules.Count > 0)
                {
                    bCanContinue = true;
                }
            }
            if (bCanContinue)
            {
                // Only children carrying an ImportFromModule verb are passed on; DeleteNodes also
                // clears the related communication children.
                IPCMNavigatorStructureObject[] creationNsos = this.GetCreatedNodeObjects();
                this.DeleteNodes(creationNsos);
            }
        }

        private void SetWaitCursor(bool doWait)
        {
            if (doWait)
            {
                Cursor.Current = Cursors.WaitCursor;
            }
            else
            {
                Cursor.Current = Cursors.Default;
            }
        }

        private void GetSelectedSPAAddresses(out ArrayList addresses)
        {
            addresses = new ArrayList();
            // Reads the numeric boxes of the panel for the current path in control order, which
            // AddControls made column order; labels and pictures are skipped by exact type.
            if (!this.m_OnlinePathSelected)
            {
                foreach (Control c in SPAAdressOfflinePanel.Controls)
                {
                    if (c.GetType().Equals(typeof(NumericUpDown)))
                    {
                        // Values are decimals; callers convert them with Convert.ToInt32, which
                        // rounds halves to even, so 2.5 becomes 2.
                        addresses.Add(ShownValue((NumericUpDown)c));
                    }
                }
            }
            else
            {
                foreach (Control c in SPAAdressOnlinePanel.Controls)
                {
                    if (c.GetType().Equals(typeof(NumericUpDown)))
                    {
                        addresses.Add(ShownValue((NumericUpDown)c));
                    }
                }
            }
        }

        /// <summary>
        /// The number the box shows, within the box's limits. Under Mono the box's Value can
        /// miss a single-keystroke edit made after the text was validated.
        /// </summary>
        private static decimal ShownValue(NumericUpDown box)
        {
            // Text that parses as a decimal in the current culture is clamped to the box range:
            // "1200" with maximum 999 gives 999 and "0" gives the minimum 1. Text that does not
            // parse falls back to Value.
            decimal shown;
            if (!decimal.TryParse(box.Text, out shown))
                return box.Value;
            return Math.Max(box.Minimum, Math.Min(box.Maximum, shown));
        }

        private string GetTcpAddress()
        {
            string serverAddress = string.Empty;
            IPCMNavigatorStructureObject spazcNso = null;
            // Reads the gateway's IP property; without a gateway string.Empty is returned.
            spazcNso = this.GetSPAZCNso;
            if (spazcNso != null)
            {
                serverAddress = spazcNso.Dso.GetPropertyValue("IP").ToString();
            }
            return serverAddress;

        }

        public void StartFTPSession(object targetFolderPath)
        {
            // Runs on the worker thread started by scanButton_Click and reports back only through
            // m_GotFile and m_ftpFilePath, which the UI thread reads after Join.
            string iecFolderPath = (string)targetFolderPath;
            string serverAddress = this.GetTcpAddress();
            try
            {
                // Connects to the standard FTP control port 21 at the gateway's address.
                this.m_ftpSession = new FTPSession(serverAddress, 21);
                if (this.m_ftpSession.Initialize())
                {
                    new PCMToolMessage("Logging into SPAZC-40x via FTP", DRAVEVIO.PCM.Utility.Logging.Category.Information);
                    if (this.m_ftpSession.LogIn("<ftp-user>", "<ftp-password>"))
                    {
                        new PCMToolMessage("Logging into SPAZC-40x via FTP is successful", DRAVEVIO.PCM.Utility.Logging.Category.Information);
                        // An 800 ms pause separates the login and the file request.
                        Thread.Sleep(800);
                        // On success the file lands in the given folder and its full path is kept
                        // for importButton_Click.
                        if (this.m_ftpSession.GetFile(FILE_NAME, iecFolderPath))
                        {
                            new PCMToolMessage("Getting the file from the SPAZC-40x is successful", DRAVEVIO.PCM.Utility.Logging.Category.Information);
                            this.m_GotFile = true;
                            this.m_ftpFilePath = Path.Combine(iecFolderPath, FILE_NAME);
                        }
                        else
                        {
                            this.m_GotFile = false;
                        }
                    }
                    else
                    {
                        new PCMToolMessage("Could not scan the modules as the login failed", DRAVEVIO.PCM.Utility.Logging.Category.Alarm);
                    }
                }
                else
                {
                    new PCMToolException("FTP Session could not be initialized", DRAVEVIO.PCM.Utility.Logging.Category.Alarm);
                }
            }
            catch (System.Exception excepion)
            {
                // Any exception, the session constructor's included, is shown in a message box
                // from this worker thread and logged.
                MessageBox.Show(excepion.Message, "FTP Error",
                   MessageBoxButtons.OK, MessageBoxIcon.Hand);
                new PCMToolException(excepion.Message, DRAVEVIO.PCM.Utility.Logging.Category.Warning);
            }
            finally
            {
                // This runs even when the constructor threw, and then m_ftpSession is still null
                // or the already ended session of an earlier scan.
                if (this.m_ftpSession != null)
                    this.m_ftpSession.End();
            }
        }

        //Module Identifying Method-
        //If the verb "get identification" is triggered the method is in online mode and can be used for module identification of the object.
        //It's necessary to know that the Nso should have the verb. If not this wizard is not using the features of MMS online module identification
        private void ModuleIdentification(IPCMNavigatorStructureObject objectNSO, IPCMNavigatorStructureObject communicationNso)
        {
            try
            {
                string strValue = string.Empty;

                bool trueValue = false;

                // Create Communication Wrapper
                SetCommunication();

                // Starting MMS communication
                communicationWrapper.BeginSession((IPCMNavigatorStructureObject)objectNSO, "127.0.0.1", "ObjectTypeWizard", "xx");
                // A one-second pause follows opening the session, before the handlers are attached
                // and the read job starts.
                System.Threading.Thread.Sleep(1000);

                // Add Event Handlers to the communication channel
                communicationWrapper.PCMParameterJobReadyEventHandler = new PCMParameterJobReadyEvent(ParameterJobReadyEvent);
                communicationWrapper.PCMParameterJobStatusEventHandler = new PCMParameterJobStatusEvent(ParameterStatusEvent);

                // What we want to read
                PCMParameterDescription[] readParameters = { new PCMParameterDescription("F") };

                // Start MMS Parameter Read Job
                this.mre.Reset();

                //Retry only 30 times.....
                communicationWrapper.RetryCount = 30;

                //Retry at an interval of 1 second....
                communicationWrapper.RetryDelay = 1000;

                // With 30 retries one second apart, the 30-second wait below matches the full
                // retry span.
                communicationWrapper.StartParameterReadJob(readParameters, ParameterJobControl.Direct);

                // Wait until job is ready, no more than 30 seconds
                bool returnValue = this.mre.WaitOne(30000, false);

                // The wait returns false only on timeout; otherwise one of the two callbacks has
                // stored jobStatus and jobDesc before setting the event.
                if (returnValue)
                {
                    // Evaluate ready result and set module image

                    switch (this.jobStatus)
                    {
                        //Communicatin Failed
                        case ParameterJobStatus.Failed:
                            {
                                EndCommunication();
                                string com = resourceManager.GetString("communicationFailed");
                                throw new System.Exception(com);
                            }
                        //Send the identification object to the structure properly.
                        case ParameterJobStatus.Done:
                            {
                                // On Done the first returned value, trimmed, is taken as the
                                // module name.
                                strValue = this.jobDesc[0].Value.ToString().Trim();
                                trueValue = true;
                                EndCommunication();
                                break;
                            }
                        default:
                            {
                                EndCommunication();
                                throw new System.Exception(resourceManager.GetString("communicationFailed"));
                            }
                    }
                    if (trueValue)
                    {
                        
                        try
                        {
                            strValue = strValue.Replace(" ", "");// so that names like SPTO 102k1 also can be captured.
                            //matching with the module name, getting the associated caption and placing that as well as description in the corresponding userctrl.

                            string sModuleDescription = string.Empty;
                            // The description is looked up ignoring case; with "SPA" both the
                            // plant and the communication object are captioned "name
                            // [description]".
                            hashEnumerator = m_Modules.GetEnumerator();
                            while (hashEnumerator.MoveNext())
                            {
                                if (string.Compare(hashEnumerator.Key.ToString(), strValue, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                                {
                                    sModuleDescription = hashEnumerator.Value.ToString();
                                    break;
                                }
                            }
                            if (ProtocolSelected == "SPA")
                            {
                                objectNSO.Caption = strValue + " [" + sModuleDescription + "]";
                                communicationNso.Caption = strValue + " [" + sModuleDescription + "]";
                            }
                            // Module-Name is stored whatever the protocol.
                            objectNSO.Dso.SetPropertyValue("Module-Name", strValue);
                            // Among the scan slot labels, the Module label whose digit is i + 1
                            // gets the name and m_ScannedModules[i] is filled; any other label
                            // with digit j + 1, the description label, gets the description. The
                            // first identified module fills Module1 and DescriptionLabel1.
                            foreach (Control ctrl in scannedIamgegroupBox.Controls)
                            {
                                Label lbl = new Label();
                                if (ctrl.GetType() == lbl.GetType())
                                {
                                    lbl = (Label)ctrl;
                                    if (lbl.Name.StartsWith("Module"))
                                    {
                                        if (this.i + 1 == System.Convert.ToInt32(ctrl.Name.Substring(ctrl.Name.Length - 1, 1)))
                                        {
                                            if (sModuleDescription != string.Empty)
                                            {
                                                // Removing before adding keeps at most one
                                                // TextChanged subscription, so the picture update
                                                // runs once; without a description this call adds no
                                                // handler.
                                                lbl.TextChanged -= new EventHandler(this.ScannedLabel_TextChanged);
                                                lbl.TextChanged += new EventHandler(this.ScannedLabel_TextChanged);
                                            }
                                            lbl.Text = strValue;
                                            this.m_ScannedModules[this.i] = strValue;
                                        }
                                    }
                                    else
                                    {
                                        if (this.j + 1 == System.Convert.ToInt32(ctrl.Name.Substring(ctrl.Name.Length - 1, 1)))
                                        {
                                            lbl.Text = sModuleDescription;
                                        }
                                    }
                                }
                            }

                            // Both counters advance together, so the next identified module goes
                            // to the next slot.
                            this.i++;
                            this.j++;
                        }
                        catch (System.Exception)
                        {
                            new PCMToolException(resourceManager.GetString("scannedmodule"));
                        }
                    }
                }
                else
                {
                    // On timeout the next slot's Module label gets its default text back, i
                    // advances, and the timeout is raised, which stops the remaining inserts in
                    // InsertObjects.
                    EndCommunication();
                    foreach (Control ctrl in scannedIamgegroupBox.Controls)
                    {
                        Label lbl = new Label();
                        if (ctrl.GetType() == lbl.GetType())
                        {
                            lbl = (Label)ctrl;
                            if (this.i + 1 == System.Convert.ToInt32(ctrl.Name.Substring(ctrl.Name.Length - 1, 1)))
                            {
                                lbl.Text = "Module" + (this.i + 1);
                                this.i++;
                                break;
                            }
                        }
                    }
                    throw new System.Exception(resourceManager.GetString("timeout"));
                }
                
            }
            catch (System.NullReferenceException)
            {
                throw new PCMToolException("Communication interupted", Category.Exception);
            }
            finally
            {
                // The session is ended on every exit; EndCommunication does nothing when it
                // already ran.
                EndCommunication();
            }
        }

        private void ParameterJobReadyEvent(ParameterJobStatus status, PCMParameterDescription[] description)
        {
            // Failed results are left to ParameterStatusEvent; the fields are written before Set
            // so the waiting thread reads them afterwards.
            if (status != ParameterJobStatus.Failed)
            {
                this.jobStatus = status;
                this.jobDesc = description;
                this.mre.Set();
            }
        }

        private void ParameterStatusEvent(ParameterJobStatus status, PCMParameterDescription[] description, int count, int totalCount)
        {
            // Only a failure ends the wait from this status callback; progress reports are
            // ignored.
            if (status == ParameterJobStatus.Failed)
            {
                this.jobStatus = status;
                this.jobDesc = description;
                this.mre.Set();
            }
        }

        #region IDisposable Members

        void IDisposable.Dispose()
        {
            // References are dropped and any open session ended before base.Dispose(), which leads
            // to the Dispose(bool) override.
            this.nso = null;
            this.dso = null;
            EndCommunication();
            this.communicationWizard = null;
            this.parentWizard = null;
            base.Dispose();
        }

        // Method to start MMS communication.
        private void SetCommunication()
        {
            lock (this)
            {
                // A wrapper is created only when none exists, so a second call reuses the open
                // one.
                if (this.communicationWrapper == null)
                    this.communicationWrapper = new PCMCommunicationWrapper();
            }
        }

        // Method to end MMS communication.
        private void EndCommunication()
        {
            if (this.communicationWrapper != null)
            {
                // Nulling the field after EndSession makes later calls do nothing and lets
                // SetCommunication create a new wrapper.
                communicationWrapper.EndSession();
                this.communicationWrapper = null;
            }
        }

        private string GetLanguage()
        {
            string language = string.Empty;
            try
            {
                IPCMUserManagement ums = (IPCMUserManagement)nso.Kernel.GetToolDescriptorInstance("UMS");
                // The first two letters of the current culture name pick the help folder, e.g.
                // "de-DE" gives "de"; any failure is swallowed and English is used.
                language = ums.GetCurrentCulture().Name.Substring(0, 2);
            }
            catch { }
            if (language == string.Empty || null == language || language == "")
            {
                language = "EN";
            }
            return language;
        }

        private string GetStandard()
        {
            // Folder name of the help standard inside the language folder, used by Initialize.
            return "IEC";
        }

        //Getting the connectivity package folder path
        private string GetAssemblyFolderPath()
        {
            //We have a property in the package which tells the folder path where the package is installed.
            string ap = string.Empty;
            try
            {
                // The package folder is a property of the target object; when reading it fails the
                // exception is swallowed and the initial value is returned.
                ap = nso.Dso.GetPropertyValue("FolderPath").ToString();
            }
            catch
            {
                new PCMToolException("Nso Object is not valid", Category.Exception);
            }
            return ap;
        }

        #endregion IDisposable Members

        #endregion Methods
    }
}
