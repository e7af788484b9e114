// Small stand-in for Crownwood.DotNetMagic (third-party UI library), written from its callers.

using System;
using System.Collections;

namespace Crownwood.DotNetMagic.Controls
{
    /// <summary>
    /// The ordered pages of a <see cref="WizardControl"/>. Being in the collection does not make
    /// a page a child control; the wizard control parents only the page it is showing, so one
    /// page may be listed by more than one wizard.
    /// </summary>
    public class WizardPageCollection : CollectionBase
    {
        #region Member Variables

        private readonly WizardControl m_Owner;

        #endregion Member Variables

        #region Constructor

        /// <summary>
        /// Creates the page collection of a wizard control.
        /// </summary>
        /// <param name="owner">wizard control told about every change</param>
        internal WizardPageCollection(WizardControl owner)
        {
            m_Owner = owner;
        }

        #endregion Constructor

        #region Public Members

        /// <summary>
        /// Gets the page at the given position.
        /// </summary>
        /// <param name="index">zero-based position</param>
        public WizardPage this[int index]
        {
            get
            {
                return (WizardPage)List[index];
            }
        }

        /// <summary>
        /// Appends a page.
        /// </summary>
        /// <param name="page">page to append</param>
        /// <returns>position of the page</returns>
        public int Add(WizardPage page)
        {
            return List.Add(page);
        }

        /// <summary>
        /// Appends pages in array order.
        /// </summary>
        /// <param name="pages">pages to append</param>
        public void AddRange(WizardPage[] pages)
        {
            if (pages == null)
            {
                throw new ArgumentNullException("pages");
            }

            foreach (WizardPage page in pages)
            {
                Add(page);
            }
        }

        #endregion Public Members

        #region Internal Members

        /// <summary>
        /// Gets the position of a page, or -1.
        /// </summary>
        /// <param name="page">page to look for</param>
        /// <returns>position or -1</returns>
        internal int IndexOf(WizardPage page)
        {
            return List.IndexOf(page);
        }

        #endregion Internal Members

        #region CollectionBase Overrides

        /// <summary>
        /// Accepts only non-null wizard pages.
        /// </summary>
        /// <param name="value">value being stored</param>
        protected override void OnValidate(object value)
        {
            if (!(value is WizardPage))
            {
                throw new ArgumentException("Only non-null WizardPage objects can be stored.", "value");
            }
        }

        /// <summary>
        /// Tells the owner that a page was inserted.
        /// </summary>
        /// <param name="index">position</param>
        /// <param name="value">page</param>
        protected override void OnInsertComplete(int index, object value)
        {
            m_Owner.PageInserted(index, (WizardPage)value);
        }

        /// <summary>
        /// Tells the owner that a page was removed.
        /// </summary>
        /// <param name="index">former position</param>
        /// <param name="value">page</param>
        protected override void OnRemoveComplete(int index, object value)
        {
            m_Owner.PageRemoved(index, (WizardPage)value);
        }

        /// <summary>
        /// Tells the owner that a page was replaced through the IList indexer.
        /// </summary>
        /// <param name="index">position</param>
        /// <param name="oldValue">page that was there</param>
        /// <param name="newValue">page that is there now</param>
        protected override void OnSetComplete(int index, object oldValue, object newValue)
        {
            m_Owner.PageReplaced(index, (WizardPage)oldValue, (WizardPage)newValue);
        }

        /// <summary>
        /// Tells the owner that all pages are about to go.
        /// </summary>
        protected override void OnClear()
        {
            m_Owner.PagesClearing();
        }

        #endregion CollectionBase Overrides
    }
}
