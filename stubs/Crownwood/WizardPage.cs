// Small stand-in for Crownwood.DotNetMagic (third-party UI library), written from its callers.

using System;
using System.Drawing;
using System.Windows.Forms;

namespace Crownwood.DotNetMagic.Controls
{
    /// <summary>
    /// One page of a <see cref="WizardControl"/>. The page is a panel that holds the page's
    /// controls; the wizard control shows one page at a time.
    /// </summary>
    /// <remarks>
    /// The <see cref="Control.Enter"/> and <see cref="Control.Leave"/> events of a page mean
    /// "the wizard has shown this page" and "the wizard has moved away from this page". They are
    /// raised by the wizard control when the selection changes on a displayed wizard. Focus moving
    /// in and out of the page does not raise them.
    /// </remarks>
    public class WizardPage : Panel
    {
        #region Member Variables

        private bool m_FullPage = false;
        private bool m_Selected = false;
        private bool m_RaisingPageEvent = false;
        private WizardControl m_Owner = null;
        private Color m_InactiveBackColor = Color.Empty;
        private Color m_InactiveTextBackColor = Color.Empty;
        private Color m_InactiveTextColor = Color.Empty;
        private Color m_SelectBackColor = Color.Empty;
        private Color m_SelectTextBackColor = Color.Empty;
        private Color m_SelectTextColor = Color.Empty;

        #endregion Member Variables

        #region Constructor

        /// <summary>
        /// Creates an empty page.
        /// </summary>
        public WizardPage()
        {
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Gets or sets whether the page uses the whole wizard area. A full page hides the
        /// wizard's header panel while it is shown.
        /// </summary>
        public bool FullPage
        {
            get
            {
                return m_FullPage;
            }
            set
            {
                if (m_FullPage != value)
                {
                    m_FullPage = value;
                    if (m_Owner != null)
                    {
                        m_Owner.PageFullPageChanged(this);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the page is the selected page of its wizard control. Setting
        /// true selects the page in the wizard control that last received it. Outside a wizard
        /// the value is only stored.
        /// </summary>
        public bool Selected
        {
            get
            {
                return m_Selected;
            }
            set
            {
                if (m_Owner != null && m_Owner.ContainsPage(this))
                {
                    // Inside a wizard a page stops being selected only when another page is
                    // selected, so false is ignored here.
                    if (value && !m_Selected)
                    {
                        m_Owner.SelectPage(this);
                    }
                }
                else
                {
                    m_Selected = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the back colour of the page's tab header when the page is not selected.
        /// Color.Empty means the default colour. The wizard layout draws no tab headers.
        /// </summary>
        public Color InactiveBackColor
        {
            get
            {
                return m_InactiveBackColor;
            }
            set
            {
                m_InactiveBackColor = value;
            }
        }

        /// <summary>
        /// Gets or sets the text back colour of the page's tab header when the page is not
        /// selected. Color.Empty means the default colour.
        /// </summary>
        public Color InactiveTextBackColor
        {
            get
            {
                return m_InactiveTextBackColor;
            }
            set
            {
                m_InactiveTextBackColor = value;
            }
        }

        /// <summary>
        /// Gets or sets the text colour of the page's tab header when the page is not selected.
        /// Color.Empty means the default colour.
        /// </summary>
        public Color InactiveTextColor
        {
            get
            {
                return m_InactiveTextColor;
            }
            set
            {
                m_InactiveTextColor = value;
            }
        }

        /// <summary>
        /// Gets or sets the back colour of the page's tab header when the page is selected.
        /// Color.Empty means the default colour.
        /// </summary>
        public Color SelectBackColor
        {
            get
            {
                return m_SelectBackColor;
            }
            set
            {
                m_SelectBackColor = value;
            }
        }

        /// <summary>
        /// Gets or sets the text back colour of the page's tab header when the page is selected.
        /// Color.Empty means the default colour.
        /// </summary>
        public Color SelectTextBackColor
        {
            get
            {
                return m_SelectTextBackColor;
            }
            set
            {
                m_SelectTextBackColor = value;
            }
        }

        /// <summary>
        /// Gets or sets the text colour of the page's tab header when the page is selected.
        /// Color.Empty means the default colour.
        /// </summary>
        public Color SelectTextColor
        {
            get
            {
                return m_SelectTextColor;
            }
            set
            {
                m_SelectTextColor = value;
            }
        }

        /// <summary>
        /// The wizard control that most recently received this page in its page collection.
        /// </summary>
        internal WizardControl Owner
        {
            get
            {
                return m_Owner;
            }
            set
            {
                m_Owner = value;
            }
        }

        #endregion Properties

        #region Page Events

        /// <summary>
        /// Sets the selected flag without asking the owner to change its selection.
        /// </summary>
        /// <param name="selected">new state</param>
        internal void SetSelectedState(bool selected)
        {
            m_Selected = selected;
        }

        /// <summary>
        /// Raises the Enter event because the wizard has shown this page.
        /// </summary>
        internal void RaisePageEnter()
        {
            m_RaisingPageEvent = true;
            try
            {
                OnEnter(EventArgs.Empty);
            }
            finally
            {
                m_RaisingPageEvent = false;
            }
        }

        /// <summary>
        /// Raises the Leave event because the wizard has moved away from this page.
        /// </summary>
        internal void RaisePageLeave()
        {
            m_RaisingPageEvent = true;
            try
            {
                OnLeave(EventArgs.Empty);
            }
            finally
            {
                m_RaisingPageEvent = false;
            }
        }

        /// <summary>
        /// Passes on only the Enter raised by the wizard control; focus changes are ignored.
        /// </summary>
        /// <param name="e">event arguments</param>
        protected override void OnEnter(EventArgs e)
        {
            if (m_RaisingPageEvent)
            {
                base.OnEnter(e);
            }
        }

        /// <summary>
        /// Passes on only the Leave raised by the wizard control; focus changes are ignored.
        /// </summary>
        /// <param name="e">event arguments</param>
        protected override void OnLeave(EventArgs e)
        {
            if (m_RaisingPageEvent)
            {
                base.OnLeave(e);
            }
        }

        #endregion Page Events
    }
}
