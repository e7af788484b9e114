/*
 * Loads one XML file of required SCL content and hands out pieces of it for merging into a
 * generated SCL document. LoadMandatoryElements must run first: it replaces the held document and
 * calls SetNamespaceManager on it. Each getter then runs one XPath query under the SCLElements
 * root, using the inherited source prefix and namespace manager. If no document with a root
 * element is held, each getter returns null, except GetReportControls, which returns an empty
 * table. The returned nodes belong to the held document, so a later load changes what new queries
 * return.
 */
using System.Xml;
using System.Collections;

namespace SCLFileGenerator
{
	/// <summary>
	/// Summary description for MandatoryPart.
	/// </summary>
	public	class		MandatoryPart : BasePart
	{
        /// <summary>
        /// Document from the last LoadMandatoryElements call; null before any load and after a call
        /// with a null or empty path.
        /// </summary>
        private XmlDocument                m_dMandatoryElements = null;


		# region Constructor

		public MandatoryPart()
		{
		}

		#endregion
		
		#region Methods

        /// <summary>
        /// Returns true when a non-empty path was given and the file loaded; a null or empty path
        /// returns false.
        /// </summary>
        internal bool LoadMandatoryElements(
            string              sFilePath)
        {
            bool                                bReturns            = false;

            // Cleared first so a rejected path never leaves an earlier file in use.
            m_dMandatoryElements                = null;

            if (sFilePath != null 
                && sFilePath != "")
            {
                m_dMandatoryElements            = new XmlDocument();
                // A missing or malformed file makes Load throw; the field was assigned just
                // before, so it is left holding an empty document with no root, and every getter
                // then returns null or an empty table.
                m_dMandatoryElements.Load(sFilePath);
                // Called on every successful load, before any getter can reach the new document.
                SetNamespaceManager(ref m_dMandatoryElements, 1);

                bReturns                        = true;
            }

            return bReturns;
        }

        internal XmlNodeList GetPrivates()
        {
            XmlNodeList                     _lPrivateElements    = null;
            if (m_dMandatoryElements != null
                && m_dMandatoryElements.DocumentElement != null)
            {
                // Returns the Private elements directly under SCLElements, or an empty list when
                // the file has none.
                _lPrivateElements               = m_dMandatoryElements.SelectNodes("/" + m_sSourceNSPrefix + "SCLElements/" + m_sSourceNSPrefix + "Private", m_SourceNamespaceManager);
            }

            return _lPrivateElements;
        }

        internal XmlNodeList GetLLN0DOIs()
        {
            XmlNodeList                         nNodeList       = null;
            if (m_dMandatoryElements != null
                && m_dMandatoryElements.DocumentElement != null)
            {
                // Only DOI children of the LLN0DOIs container match; DOI elements elsewhere in the
                // file are ignored.
                nNodeList       = m_dMandatoryElements.SelectNodes("/" + m_sSourceNSPrefix + "SCLElements/" + m_sSourceNSPrefix + "LLN0DOIs/" + m_sSourceNSPrefix + "DOI", m_SourceNamespaceManager);
            }

            return nNodeList;
        }

        internal XmlNodeList GetLNDOIs()
        {
            XmlNodeList                         nNodeList       = null;
            if (m_dMandatoryElements != null
                && m_dMandatoryElements.DocumentElement != null)
            {
                nNodeList       = m_dMandatoryElements.SelectNodes("/" + m_sSourceNSPrefix + "SCLElements/" + m_sSourceNSPrefix + "LNDOIs/" + m_sSourceNSPrefix + "DOI", m_SourceNamespaceManager);
            }

            return nNodeList;
        }

        internal XmlNodeList GetLLN0DOs()
        {
            XmlNodeList                         nNodeList       = null;
            if (m_dMandatoryElements != null
                && m_dMandatoryElements.DocumentElement != null)
            {
                // The predicate picks any LNodeType whose lnClass is exactly LLN0, and the DO
                // children of all such elements come back in one list.
                nNodeList       = m_dMandatoryElements.SelectNodes("/" + m_sSourceNSPrefix + "SCLElements/" + m_sSourceNSPrefix + "LNodeType[@lnClass='LLN0']/" + m_sSourceNSPrefix + "DO", m_SourceNamespaceManager);
            }

            return nNodeList;
        }

        internal XmlNodeList GetLNDOs()
        {
            XmlNodeList                         nNodeList       = null;
            if (m_dMandatoryElements != null
                && m_dMandatoryElements.DocumentElement != null)
            {
                // Same query as GetLLN0DOs, but for LNodeType elements with lnClass exactly LN.
                nNodeList       = m_dMandatoryElements.SelectNodes("/" + m_sSourceNSPrefix + "SCLElements/" + m_sSourceNSPrefix + "LNodeType[@lnClass='LN']/" + m_sSourceNSPrefix + "DO", m_SourceNamespaceManager);
            }

            return nNodeList;
        }

        internal XmlNodeList GetLNodeTypes()
        {
            XmlNodeList                         nNodeList       = null;
            if (m_dMandatoryElements != null
                && m_dMandatoryElements.DocumentElement != null)
            {
                // Returns the remaining LNodeTypes. One with no lnClass attribute is excluded too,
                // because an XPath comparison with a missing attribute is false, so @lnClass!='LN'
                // fails for it.
                nNodeList       = m_dMandatoryElements.SelectNodes("/" + m_sSourceNSPrefix + "SCLElements/" + m_sSourceNSPrefix + "LNodeType[@lnClass!='LN' and @lnClass!='LLN0']", m_SourceNamespaceManager);
            }

            return nNodeList;
        }

        internal XmlNodeList GetLNs()
        {
            XmlNodeList                         nNodeList       = null;
            if (m_dMandatoryElements != null
                && m_dMandatoryElements.DocumentElement != null)
            {
                nNodeList       = m_dMandatoryElements.SelectNodes("/" + m_sSourceNSPrefix + "SCLElements/" + m_sSourceNSPrefix + "LNs/" + m_sSourceNSPrefix + "LN", m_SourceNamespaceManager);
            }

            return nNodeList;
        }

        internal XmlNodeList GetDOTypesAndEnums()
        {
            XmlNodeList                         nNodeList       = null;
            if (m_dMandatoryElements != null
                && m_dMandatoryElements.DocumentElement != null)
            {
                // name() compares the full qualified name, so only unprefixed DOType, DAType or
                // EnumType children of DOTypesAndEnums match; any other child is skipped.
                nNodeList                       = m_dMandatoryElements.SelectNodes("/" + m_sSourceNSPrefix + "SCLElements/" + m_sSourceNSPrefix + "DOTypesAndEnums/" + m_sSourceNSPrefix + "*[name()='DOType' or name()='DAType' or name()='EnumType']", m_SourceNamespaceManager);
            }

            return nNodeList;
        }

        internal XmlNodeList GetLLN0FCDAs()
        {
            XmlNodeList                         llnodethings_FCDAs      = null;
            if (m_dMandatoryElements != null
                && m_dMandatoryElements.DocumentElement != null)
            {
                // Only FCDA entries of the DataSet named StatUrg come back; GetLLN0FCDAs_StatIed
                // runs the same query for the data set named StatIed.
                llnodethings_FCDAs              = m_dMandatoryElements.SelectNodes("/" + m_sSourceNSPrefix + "SCLElements/" + m_sSourceNSPrefix + "LLN0DataSet/" + m_sSourceNSPrefix + "DataSet[@name='StatUrg']/" + m_sSourceNSPrefix + "FCDA", m_SourceNamespaceManager);
            }

            return llnodethings_FCDAs;
        }

        internal XmlNodeList GetLLN0FCDAs_StatIed()
        {
            XmlNodeList                         llnodethings_FCDAs      = null;
            if (m_dMandatoryElements != null
                && m_dMandatoryElements.DocumentElement != null)
            {
                llnodethings_FCDAs              = m_dMandatoryElements.SelectNodes("/" + m_sSourceNSPrefix + "SCLElements/" + m_sSourceNSPrefix + "LLN0DataSet/" + m_sSourceNSPrefix + "DataSet[@name='StatIed']/" + m_sSourceNSPrefix + "FCDA", m_SourceNamespaceManager);
            }

            return llnodethings_FCDAs;
        }

        /// <summary>
        /// Maps each ReportControl's datSet value to its element, so a caller can look up the
        /// report for a data set name. The query leaves out ReportControls that have no datSet
        /// attribute.
        /// </summary>
        internal Hashtable GetReportControls()
        {
            XmlNodeList                         nNodeList       = null;
            // Created up front, so callers get an empty table rather than null when nothing is
            // loaded.
            Hashtable                           hReturns        = new Hashtable();
            XmlElement                          eReportControl  = null;
            IEnumerator                         ieReportControl = null;

            if (m_dMandatoryElements != null
                && m_dMandatoryElements.DocumentElement != null)
            {
                nNodeList                       = m_dMandatoryElements.SelectNodes("/" + m_sSourceNSPrefix + "SCLElements/" + m_sSourceNSPrefix + "ReportControls/" + m_sSourceNSPrefix + "ReportControl[@datSet]", m_SourceNamespaceManager);
                if (nNodeList != null
                    && nNodeList.Count > 0)
                {
                    ieReportControl             = nNodeList.GetEnumerator();
                    ieReportControl.Reset();

                    while(ieReportControl.MoveNext())
                    {
                        eReportControl              = (XmlElement)ieReportControl.Current;
                        if (eReportControl != null)
                        {
                            // Hashtable.Add throws ArgumentException if two ReportControls share a
                            // datSet value, for example if both name StatUrg.
                            hReturns.Add(eReportControl.GetAttribute("datSet"), eReportControl);
                        }
                    }
                }
            }

            return hReturns;
        }

        #endregion
    }
}
