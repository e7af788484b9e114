// Small stand-in for Crownwood.DotNetMagic (third-party UI library), written from its callers.

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Crownwood.DotNetMagic.Controls
{
    /// <summary>
    /// A wizard: a header panel with a title, a sub-title and a picture, a page area that shows
    /// one <see cref="WizardPage"/> at a time, and a trailer panel with the Back, Next, Finish and
    /// Cancel buttons.
    /// </summary>
    /// <remarks>
    /// Back and Next first raise <see cref="BackClick"/> or <see cref="NextClick"/> with this
    /// control as sender. Unless a handler sets Cancel, the control then moves one page back or
    /// forward. Finish and Cancel only raise <see cref="FinishClick"/> and
    /// <see cref="CancelClick"/>. The page Enter/Leave events and <see cref="WizardPageEnter"/>
    /// are raised only while the control is displayed (its handle exists and it is visible);
    /// a page selected before that is entered when the control is first displayed.
    /// </remarks>
    public class WizardControl : UserControl
    {
        #region Nested Types

        /// <summary>
        /// Handler for page notifications of a wizard control.
        /// </summary>
        /// <param name="wp">page concerned</param>
        /// <param name="wc">wizard control raising the notification</param>
        public delegate void WizardPageHandler(WizardPage wp, WizardControl wc);

        #endregion Nested Types

        #region Constants

        private const int HEADER_HEIGHT = 64;
        private const int TRAILER_HEIGHT = 44;
        private const int BUTTON_WIDTH = 75;
        private const int BUTTON_HEIGHT = 23;
        private const int BUTTON_GAP = 6;
        private const int EDGE_GAP = 8;

        #endregion Constants

        #region Member Variables

        private readonly WizardPageCollection m_WizardPages;
        private readonly Panel m_HeaderPanel;
        private readonly Panel m_TrailerPanel;
        private readonly Panel m_PagePanel;
        private readonly Button m_BackButton;
        private readonly Button m_NextButton;
        private readonly Button m_FinishButton;
        private readonly Button m_CancelButton;

        private int m_SelectedIndex = -1;
        private WizardPage m_SelectedPage = null;
        private WizardPage m_EnteredPage = null;

        private Status m_ShowBackButton = Status.Default;
        private Status m_EnableBackButton = Status.Default;
        private Status m_ShowNextButton = Status.Default;
        private Status m_EnableNextButton = Status.Default;
        private Status m_ShowFinishButton = Status.Default;
        private Status m_EnableFinishButton = Status.Default;

        private string m_Title = string.Empty;
        private string m_SubTitle = string.Empty;
        private Image m_Picture = null;
        private Font m_SubTitleFont = null;

        #endregion Member Variables

        #region Events

        /// <summary>
        /// Raised when Back is pressed, before the control moves back. Set Cancel to stop the
        /// move.
        /// </summary>
        public event CancelEventHandler BackClick;

        /// <summary>
        /// Raised when Next is pressed, before the control moves forward. Set Cancel to stop the
        /// move.
        /// </summary>
        public event CancelEventHandler NextClick;

        /// <summary>
        /// Raised when Finish is pressed.
        /// </summary>
        public event EventHandler FinishClick;

        /// <summary>
        /// Raised when Cancel is pressed.
        /// </summary>
        public event EventHandler CancelClick;

        /// <summary>
        /// Raised after a page has been shown and its Enter event has been raised.
        /// </summary>
        public event WizardPageHandler WizardPageEnter;

        #endregion Events

        #region Constructor

        /// <summary>
        /// Creates an empty wizard.
        /// </summary>
        public WizardControl()
        {
            m_WizardPages = new WizardPageCollection(this);

            m_PagePanel = new Panel();
            m_PagePanel.Name = "_panelPages";
            m_PagePanel.Dock = DockStyle.Fill;

            m_HeaderPanel = new Panel();
            m_HeaderPanel.Name = "_panelTop";
            m_HeaderPanel.Dock = DockStyle.Top;
            m_HeaderPanel.Height = HEADER_HEIGHT;
            m_HeaderPanel.BackColor = SystemColors.Window;
            m_HeaderPanel.Paint += new PaintEventHandler(this.HeaderPanel_Paint);
            m_HeaderPanel.Resize += new EventHandler(this.HeaderPanel_Resize);

            m_TrailerPanel = new Panel();
            m_TrailerPanel.Name = "_panelBottom";
            m_TrailerPanel.Dock = DockStyle.Bottom;
            m_TrailerPanel.Height = TRAILER_HEIGHT;
            m_TrailerPanel.Paint += new PaintEventHandler(this.TrailerPanel_Paint);
            m_TrailerPanel.Resize += new EventHandler(this.TrailerPanel_Resize);

            m_BackButton = CreateButton("_buttonBack", "< Back", new EventHandler(this.BackButton_Click));
            m_NextButton = CreateButton("_buttonNext", "Next >", new EventHandler(this.NextButton_Click));
            m_FinishButton = CreateButton("_buttonFinish", "Finish", new EventHandler(this.FinishButton_Click));
            m_CancelButton = CreateButton("_buttonCancel", "Cancel", new EventHandler(this.CancelButton_Click));

            // Docking works from the back of the z-order, so the fill panel goes in first and
            // gets what the header and trailer leave.
            this.SuspendLayout();
            this.Controls.Add(m_PagePanel);
            this.Controls.Add(m_HeaderPanel);
            this.Controls.Add(m_TrailerPanel);
            this.Size = new Size(400, 300);
            this.ResumeLayout(false);

            UpdateButtons();
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Gets the pages of the wizard, in navigation order.
        /// </summary>
        public WizardPageCollection WizardPages
        {
            get
            {
                return m_WizardPages;
            }
        }

        /// <summary>
        /// Gets or sets the position of the shown page, -1 when there is none. A value past the
        /// last page, or any value while there are no pages, is ignored. Adding the first page
        /// selects it.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return m_SelectedIndex;
            }
            set
            {
                if (value < -1)
                {
                    throw new ArgumentOutOfRangeException("value", value, "SelectedIndex cannot be less than -1.");
                }

                if (value >= m_WizardPages.Count || value == m_SelectedIndex)
                {
                    return;
                }

                ChangeSelection(value);
            }
        }

        /// <summary>
        /// Gets the panel at the top of the wizard that shows the title, sub-title and picture.
        /// </summary>
        public Panel HeaderPanel
        {
            get
            {
                return m_HeaderPanel;
            }
        }

        /// <summary>
        /// Gets the panel at the bottom of the wizard that holds the buttons.
        /// </summary>
        public Panel TrailerPanel
        {
            get
            {
                return m_TrailerPanel;
            }
        }

        /// <summary>
        /// Gets or sets the title drawn in the header.
        /// </summary>
        public string Title
        {
            get
            {
                return m_Title;
            }
            set
            {
                m_Title = value ?? string.Empty;
                m_HeaderPanel.Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the sub-title drawn under the title.
        /// </summary>
        public string SubTitle
        {
            get
            {
                return m_SubTitle;
            }
            set
            {
                m_SubTitle = value ?? string.Empty;
                m_HeaderPanel.Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the picture drawn at the right of the header; null for none.
        /// </summary>
        public Image Picture
        {
            get
            {
                return m_Picture;
            }
            set
            {
                m_Picture = value;
                m_HeaderPanel.Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the font of the sub-title. Null means the control's font.
        /// </summary>
        public Font SubTitleFont
        {
            get
            {
                return m_SubTitleFont ?? this.Font;
            }
            set
            {
                m_SubTitleFont = value;
                m_HeaderPanel.Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets whether Back is shown. Default shows it.
        /// </summary>
        public Status ShowBackButton
        {
            get
            {
                return m_ShowBackButton;
            }
            set
            {
                m_ShowBackButton = value;
                UpdateButtons();
            }
        }

        /// <summary>
        /// Gets or sets whether Back is enabled. Default enables it after the first page.
        /// </summary>
        public Status EnableBackButton
        {
            get
            {
                return m_EnableBackButton;
            }
            set
            {
                m_EnableBackButton = value;
                UpdateButtons();
            }
        }

        /// <summary>
        /// Gets or sets whether Next is shown. Default shows it.
        /// </summary>
        public Status ShowNextButton
        {
            get
            {
                return m_ShowNextButton;
            }
            set
            {
                m_ShowNextButton = value;
                UpdateButtons();
            }
        }

        /// <summary>
        /// Gets or sets whether Next is enabled. Default enables it before the last page.
        /// </summary>
        public Status EnableNextButton
        {
            get
            {
                return m_EnableNextButton;
            }
            set
            {
                m_EnableNextButton = value;
                UpdateButtons();
            }
        }

        /// <summary>
        /// Gets or sets whether Finish is shown. Default shows it.
        /// </summary>
        public Status ShowFinishButton
        {
            get
            {
                return m_ShowFinishButton;
            }
            set
            {
                m_ShowFinishButton = value;
                UpdateButtons();
            }
        }

        /// <summary>
        /// Gets or sets whether Finish is enabled. Default enables it on the last page.
        /// </summary>
        public Status EnableFinishButton
        {
            get
            {
                return m_EnableFinishButton;
            }
            set
            {
                m_EnableFinishButton = value;
                UpdateButtons();
            }
        }

        /// <summary>
        /// True while the control is displayed, which is when page events are raised.
        /// </summary>
        private bool IsLive
        {
            get
            {
                return this.IsHandleCreated && this.Visible && !this.IsDisposed;
            }
        }

        #endregion Properties

        #region Page Collection Notifications

        /// <summary>
        /// Tells whether the page is in this wizard's collection.
        /// </summary>
        /// <param name="page">page</param>
        /// <returns>true when listed</returns>
        internal bool ContainsPage(WizardPage page)
        {
            return m_WizardPages.IndexOf(page) >= 0;
        }

        /// <summary>
        /// Selects a page of this wizard.
        /// </summary>
        /// <param name="page">page in the collection</param>
        internal void SelectPage(WizardPage page)
        {
            int index = m_WizardPages.IndexOf(page);
            if (index >= 0)
            {
                this.SelectedIndex = index;
            }
        }

        /// <summary>
        /// Called after a page was inserted into the collection.
        /// </summary>
        /// <param name="index">position</param>
        /// <param name="page">page</param>
        internal void PageInserted(int index, WizardPage page)
        {
            page.Owner = this;
            if (m_SelectedIndex == -1)
            {
                ChangeSelection(0);
            }
            else
            {
                if (index <= m_SelectedIndex)
                {
                    // The same page stays selected; only its position moved.
                    m_SelectedIndex++;
                }
                UpdateButtons();
            }
        }

        /// <summary>
        /// Called after a page was removed from the collection.
        /// </summary>
        /// <param name="index">former position</param>
        /// <param name="page">page</param>
        internal void PageRemoved(int index, WizardPage page)
        {
            if (page.Owner == this && !ContainsPage(page))
            {
                page.Owner = null;
            }

            if (index == m_SelectedIndex)
            {
                ChangeSelection(Math.Min(index, m_WizardPages.Count - 1));
            }
            else
            {
                if (index < m_SelectedIndex)
                {
                    m_SelectedIndex--;
                }
                UpdateButtons();
            }
        }

        /// <summary>
        /// Called after a page was replaced by another.
        /// </summary>
        /// <param name="index">position</param>
        /// <param name="oldPage">page that was there</param>
        /// <param name="newPage">page that is there now</param>
        internal void PageReplaced(int index, WizardPage oldPage, WizardPage newPage)
        {
            if (oldPage.Owner == this && !ContainsPage(oldPage))
            {
                oldPage.Owner = null;
            }
            newPage.Owner = this;

            if (index == m_SelectedIndex)
            {
                ChangeSelection(index);
            }
        }

        /// <summary>
        /// Called before every page is removed.
        /// </summary>
        internal void PagesClearing()
        {
            foreach (WizardPage page in m_WizardPages)
            {
                if (page.Owner == this)
                {
                    page.Owner = null;
                }
            }
            ChangeSelection(-1);
        }

        /// <summary>
        /// Called when a page's FullPage flag changed.
        /// </summary>
        /// <param name="page">page</param>
        internal void PageFullPageChanged(WizardPage page)
        {
            if (page == m_SelectedPage)
            {
                UpdateHeaderVisibility();
            }
        }

        #endregion Page Collection Notifications

        #region Selection and Display

        /// <summary>
        /// Makes the page at the index the selected page and shows it when displayed.
        /// </summary>
        /// <param name="index">valid position or -1</param>
        private void ChangeSelection(int index)
        {
            WizardPage oldPage = m_SelectedPage;
            WizardPage newPage = index >= 0 ? m_WizardPages[index] : null;

            m_SelectedIndex = index;
            m_SelectedPage = newPage;

            if (oldPage != null && oldPage != newPage)
            {
                oldPage.SetSelectedState(false);
            }
            if (newPage != null)
            {
                newPage.SetSelectedState(true);
            }

            UpdateHeaderVisibility();
            UpdateButtons();

            if (IsLive)
            {
                SyncDisplay();
            }
        }

        /// <summary>
        /// Brings the page area in line with the selection: leaves the page shown before,
        /// parents and shows the selected page, and raises its Enter and WizardPageEnter.
        /// </summary>
        private void SyncDisplay()
        {
            WizardPage page = m_SelectedPage;

            if (m_EnteredPage != null && m_EnteredPage != page)
            {
                WizardPage leftPage = m_EnteredPage;
                m_EnteredPage = null;
                // A page that another wizard has taken over is not left here.
                if (leftPage.Parent == m_PagePanel)
                {
                    leftPage.RaisePageLeave();
                    if (m_SelectedPage != page)
                    {
                        // A Leave handler changed the selection and has shown its page.
                        return;
                    }
                }
            }

            m_PagePanel.SuspendLayout();
            for (int i = m_PagePanel.Controls.Count - 1; i >= 0; i--)
            {
                Control child = m_PagePanel.Controls[i];
                if (child != page)
                {
                    m_PagePanel.Controls.RemoveAt(i);
                }
            }
            if (page != null && page.Parent != m_PagePanel)
            {
                page.Dock = DockStyle.Fill;
                m_PagePanel.Controls.Add(page);
            }
            m_PagePanel.ResumeLayout(true);

            if (page == null)
            {
                return;
            }

            page.Visible = true;

            if (m_EnteredPage != page)
            {
                m_EnteredPage = page;
                page.RaisePageEnter();
                if (m_SelectedPage != page)
                {
                    // An Enter handler changed the selection and has shown its page.
                    return;
                }

                WizardPageHandler handler = WizardPageEnter;
                if (handler != null)
                {
                    handler(page, this);
                }
            }
        }

        /// <summary>
        /// Hides the header while a full page is shown.
        /// </summary>
        private void UpdateHeaderVisibility()
        {
            m_HeaderPanel.Visible = m_SelectedPage == null || !m_SelectedPage.FullPage;
        }

        /// <summary>
        /// Enters the selected page once the control is displayed.
        /// </summary>
        /// <param name="e">event arguments</param>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (IsLive)
            {
                SyncDisplay();
            }
        }

        /// <summary>
        /// Enters the selected page once the control is displayed.
        /// </summary>
        /// <param name="e">event arguments</param>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (IsLive)
            {
                SyncDisplay();
            }
        }

        #endregion Selection and Display

        #region Buttons

        /// <summary>
        /// Creates one trailer button.
        /// </summary>
        /// <param name="name">control name</param>
        /// <param name="text">caption</param>
        /// <param name="click">click handler</param>
        /// <returns>the button, already in the trailer panel</returns>
        private Button CreateButton(string name, string text, EventHandler click)
        {
            Button button = new Button();
            button.Name = name;
            button.Text = text;
            button.Size = new Size(BUTTON_WIDTH, BUTTON_HEIGHT);
            button.FlatStyle = FlatStyle.System;
            button.Click += click;
            m_TrailerPanel.Controls.Add(button);
            return button;
        }

        /// <summary>
        /// Applies the Show/Enable states to the buttons and lays them out.
        /// </summary>
        private void UpdateButtons()
        {
            int count = m_WizardPages.Count;
            bool hasPage = m_SelectedIndex >= 0;
            bool isLast = hasPage && m_SelectedIndex == count - 1;

            m_BackButton.Visible = m_ShowBackButton != Status.No;
            m_BackButton.Enabled = Resolve(m_EnableBackButton, hasPage && m_SelectedIndex > 0);

            m_NextButton.Visible = m_ShowNextButton != Status.No;
            m_NextButton.Enabled = Resolve(m_EnableNextButton, hasPage && !isLast);

            m_FinishButton.Visible = m_ShowFinishButton != Status.No;
            m_FinishButton.Enabled = Resolve(m_EnableFinishButton, isLast);

            LayoutButtons();
        }

        /// <summary>
        /// Turns a Status into a flag.
        /// </summary>
        /// <param name="status">state</param>
        /// <param name="defaultValue">value used for Default</param>
        /// <returns>resolved flag</returns>
        private static bool Resolve(Status status, bool defaultValue)
        {
            if (status == Status.Yes)
            {
                return true;
            }
            if (status == Status.No)
            {
                return false;
            }
            return defaultValue;
        }

        /// <summary>
        /// Places the visible buttons right-aligned: Back, Next, Finish, Cancel.
        /// </summary>
        private void LayoutButtons()
        {
            Button[] order = new Button[] { m_CancelButton, m_FinishButton, m_NextButton, m_BackButton };
            int right = m_TrailerPanel.ClientSize.Width - EDGE_GAP;
            int top = Math.Max(0, (m_TrailerPanel.ClientSize.Height - BUTTON_HEIGHT) / 2 + 1);

            foreach (Button button in order)
            {
                // The Visible getter also depends on the parents, so the shown state is taken from
                // the Status values here.
                if (!IsButtonShown(button))
                {
                    continue;
                }
                button.Location = new Point(right - BUTTON_WIDTH, top);
                right -= BUTTON_WIDTH + BUTTON_GAP;
            }
        }

        /// <summary>
        /// Tells whether a button is meant to be shown.
        /// </summary>
        /// <param name="button">trailer button</param>
        /// <returns>true when shown</returns>
        private bool IsButtonShown(Button button)
        {
            if (button == m_BackButton)
            {
                return m_ShowBackButton != Status.No;
            }
            if (button == m_NextButton)
            {
                return m_ShowNextButton != Status.No;
            }
            if (button == m_FinishButton)
            {
                return m_ShowFinishButton != Status.No;
            }
            return true;
        }

        /// <summary>
        /// Back: raises BackClick and, unless cancelled, moves one page back.
        /// </summary>
        /// <param name="sender">button</param>
        /// <param name="e">event arguments</param>
        private void BackButton_Click(object sender, EventArgs e)
        {
            CancelEventArgs args = new CancelEventArgs(false);
            CancelEventHandler handler = BackClick;
            if (handler != null)
            {
                handler(this, args);
            }

            if (!args.Cancel && m_SelectedIndex > 0)
            {
                this.SelectedIndex = m_SelectedIndex - 1;
            }
        }

        /// <summary>
        /// Next: raises NextClick and, unless cancelled, moves one page forward.
        /// </summary>
        /// <param name="sender">button</param>
        /// <param name="e">event arguments</param>
        private void NextButton_Click(object sender, EventArgs e)
        {
            CancelEventArgs args = new CancelEventArgs(false);
            CancelEventHandler handler = NextClick;
            if (handler != null)
            {
                handler(this, args);
            }

            if (!args.Cancel && m_SelectedIndex >= 0 && m_SelectedIndex < m_WizardPages.Count - 1)
            {
                this.SelectedIndex = m_SelectedIndex + 1;
            }
        }

        /// <summary>
        /// Finish: raises FinishClick.
        /// </summary>
        /// <param name="sender">button</param>
        /// <param name="e">event arguments</param>
        private void FinishButton_Click(object sender, EventArgs e)
        {
            EventHandler handler = FinishClick;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Cancel: raises CancelClick.
        /// </summary>
        /// <param name="sender">button</param>
        /// <param name="e">event arguments</param>
        private void CancelButton_Click(object sender, EventArgs e)
        {
            EventHandler handler = CancelClick;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        #endregion Buttons

        #region Painting

        /// <summary>
        /// Draws the title, the sub-title, the picture and a separator line in the header.
        /// </summary>
        /// <param name="sender">header panel</param>
        /// <param name="e">paint arguments</param>
        private void HeaderPanel_Paint(object sender, PaintEventArgs e)
        {
            Rectangle area = m_HeaderPanel.ClientRectangle;
            int textRight = area.Right - EDGE_GAP;

            if (m_Picture != null && m_Picture.Height > 0)
            {
                int height = Math.Max(1, area.Height - 2 * EDGE_GAP);
                int width = Math.Max(1, m_Picture.Width * height / m_Picture.Height);
                Rectangle pictureArea = new Rectangle(area.Right - EDGE_GAP - width, area.Top + EDGE_GAP, width, height);
                e.Graphics.DrawImage(m_Picture, pictureArea);
                textRight = pictureArea.Left - EDGE_GAP;
            }

            Color textColor = m_HeaderPanel.ForeColor;
            int textWidth = Math.Max(0, textRight - EDGE_GAP);
            using (Font titleFont = new Font(this.Font, FontStyle.Bold))
            {
                Rectangle titleArea = new Rectangle(EDGE_GAP, EDGE_GAP, textWidth, titleFont.Height + 2);
                TextRenderer.DrawText(e.Graphics, m_Title, titleFont, titleArea, textColor, TextFormatFlags.Left | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine);

                int subTop = titleArea.Bottom + 4;
                Rectangle subTitleArea = new Rectangle(3 * EDGE_GAP, subTop, Math.Max(0, textRight - 3 * EDGE_GAP), Math.Max(0, area.Bottom - subTop - 2));
                TextRenderer.DrawText(e.Graphics, m_SubTitle, this.SubTitleFont, subTitleArea, textColor, TextFormatFlags.Left | TextFormatFlags.WordBreak | TextFormatFlags.EndEllipsis);
            }

            e.Graphics.DrawLine(SystemPens.ControlDark, area.Left, area.Bottom - 1, area.Right, area.Bottom - 1);
        }

        /// <summary>
        /// Redraws the header after a size change.
        /// </summary>
        /// <param name="sender">header panel</param>
        /// <param name="e">event arguments</param>
        private void HeaderPanel_Resize(object sender, EventArgs e)
        {
            m_HeaderPanel.Invalidate();
        }

        /// <summary>
        /// Draws the separator line at the top of the trailer.
        /// </summary>
        /// <param name="sender">trailer panel</param>
        /// <param name="e">paint arguments</param>
        private void TrailerPanel_Paint(object sender, PaintEventArgs e)
        {
            Rectangle area = m_TrailerPanel.ClientRectangle;
            e.Graphics.DrawLine(SystemPens.ControlDark, area.Left, area.Top, area.Right, area.Top);
            e.Graphics.DrawLine(SystemPens.ControlLightLight, area.Left, area.Top + 1, area.Right, area.Top + 1);
        }

        /// <summary>
        /// Keeps the buttons right-aligned after a size change.
        /// </summary>
        /// <param name="sender">trailer panel</param>
        /// <param name="e">event arguments</param>
        private void TrailerPanel_Resize(object sender, EventArgs e)
        {
            LayoutButtons();
            m_TrailerPanel.Invalidate();
        }

        #endregion Painting
    }
}
