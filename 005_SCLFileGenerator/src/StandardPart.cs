/*
 * Merges SCL XML documents: StandardPart copies logical nodes, data sets, report controls and type
 * definitions from a source SCL into a target SCL, shifting LN instance numbers by a module
 * offset. It also patches a built document: header, IED and namespace attributes, DOIs, DOs,
 * FCDAs, LNodeTypes and name plates. AddStandardPart is called once per source. On an empty target
 * it copies the whole source and records its LNodeType ids; on later calls it appends only the
 * source LNs, their data sets through AddDataSets, and types not yet present. State lives in
 * m_AddedLNodeTypes and the BasePart prefixes and managers, so Reset comes first for each new
 * target.
 */
using System;
using System.Collections;
using System.Xml;

namespace SCLFileGenerator
{
    public class StandardPart : BasePart
    {
        #region Constants

        /// <summary>
        /// Placeholder text searched for in the sAddr attribute of NamPlt DAIs. AddStandardPart
        /// replaces it with the last character of the source Header id, so id "V1.3" puts "3" in
        /// its place.
        /// </summary>
        private const string REPLACE_VERSION = "versionnumber of the functionblock";
        /// <summary>
        /// Placeholder searched for in the LPHD PhyNam DAI sAddr. SetLPHDPhysicalName replaces each
        /// occurrence with the IED type it is given. String.Replace is case-sensitive and also
        /// matches the text inside longer words, so "MyIED" with "T1" becomes "MyT1".
        /// </summary>
        private const string REPLACE_IED = "IED";

        #endregion

        #region Member Variables

        /// <summary>
        /// Used for keeping track on LNodeTypes that are added to target SCL.</summary>
        private System.Collections.ArrayList m_AddedLNodeTypes = new ArrayList();

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public StandardPart()
        {

        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Resets the object.
        /// </summary>
        public void Reset()
        {
            // Clears the prefixes and URIs held in BasePart fields, so the next AddStandardPart
            // call starts from empty strings rather than values left over from an earlier
            // document. The namespace manager objects themselves are not touched here.
            m_sSourceNSPrefix = ""; 
            m_sTargetNSPrefix = ""; 
            m_sSourceNameSpaceURI = ""; 
            m_sTargetNameSpaceURI = "";
            // Without this, LNodeTypes whose ids were recorded while building a previous target
            // would be skipped when the same ids appear for a new target, and the new document
            // would lack them.
            m_AddedLNodeTypes.Clear();
        }

        /// <summary>
        /// Adds a standard part to the target SCL.
        /// </summary>
        /// <param name="aTargetSCL">target SCL</param>
        /// <param name="aSourceSCL">source SCL</param>
        /// <param name="nlLNDOIs">list of LN DOI -elements to be added to target SCL</param>
        /// <param name="moduleCount">offset added to the LN instance numbers</param>
        /// <returns>value of ID -attribute in the source Header</returns>
        public string AddStandardPart(ref XmlDocument aTargetSCL, 
                                      ref XmlDocument aSourceSCL, 
                                      ref XmlNodeList nlLNDOIs,
                                      int moduleCount)
        {

            // Returned to the caller. It stays null when either document is null or when the
            // source has no Header element with an id attribute.
            string sSourceHeaderId = null;
            XmlElement elSourceIED = null;
            XmlElement elTargetIED = null;
            XmlElement elTargetIEDToBeInserted = null;
            XmlElement elSourceLNodeType = null;
            XmlElement elTargetLNodeType = null;
            XmlElement elTargetLNodeTypeToBeInserted = null;
            XmlElement elSourceDOType = null;
            XmlElement elTargetDOType = null;
            XmlElement elSourceEnumType = null;
            XmlElement elTargetEnumType = null;
            XmlElement elTargetLN = null;
            XmlElement elLN = null;

            XmlElement elLNDOITemp = null;
            XmlElement elLNDOI = null;
            XmlElement elLLN0DOI = null;

            XmlAttribute elTargetLNAddress = null;
            XmlAttribute elSourceHeaderIdAttr = null;
            XmlNodeList nlSourceIEDs = null;
            XmlNodeList nlSourceLNs = null;
            XmlNodeList nlSourceLNodeTypes = null;
            XmlNodeList nlSourceDOTypes = null;
            XmlNodeList nlSourceEnumTypes = null;
            XmlNodeList nlTargetLNs = null;
            XmlNodeList nlTargetIEDs = null;
            XmlNodeList nlTargetLNodeTypes = null;
            XmlNodeList nlTargetDOTypes = null;
            XmlNodeList nlTargetEnumTypes = null;
            XmlNodeList nlAccessPoints = null;
            
            XmlNodeList nlDataSets = null;

            
            XmlElement elLN0 = null;
            
            
            string sXPath = null;
            string sAddress = "";
            string sVersionNumber = "";
            string sLNClass = null;
            string sPrefix = "";
            string sResultString = null;
            int iOldInst;
            int iNewInst = 0;
            string[] saLNodeElements = null;
            IEnumerator ienumLNodes = null;
            IEnumerator ienumLNDOIs = null;

            // Both documents are required. With either one null, nothing is changed and null is
            // returned.
            if (aSourceSCL != null && aTargetSCL != null)
            {
                // The source prefix and URI are emptied before SetNamespaceManager is called with
                // 1. Every source XPath below is then built from what that call leaves in
                // m_sSourceNSPrefix, not from a prefix left by an earlier source document.
                m_sSourceNSPrefix = "";
                m_sSourceNameSpaceURI = "";
                SetNamespaceManager(ref aSourceSCL, 1);

                // Get Header ID from the source
                sXPath = m_sSourceNSPrefix + 
                         "SCL/" +
                         m_sSourceNSPrefix + 
                         "Header/@id";
                // The id is read once here for the return value. The NamPlt handling further down
                // reads the same attribute again for each DOI it edits.
                elSourceHeaderIdAttr = (XmlAttribute)aSourceSCL.SelectSingleNode(sXPath, 
                                                                                 m_SourceNamespaceManager);
                if (elSourceHeaderIdAttr != null)
                {
                    sSourceHeaderId = elSourceHeaderIdAttr.Value;
                }

                // A target with no child node at all, not even an XML declaration, is treated as
                // the first module: the whole source is copied and then renumbered in place. Any
                // other target takes the else branch, which appends only LNs, data sets and types
                // not yet present.
                if (aTargetSCL.FirstChild == null)
                {
                    // Child names passed to XmlUtils.GetElement to get the insertion point inside
                    // each LN, so the supplied DOIs are placed relative to the LN's own DOI
                    // elements.
                    string[] saLLN0Elements = new string[1] { "DOI" };

                    //add all to full scl file
                    //
                    CopySCLDocument(ref aTargetSCL, ref aSourceSCL);

                    // Increment instances in the data sets of the standard SCL part:
                    sXPath = "/" +
                              m_sTargetNSPrefix +
                              "SCL/" +
                              m_sTargetNSPrefix +
                              "IED/" +
                              m_sTargetNSPrefix +
                              "AccessPoint/" +
                              m_sTargetNSPrefix +
                              "Server/" +
                              m_sTargetNSPrefix +
                              "LDevice/" +
                              m_sTargetNSPrefix +
                              "LN0/" +
                              m_sTargetNSPrefix +
                              "DataSet";
                    
                    // Each DataSet under LN0 is walked child by child. Every child is cast to
                    // XmlElement and its lnInst is shifted by moduleCount, so the FCDAs keep
                    // pointing at LNs whose inst is shifted further down.
                    nlDataSets = aTargetSCL.SelectNodes(sXPath, m_SourceNamespaceManager);
                    IEnumerator ienumDataSets = nlDataSets.GetEnumerator();
                    ienumDataSets.Reset();
                    while (ienumDataSets.MoveNext())
                    {
                        // The enumerator of an XmlNode walks its direct child nodes, so this
                        // visits the members of one DataSet in document order.
                        IEnumerator ienumFCDAs = ((XmlNode)ienumDataSets.Current).GetEnumerator();
                        ienumFCDAs.Reset();
                        while (ienumFCDAs.MoveNext())
                        {
                            XmlElement existingDataSet = (XmlElement)ienumFCDAs.Current;
                            if (existingDataSet.HasAttribute("lnInst") == true) 
                            {
                                try
                                {
                                    // In the numeric case, lnInst "2" with moduleCount 3 becomes
                                    // "5". Convert.ToInt32 throws FormatException for text that is
                                    // not an integer, including an empty value, and control moves
                                    // to the catch below.
                                    iNewInst = Convert.ToInt32(existingDataSet.GetAttribute("lnInst")) + moduleCount;
                                    existingDataSet.SetAttribute("lnInst", iNewInst.ToString());
                                }
                                catch
                                {
                                    // For a non-numeric lnInst the offset is appended as text, so
                                    // "a" with moduleCount 3 becomes "a3". With moduleCount 0 or
                                    // less the value is written back unchanged.
                                    if (moduleCount > 0)
                                    {
                                        existingDataSet.SetAttribute("lnInst", existingDataSet.GetAttribute("lnInst") + moduleCount.ToString());
                                    }
                                    else
                                    {
                                        existingDataSet.SetAttribute("lnInst", existingDataSet.GetAttribute("lnInst"));
                                    }
                                }
                            }
                       }
                    }

                    //Also need to increment LN instances
                    //
                    saLNodeElements = new string[13] {  "/",
                                                        m_sTargetNSPrefix, 
                                                        "SCL/",
                                                        m_sTargetNSPrefix, 
                                                        "IED/",
                                                        m_sTargetNSPrefix, 
                                                        "AccessPoint/",
                                                        m_sTargetNSPrefix, 
                                                        "Server/",
                                                        m_sTargetNSPrefix, 
                                                        "LDevice/",
                                                        m_sTargetNSPrefix, 
                                                        "LN"};
                    
                    // Selects every LN element, but not LN0, in every LDevice of the copied
                    // target. Each of these gets the supplied DOIs and has its inst shifted.
                    sXPath = String.Concat(saLNodeElements);
                    
                    // SelectNodes on an XmlDocument returns a list even when nothing matches, so
                    // an empty target LDevice simply skips the loop.
                    XmlNodeList nlLNs = aTargetSCL.SelectNodes(sXPath, m_TargetNamespaceManager);
                    if (nlLNs != null)
                    {
                        IEnumerator ienumLNs = nlLNs.GetEnumerator();
                        ienumLNs.Reset();

                        while (ienumLNs.MoveNext())
                        {
                            elTargetLN = (XmlElement)ienumLNs.Current;

                            if (elTargetLN != null)
                            {
                                // The insertion point inside this LN, found by looking for a DOI
                                // child. If the result is null, InsertBefore below appends the new
                                // DOIs at the end of the LN.
                                elLN0 = (XmlElement)XmlUtils.GetElement(ref elTargetLN, //target SCL XML element
                                                            ref saLLN0Elements, //XML element names to compare with
                                                            ref m_TargetNamespaceManager, //Document NS
                                                            ref m_sTargetNSPrefix); //XPath NS
                                
                                // Every supplied DOI is imported again for each LN, so each LN
                                // gets its own copy. Inserting a single imported node into several
                                // LNs would only move it from one LN to the next.
                                ienumLNDOIs =  nlLNDOIs.GetEnumerator();
                                ienumLNDOIs.Reset();

                                while (ienumLNDOIs.MoveNext())
                                {
                                    elLNDOITemp = (XmlElement)ienumLNDOIs.Current;

                                    // ImportNode with deep set to true copies the DOI with all its
                                    // DAI children into the target document. The node in nlLNDOIs
                                    // stays in its own document.
                                    elLNDOI = (XmlElement)aTargetSCL.ImportNode(elLNDOITemp, 
                                                                    true);
                            
                                    // Only the DOI named NamPlt has its address rewritten. Any
                                    // other DOI is inserted as it comes.
                                    if (elLNDOI.GetAttribute("name").CompareTo("NamPlt") == 0)
                                    {
                                        sXPath = m_sTargetNSPrefix + 
                                                 "DAI/@sAddr";

                                        // The XPath is relative to the imported DOI, so only its
                                        // direct DAI children are searched, and the sAddr of the
                                        // first DAI that has one is the one edited.
                                        elTargetLNAddress = (XmlAttribute)elLNDOI.SelectSingleNode(sXPath, 
                                                                                                   m_TargetNamespaceManager);

                                        sXPath = m_sSourceNSPrefix + 
                                                 "SCL/" + 
                                                 m_sSourceNSPrefix + 
                                                 "Header/@id";
                                
                                        elSourceHeaderIdAttr = (XmlAttribute)aSourceSCL.SelectSingleNode(sXPath, 
                                                                                                         m_SourceNamespaceManager);


                                        // Both nodes must exist. Without an sAddr or a source
                                        // Header id, the DOI is inserted with its address
                                        // untouched.
                                        if (elTargetLNAddress != null && elSourceHeaderIdAttr != null)
                                        {
                                            sAddress = elTargetLNAddress.Value;
                                            sVersionNumber = elSourceHeaderIdAttr.Value;

                                        // An empty id becomes "0" so that Substring(Length - 1)
                                        // has a character to take. With Length 0 the start index
                                        // would be -1.
                                        if (sVersionNumber.Length < 1)
                                            sVersionNumber = "0";
                                    
                                        // Only the last character of the id is used. For example,
                                        // id "ABC12" turns an sAddr of "FB versionnumber of the
                                        // functionblock" into "FB 2".
                                        sAddress = sAddress.Replace(REPLACE_VERSION, sVersionNumber.Substring(sVersionNumber.Length-1));
                                    
                                            elTargetLNAddress.Value = sAddress;
                                        }
                                    }

                                    // Each DOI goes before the same reference node, so the
                                    // supplied DOIs keep their list order and sit ahead of the
                                    // reference.
                                    elTargetLN.InsertBefore(elLNDOI, 
                                                                   elLN0);
                                }

                                try
                                {
                                    // The LN inst is shifted the same way as the FCDA lnInst
                                    // values above, so data set references and instance numbers
                                    // stay in step. Inst "1" with moduleCount 2 becomes "3", and a
                                    // non-numeric inst gets the offset appended as text.
                                    iNewInst = Convert.ToInt32(elTargetLN.GetAttribute("inst")) + moduleCount;
                                    elTargetLN.SetAttribute("inst", iNewInst.ToString());
                                }
                                catch
                                {
                                    if (moduleCount > 0)
                                    {
                                        elTargetLN.SetAttribute("inst", elTargetLN.GetAttribute("inst") + moduleCount.ToString());
                                    }
                                    else
                                    {
                                        elTargetLN.SetAttribute("inst", elTargetLN.GetAttribute("inst"));
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Get LDevice from the target
                    saLNodeElements = new string[11] {  "/",
                                                        m_sTargetNSPrefix, 
                                                        "SCL/",
                                                        m_sTargetNSPrefix, 
                                                        "IED/",
                                                        m_sTargetNSPrefix, 
                                                        "AccessPoint/",
                                                        m_sTargetNSPrefix, 
                                                        "Server/",
                                                        m_sTargetNSPrefix, 
                                                        "LDevice"};
                    
                    // This path ends at LDevice, so elTargetIED holds the first LDevice of the
                    // target. Every source LN, from whichever source LDevice, is appended to that
                    // one element.
                    sXPath = String.Concat(saLNodeElements);

                    // SelectSingleNode returns the first match in document order, or null when the
                    // target has no LDevice under this path.
                    elTargetIED = (XmlElement)aTargetSCL.SelectSingleNode(sXPath,  
                                                                          m_TargetNamespaceManager);

                    // Get LNs from the source
                    saLNodeElements = new string[13] {  "/",
                                                        m_sSourceNSPrefix, 
                                                        "SCL/",
                                                        m_sSourceNSPrefix, 
                                                        "IED/",
                                                        m_sSourceNSPrefix, 
                                                        "AccessPoint/",
                                                        m_sSourceNSPrefix, 
                                                        "Server/",
                                                        m_sSourceNSPrefix, 
                                                        "LDevice/",
                                                        m_sSourceNSPrefix, 
                                                        "LN"};
                    
                    sXPath = String.Concat(saLNodeElements);
                    
                    // The source LNs are taken in document order across all source LDevices. LN0
                    // does not match, because the last step name is exactly LN.
                    nlSourceLNs = aSourceSCL.SelectNodes(sXPath, m_SourceNamespaceManager);

                    // If the target has no LDevice or the source has no LN, nothing is appended,
                    // but the DataTypeTemplates merge below still runs.
                    if (elTargetIED != null && nlSourceLNs != null && nlSourceLNs.Count > 0)
                    {
                        string[] saLLN0Elements = new string[1] {   "DOI"};

                        ienumLNodes = nlSourceLNs.GetEnumerator();
                        ienumLNodes.Reset();
                        
                        while (ienumLNodes.MoveNext())
                        {
                            elSourceIED = (XmlElement)ienumLNodes.Current;

                            if (elSourceIED != null)
                            {
                                // Each source LN, held in elSourceIED, is imported as a deep copy.
                                // It then gets the same DOI insertion and NamPlt version
                                // substitution as in the first-module branch before it is
                                // attached.
                                elTargetLN = (XmlElement)aTargetSCL.ImportNode(elSourceIED, 
                                                                               true);

                                elLN0 = (XmlElement)XmlUtils.GetElement(ref elTargetLN, //target SCL XML element
                                                            ref saLLN0Elements, //XML element names to compare with
                                                            ref m_TargetNamespaceManager, //Document NS
                                                            ref m_sTargetNSPrefix); //XPath NS

                                // As in the first-module branch, each DOI is imported separately
                                // for every LN, so no copy is shared between two LNs.
                                ienumLNDOIs =  nlLNDOIs.GetEnumerator();
                                ienumLNDOIs.Reset();

                                while (ienumLNDOIs.MoveNext())
                                {
                                    elLNDOITemp = (XmlElement)ienumLNDOIs.Current;

                                    elLNDOI = (XmlElement)aTargetSCL.ImportNode(elLNDOITemp, 
                                                                                true);
                            
                                    if (elLNDOI.GetAttribute("name").CompareTo("NamPlt") == 0)
                                    {
                                        sXPath = m_sTargetNSPrefix + 
                                                 "DAI/@sAddr";

                                        elTargetLNAddress = (XmlAttribute)elLNDOI.SelectSingleNode(sXPath, 
                                                                                                   m_TargetNamespaceManager);

                                        sXPath = m_sSourceNSPrefix + 
                                                 "SCL/" + 
                                                 m_sSourceNSPrefix + 
                                                 "Header/@id";
                                
                                        elSourceHeaderIdAttr = (XmlAttribute)aSourceSCL.SelectSingleNode(sXPath, 
                                                                                                         m_SourceNamespaceManager);


                                        if (elTargetLNAddress != null && elSourceHeaderIdAttr != null)
                                        {
                                            sAddress = elTargetLNAddress.Value;
                                            sVersionNumber = elSourceHeaderIdAttr.Value;

                                        if (sVersionNumber.Length < 1)
                                            sVersionNumber = "0";
                                    
                                        sAddress = sAddress.Replace(REPLACE_VERSION, sVersionNumber.Substring(sVersionNumber.Length-1));
                                    
                                            elTargetLNAddress.Value = sAddress;
                                        }
                                    }

                                    elTargetLN.InsertBefore(elLNDOI, 
                                                               elLN0);
                                }

                                // The LN is appended after the LDevice's existing children. The
                                // order of LNs in the target therefore follows the order in which
                                // modules are added.
                                elTargetIED.AppendChild(elTargetLN);

                                //Copy datasets from sourceSCL
                                //
                                sLNClass = elTargetLN.GetAttribute("lnClass");

                                if (sLNClass != null)
                                {
                                    // Here inst must parse as an integer, because int.Parse throws
                                    // FormatException otherwise; the first-module branch instead
                                    // falls back to appending text. The old value finds the source
                                    // FCDAs, and the shifted value, such as 1 + 4 = 5, is written
                                    // into the copies.
                                    iOldInst = int.Parse(elTargetLN.GetAttribute("inst"));

                                    iNewInst = iOldInst + moduleCount;

                                    // GetAttribute returns an empty string when prefix is missing.
                                    // That empty string then becomes part of the FCDA filter in
                                    // AddDataSets.
                                    sPrefix = elTargetLN.GetAttribute("prefix");
                            
                                    // AddDataSets runs once for each appended LN. A data set that
                                    // lists several of these LNs therefore receives its FCDAs in
                                    // several passes, one LN at a time.
                                    AddDataSets(ref aTargetSCL, 
                                                ref aSourceSCL, 
                                                iOldInst, 
                                                iNewInst, 
                                                sLNClass,
                                                sPrefix);
                                }
                            }
                        }
                    }

                    // Get DataTypeTemplates
                    saLNodeElements = new string[5] {   "/",
                                                        m_sTargetNSPrefix, 
                                                        "SCL/",
                                                        m_sTargetNSPrefix, 
                                                        "DataTypeTemplates"};
                    //targetSCL
                    sXPath = String.Concat(saLNodeElements);

                    // If the target has no DataTypeTemplates element, no types are merged at all.
                    XmlElement elTargetDataTypeTemplates = (XmlElement)aTargetSCL.SelectSingleNode(sXPath, 
                                                                                                   m_TargetNamespaceManager);

                    if (elTargetDataTypeTemplates != null)
                    {
                        saLNodeElements = new string[7] {   "/",
                                                            m_sSourceNSPrefix, 
                                                            "SCL/",
                                                            m_sSourceNSPrefix, 
                                                            "DataTypeTemplates/",
                                                            m_sSourceNSPrefix,
                                                            "LNodeType[@lnClass != 'LLN0']"};
                        //sourceSCL
                        sXPath = String.Concat(saLNodeElements);

                        // LNodeTypes with lnClass LLN0 are excluded, so later modules contribute
                        // only the types of their ordinary LNs.
                        nlSourceLNodeTypes = aSourceSCL.SelectNodes(sXPath, m_SourceNamespaceManager);

                        if (nlSourceLNodeTypes != null && nlSourceLNodeTypes.Count > 0)
                        {
                            string[] saDOAndEnumTypes = {"DOType",
                                                                "DAType",
                                                                "EnumType"}; 

                            // New LNodeTypes go before the first DOType, DAType or EnumType so the
                            // type order in DataTypeTemplates is kept. A null reference element
                            // makes InsertBefore append.
                            elTargetDOType = (XmlElement)XmlUtils.GetElement(ref elTargetDataTypeTemplates, //target SCL XML element
                                                                 ref saDOAndEnumTypes, //XML element names to compare with
                                                                 ref m_TargetNamespaceManager, //Document NS
                                                                 ref m_sTargetNSPrefix); //XPath NS
                    
                            ienumLNodes = nlSourceLNodeTypes.GetEnumerator();
                            ienumLNodes.Reset();

                            while (ienumLNodes.MoveNext())
                            {
                                elSourceLNodeType = (XmlElement)ienumLNodes.Current;

                                if (elSourceLNodeType != null)
                                {
                                    // The id is checked against m_AddedLNodeTypes, not against the
                                    // target XML. That list holds ids from the first copied
                                    // document and from every earlier call since Reset, so a type
                                    // whose id was added before is skipped even if its content
                                    // differs.
                                    sResultString = elSourceLNodeType.GetAttribute("id");
                            
                                    if (m_AddedLNodeTypes.IndexOf(sResultString) < 0)
                                    {
                                        m_AddedLNodeTypes.Add(sResultString); 

                                        elTargetLNodeTypeToBeInserted = (XmlElement)aTargetSCL.ImportNode(elSourceLNodeType, 
                                                                                                          true);
                                
                                        // Every new LNodeType goes before the same reference
                                        // element, so the inserted types keep their source order.
                                        elTargetDataTypeTemplates.InsertBefore(elTargetLNodeTypeToBeInserted, 
                                                                               elTargetDOType);   
                                    }
                                }
                            }
                        }

                        saLNodeElements = new string[7] {   "/",
                                                            m_sSourceNSPrefix, 
                                                            "SCL/",
                                                            m_sSourceNSPrefix, 
                                                            "DataTypeTemplates/",
                                                            m_sSourceNSPrefix,
                                                            "DOType"};
                        //sourceSCL
                        sXPath = String.Concat(saLNodeElements);

                        // DOTypes are deduplicated differently from LNodeTypes: by searching the
                        // target DataTypeTemplates for a DOType with the same id.
                        nlSourceDOTypes = aSourceSCL.SelectNodes(sXPath, m_SourceNamespaceManager);

                        if (nlSourceDOTypes != null && nlSourceDOTypes.Count > 0)
                        {
                            // The insertion point becomes the first DAType or EnumType, which
                            // keeps DOTypes ahead of both. A null result makes InsertBefore
                            // append.
                            string[] saDOAndEnumTypes = {"DAType", "EnumType"};

                            elTargetDOType = (XmlElement)XmlUtils.GetElement(ref elTargetDataTypeTemplates, //target SCL XML element
                                                                             ref saDOAndEnumTypes, //XML element names to compare with
                                                                             ref m_TargetNamespaceManager, //Document NS
                                                                             ref m_sTargetNSPrefix); //XPath NS
                    
                            ienumLNodes = nlSourceDOTypes.GetEnumerator();
                            ienumLNodes.Reset();
                    
                            while (ienumLNodes.MoveNext())
                            {
                                elSourceDOType = (XmlElement)ienumLNodes.Current;
                        
                                if (elSourceDOType != null)
                                {
                                    sXPath = 
                                            string.Format(m_sTargetNSPrefix +
                                                          "DOType[@id='{0}']",
                                                          elSourceDOType.GetAttribute("id"));

                                    // A DOType whose id already exists in the target is not copied
                                    // again, even if its content differs. For example, a second
                                    // module with DOType id "X" adds nothing when "X" is already
                                    // present.
                                    if (elTargetDataTypeTemplates.SelectSingleNode(sXPath, m_TargetNamespaceManager) == null)
                                    {
                                        elTargetDataTypeTemplates.InsertBefore(aTargetSCL.ImportNode(elSourceDOType, true), elTargetDOType);
                                    }
                                }
                            }                
                        }

                        //sSourceSCL File
                        saLNodeElements = new string[7] {   "/",
                                                            m_sSourceNSPrefix, 
                                                            "SCL/",
                                                            m_sSourceNSPrefix, 
                                                            "DataTypeTemplates/",
                                                            m_sSourceNSPrefix,
                                                            "EnumType"};
                        //sourceSCL
                        sXPath = String.Concat(saLNodeElements);

                        nlSourceEnumTypes = aSourceSCL.SelectNodes(sXPath, m_SourceNamespaceManager);

                        // EnumTypes are deduplicated by id against the target DataTypeTemplates,
                        // the same way as DOTypes.
                        if (nlSourceEnumTypes != null && nlSourceEnumTypes.Count > 0)
                        {
                            ienumLNodes = nlSourceEnumTypes.GetEnumerator();
                            ienumLNodes.Reset();
                    
                            while (ienumLNodes.MoveNext())
                            {
                                elSourceEnumType = (XmlElement)ienumLNodes.Current;

                                if (elSourceEnumType != null)
                                {
                                    sXPath = 
                                            string.Format(m_sSourceNSPrefix +
                                                          "EnumType[@id='{0}']",
                                                          elSourceEnumType.GetAttribute("id"));

                                    if (elTargetDataTypeTemplates.SelectSingleNode(sXPath, 
                                                                                   m_TargetNamespaceManager) == null)
                                    {
                                
                                        // A null reference makes InsertBefore append, so new
                                        // EnumTypes go after every existing type in
                                        // DataTypeTemplates.
                                        elTargetDataTypeTemplates.InsertBefore(aTargetSCL.ImportNode(elSourceEnumType, true), 
                                                                               null);
                                    }
                                }
                            }                
                        }
                    }
                }
            }

            // The Header id is returned whichever branch ran. It is null only under the conditions
            // described where it is declared.
            return sSourceHeaderId;
            
        }


        /// <summary>
        /// Copies SCL -file to target document.
        /// </summary>
        /// <param name="aTargetSCL">complete SCL XmlDocument</param>
        /// <param name="aSourceSCL">specific XmlDocument</param>
        /// <returns>System.Boolean</returns>
        private bool CopySCLDocument(ref XmlDocument aTargetSCL, ref XmlDocument aSourceSCL)
        {
            bool bReturn = false;
            XmlElement elTargetElement = null;
            XmlNodeList nlLNodeTypes = null;

            string LNodeTypeId = null;
            string sXPath = null;
            
            // Returns false only when a document is null. The source must have a root element,
            // because DocumentElement.Clone() is called on it directly.
            if (aTargetSCL != null && aSourceSCL != null)
            {
                XmlNode scltmp;        
                // The root is cloned and then imported deep, so the target gets its own copy and
                // later edits never reach the source document.
                scltmp = aTargetSCL.ImportNode(aSourceSCL.DocumentElement.Clone(),
                                               true);

                // AddStandardPart calls this only when the target has no children, so the copied
                // root becomes the target's document element.
                aTargetSCL.AppendChild(scltmp);

                // The target namespace manager is set only after the root exists. The XPaths
                // below, and every target lookup AddStandardPart makes afterwards, are built from
                // it.
                SetNamespaceManager(ref aTargetSCL, 2);
                
                // set the tool id in the Header tag toolID attribute
                string[] saToolIDXPath = {"/",
                                          m_sTargetNSPrefix, 
                                          "SCL/",
                                          m_sTargetNSPrefix, 
                                          "Header[@toolID]" };
                
                sXPath = String.Concat(saToolIDXPath);
                
                // Header[@toolID] matches only a Header that already has a toolID attribute, so a
                // Header without one gets no new attribute. The value written is m_sToolID from
                // BasePart.
                elTargetElement = (XmlElement)aTargetSCL.SelectSingleNode(sXPath,  
                                                                          m_TargetNamespaceManager);
                
                if (elTargetElement != null)
                {
                    if (elTargetElement.HasAttribute("toolID")) 
                    {
                        elTargetElement.SetAttribute("toolID", m_sToolID);
                    }
                }

                // add logical node types that are not already added 
                string[] saLNodeTypeXPath = {"/",
                                            m_sTargetNSPrefix, 
                                            "SCL/",
                                            m_sTargetNSPrefix, 
                                            "DataTypeTemplates/",
                                            m_sTargetNSPrefix, 
                                            "LNodeType"};
                
                sXPath = String.Concat(saLNodeTypeXPath);
                
                //search for already added LNodeTypes
                //
                nlLNodeTypes = aTargetSCL.SelectNodes(sXPath, m_TargetNamespaceManager);

                // Every LNodeType id in the copied document is recorded, so AddStandardPart skips
                // source LNodeTypes with those ids on later calls. The IndexOf check prevents the
                // same id from being listed twice.
                IEnumerator ienumLNodeTypes = nlLNodeTypes.GetEnumerator();
                ienumLNodeTypes.Reset();
                while (ienumLNodeTypes.MoveNext())
                {
                    elTargetElement = (XmlElement)ienumLNodeTypes.Current;

                    if (elTargetElement != null)
                    {
                        LNodeTypeId = elTargetElement.GetAttribute("id");
                        
                        if (m_AddedLNodeTypes.IndexOf(LNodeTypeId) < 0)
                        {
                            m_AddedLNodeTypes.Add(LNodeTypeId);
                        }
                    }
                }

                // True means the root was copied and the ids were recorded. A missing Header or
                // LNodeType does not change the result.
                bReturn = true;
            }

            return bReturn;
        }

        
        /// <summary>
        /// Adds DataSets to target SCL file.
        /// </summary>
        private bool AddDataSets(ref XmlDocument aTargetSCL, 
                                 ref XmlDocument aSourceSCL, 
                                 int iOldInst, 
                                 int iNewInst, 
                                 string sLNClass, 
                                 string sPrefix)
        {
            // Copies the FCDAs that reference one LN from each source LN0 DataSet into the target
            // LN0 DataSet of the same name, renumbering lnInst from iOldInst to iNewInst. It also
            // copies the source ReportControl for that data set when the target has none.
            bool bReturn = false;
            XmlElement elOldDataSet = null;
            XmlElement elTargetDataSet = null;
            XmlElement elLN0 = null;
            XmlElement elTargetElement = null;
            XmlElement elSourceElement = null;
            string sXPath = null;

            XmlNodeList nlFCDAs = null;
            string[] saFCDAElements = new string[2]{"ReportControl",
                                                    "DOI"};

            string[] saLNodeElements = new string[1]{"DOI"};
            string[] saXPathElements = null;
            string sDataSetName = null;
            // i is a 1-based XPath position among the source LN0's DataSet elements. The loop
            // stops after position 8 at the latest, or at the first position where no DataSet
            // exists.
            int i = 1;

            if (aTargetSCL != null && 
                aSourceSCL != null && 
                sLNClass != null)
            {

                // Only the first LN0 of the target is used. If there is none, nothing at all is
                // copied.
                saXPathElements = new string[13] {  "/",
                                                    m_sTargetNSPrefix, 
                                                    "SCL/",
                                                    m_sTargetNSPrefix, 
                                                    "IED/",
                                                    m_sTargetNSPrefix, 
                                                    "AccessPoint/",
                                                    m_sTargetNSPrefix, 
                                                    "Server/",
                                                    m_sTargetNSPrefix, 
                                                    "LDevice/",
                                                    m_sTargetNSPrefix, 
                                                    "LN0"};
                
                sXPath = String.Concat(saXPathElements);
                
                //SELECT LN0
                elLN0 = (XmlElement)aTargetSCL.SelectSingleNode(sXPath,m_TargetNamespaceManager);
                
                if (elLN0 != null)
                {
                    //WHILE TO SEARCH ALL POSSIBLE SOURCE DATASETS FROM SOURCE SCL FILE
                    //
                    while (i < 9)
                    {
                        //SEARCH FROM ORIGINAL SCL FILE WITH SAME PREFIX, LN CLASS AND LN INST
                        //
                        saXPathElements = new string[17] {  "/",
                                                            m_sSourceNSPrefix, 
                                                            "SCL/",
                                                            m_sSourceNSPrefix, 
                                                            "IED/",
                                                            m_sSourceNSPrefix, 
                                                            "AccessPoint/",
                                                            m_sSourceNSPrefix, 
                                                            "Server/",
                                                            m_sSourceNSPrefix, 
                                                            "LDevice/",
                                                            m_sSourceNSPrefix, 
                                                            "LN0/",
                                                            m_sSourceNSPrefix, 
                                                            "DataSet[{0}]/",
                                                            m_sSourceNSPrefix, 
                                                            "FCDA[@lnClass='{1}' and @lnInst='{2}' and @prefix='{3}']"};
                    
                        sXPath = String.Concat(saXPathElements);
                        // This fills the placeholders. With i = 2, lnClass "XCBR", old inst 1 and
                        // an empty prefix, the FCDAs of the second DataSet with lnClass='XCBR',
                        // lnInst='1' and prefix='' are selected. An FCDA with no prefix attribute
                        // does not match prefix=''.
                        sXPath = String.Format(sXPath, i, sLNClass, iOldInst, sPrefix);
                        nlFCDAs = aSourceSCL.SelectNodes(sXPath, m_SourceNamespaceManager);
                        
                        // When this DataSet lists none of the LN's FCDAs, control goes to the
                        // else-if, which decides whether to look at the next position.
                        if (nlFCDAs != null && nlFCDAs.Count > 0)
                        {
                            saXPathElements = new string[15] {  "/",
                                                                m_sSourceNSPrefix, 
                                                                "SCL/",
                                                                m_sSourceNSPrefix, 
                                                                "IED/",
                                                                m_sSourceNSPrefix, 
                                                                "AccessPoint/",
                                                                m_sSourceNSPrefix, 
                                                                "Server/",
                                                                m_sSourceNSPrefix, 
                                                                "LDevice/",
                                                                m_sSourceNSPrefix, 
                                                                "LN0/",
                                                                m_sSourceNSPrefix, 
                                                                "DataSet[{0}]/@name"};
                            sXPath = String.Concat(saXPathElements);
                            sXPath = String.Format(sXPath, i);
                            
                            // The name is read from the same DataSet[i], and .Value is read
                            // directly from the result, so source data sets must carry a name
                            // attribute.
                            sDataSetName = aSourceSCL.SelectSingleNode(sXPath, 
                                                                       m_SourceNamespaceManager).Value;

                            if (sDataSetName != null)
                            {
                                //NOW WE KNOW THE DATASET NAME, SEARCH IF THAT IS ALREADY ADDED
                                //
                                sXPath = String.Format(m_sSourceNSPrefix + 
                                                       "DataSet[@name='{0}']",
                                                       sDataSetName);
                                
                                // Looking up the name in the target LN0 decides between reusing an
                                // existing DataSet and creating one. FCDAs from several LNs thus
                                // collect in a single DataSet per name.
                                elOldDataSet = (XmlElement)elLN0.SelectSingleNode(sXPath,
                                                                                  m_SourceNamespaceManager);

                                // ADD NEW DATASET WITH THE SOURCE SCL DATASET NAME
                                if (elOldDataSet == null)
                                {
                                    // The new DataSet is created in m_sTargetNameSpaceURI so that
                                    // it matches the target's elements.
                                    elOldDataSet = aTargetSCL.CreateElement("DataSet",
                                                                            m_sTargetNameSpaceURI);
                                    elOldDataSet.SetAttribute("name", 
                                                              sDataSetName);

                                    elTargetElement = (XmlElement)XmlUtils.GetElement(ref elLN0, 
                                                                                      ref saFCDAElements, 
                                                                                      ref m_TargetNamespaceManager,
                                                                                      ref m_sTargetNSPrefix);
                                    // It is placed before the reference GetElement returned for
                                    // ReportControl or DOI, which keeps DataSets ahead of those
                                    // elements. With no such child, it is appended.
                                    elLN0.InsertBefore(elOldDataSet, 
                                                       elTargetElement);

                                }
                            
                                // IF DATASET EXISTS ... 
                                if (elOldDataSet != null)
                                {
                                    // INSERT FCDA ELEMENTS IN THE SPECIFIED DATASET
                                    IEnumerator ienums = nlFCDAs.GetEnumerator();
                                    ienums.Reset();
                            
                                    while (ienums.MoveNext())
                                    {
                                        elSourceElement = (XmlElement)ienums.Current;

                                        if (elSourceElement != null)
                                        {
                                            // Each FCDA copy is a deep import, and only its lnInst
                                            // changes: lnInst "1" with iNewInst 5 becomes "5".
                                            // lnClass and prefix stay as in the source.
                                            elTargetDataSet = (XmlElement)aTargetSCL.ImportNode(elSourceElement, 
                                                                                                true);

                                            elTargetDataSet.SetAttribute("lnInst", 
                                                                         iNewInst.ToString());

                                            // Appended at the end of the DataSet, so FCDAs for
                                            // later LNs follow those of earlier LNs.
                                            elOldDataSet.AppendChild(elTargetDataSet);
                                        }
                                    }
                                }

                                //IF THERE WAS NO REPORT CONTROL BLOCKS CREATED
                                sXPath = String.Format(m_sTargetNSPrefix + "ReportControl" + 
                                                       "[@datSet='{0}']",
                                                       sDataSetName);
                                
                                // A ReportControl is copied only when the target LN0 has none
                                // whose datSet equals this name. This keeps one report per data
                                // set even though the step repeats for every LN.
                                elTargetDataSet = (XmlElement)elLN0.SelectSingleNode(sXPath,
                                                                                     m_TargetNamespaceManager);
                                
                                if (elTargetDataSet == null)
                                {
                                    //AND THERE IS A SUITABLE ENTRY IN THE SOURCE SCL
                                    saXPathElements = new string[15] {  "/",
                                                                        m_sSourceNSPrefix, 
                                                                        "SCL/",
                                                                        m_sSourceNSPrefix, 
                                                                        "IED/",
                                                                        m_sSourceNSPrefix, 
                                                                        "AccessPoint/",
                                                                        m_sSourceNSPrefix, 
                                                                        "Server/",
                                                                        m_sSourceNSPrefix, 
                                                                        "LDevice/",
                                                                        m_sSourceNSPrefix, 
                                                                        "LN0/",
                                                                        m_sSourceNSPrefix, 
                                                                        "ReportControl[@datSet='{0}']"};
                                
                                    sXPath = String.Format(String.Concat(saXPathElements), sDataSetName);

                                    // The first source ReportControl bound to this data set name
                                    // is taken. If the source has none, nothing is inserted.
                                    elSourceElement = 
                                     (XmlElement)aSourceSCL.SelectSingleNode(sXPath,
                                                                             m_SourceNamespaceManager);
                                
                                    //INSERT SUITABLE ENTRY
                                    //
                                    if (elSourceElement != null)
                                    {
                                        // The reference element is looked up by the name DOI, so
                                        // the ReportControl goes ahead of LN0's DOIs, or at the
                                        // end when there are none.
                                        elTargetElement = (XmlElement)XmlUtils.GetElement(ref elLN0, 
                                                                                          ref saLNodeElements, 
                                                                                          ref m_TargetNamespaceManager,
                                                                                          ref m_sTargetNSPrefix);
                                        
                                        // The ReportControl is imported whole, with all its
                                        // children, into the target.
                                        elLN0.InsertBefore(aTargetSCL.ImportNode(elSourceElement, true), 
                                                           elTargetElement);
                                    }
                                }
                            }
                        }
                        else if (aSourceSCL.SelectSingleNode(String.Format(String.Join("", saXPathElements, 0, 15), i).TrimEnd('/'), 
                                                             m_SourceNamespaceManager) == null)
                        {
                            // Only when the source has no DataSet[i] are there no more data sets to
                            // search; a data set without this LN's FCDAs is passed over.
                            break;
                        }

                        // For example, take a source LN0 with DataSets A, B and C where only B
                        // lists this LN. At i=1 nothing matches but A exists. At i=2 B's FCDAs are
                        // copied. At i=3 nothing matches. At i=4 there is no DataSet, so the
                        // else-if breaks. That check joins the first 15 path parts, which end at
                        // "DataSet[{0}]/", and trims the slash.
                        i++;
                    }
                }
            }

            return bReturn;
        }

        internal bool SetValidationAttributes(ref XmlDocument dSCLDocument, 
                                              string sSchemaLocation)
        {
            bool bReturn = false;

            // Returns false when the document or its root is missing. Otherwise the three
            // attributes are written on the root, replacing earlier values with the same name.
            if (dSCLDocument != null && dSCLDocument.DocumentElement != null)
            {
                // These are stored as plain attributes on the root element. Setting them does not
                // change the namespace of elements that already exist in the DOM.
                dSCLDocument.DocumentElement.SetAttribute("xmlns", 
                                                          "http://www.iec.ch/61850/2003/SCL");

                dSCLDocument.DocumentElement.SetAttribute("xmlns:xsi", 
                                                          "http://www.w3.org/2001/XMLSchema-instance");

                // The three-argument SetAttribute places schemaLocation in the XMLSchema-instance
                // namespace. No separator is added before "SCL.xsd", so "schemas/" yields
                // "schemas/SCL.xsd" while "schemas" yields "schemasSCL.xsd".
                dSCLDocument.DocumentElement.SetAttribute("schemaLocation", "http://www.w3.org/2001/XMLSchema-instance", 
                                                          "http://www.iec.ch/61850/2003/SCL " + sSchemaLocation + "SCL.xsd");

                bReturn = true;
            }
            
            return bReturn;
        }
        internal bool SetHeaderAndIEDAttribute(ref XmlDocument dSCLDocument,
                                               string sHeaderId, 
                                               string sIEDName, 
                                               string sIEDType,
                                               string sIEDConfigVersion)
        {
            bool bReturn = false;
            XmlElement elHeader = null;
            XmlElement elIED = null;
            string sXPath;

            // This method does not call SetNamespaceManager, so the target prefix and manager set
            // by an earlier call must fit this document. It returns true whenever a root exists,
            // even if neither a Header nor an IED was found.
            if (dSCLDocument != null && dSCLDocument.DocumentElement != null)
            {
                string[] saHeader = {   "/",
                                        m_sTargetNSPrefix,
                                        "SCL",
                                        "/",
                                        m_sTargetNSPrefix,
                                        "Header"};
                
                sXPath = String.Concat(saHeader);

                // Only the first Header directly under SCL is edited, and its id is overwritten
                // with sHeaderId.
                elHeader = (XmlElement)dSCLDocument.SelectSingleNode(sXPath, 
                                                                     m_TargetNamespaceManager);        

                if (elHeader != null)
                {
                    elHeader.SetAttribute("id", 
                                          sHeaderId);
                }

                string[] saIED = {  "/",
                                    m_sTargetNSPrefix,
                                    "SCL",
                                    "/",
                                    m_sTargetNSPrefix,
                                    "IED"};
                
                sXPath = String.Concat(saIED);
                
                // Only the first IED directly under SCL is edited. Its name, type and
                // configVersion are replaced by the given strings.
                elIED = (XmlElement)dSCLDocument.SelectSingleNode(sXPath, 
                                                                  m_TargetNamespaceManager);        
                
                if (elIED != null)
                {
                    elIED.SetAttribute("name", 
                                       sIEDName);
                    elIED.SetAttribute("type", 
                                       sIEDType);
                    elIED.SetAttribute("configVersion", 
                                       sIEDConfigVersion);
                }
                
                bReturn = true;
            }
            return bReturn;
        }
        internal bool SetLLN0DOIs(ref XmlDocument aTargetSCL,
                                  ref XmlNodeList nlLLN0DOIs)
        {
            bool bReturn = false;

            string sXPath = null;
            XmlElement elTargetLN0 = null;
            XmlElement elTargetLN0ToBeInserted = null;
            string[] saLN0Elements = {"DOI"};
            IEnumerator ienumLLN0;

            // Uses the target prefix and manager as they stand, without calling
            // SetNamespaceManager. The DOIs go into the first LN0 under the
            // SCL/IED/AccessPoint/Server/LDevice path.
            if (aTargetSCL != null && nlLLN0DOIs != null)
            {
                string[] saLLN0Elements = new string[13] {  "/",
                                                            m_sTargetNSPrefix, 
                                                            "SCL/",
                                                            m_sTargetNSPrefix, 
                                                            "IED/",
                                                            m_sTargetNSPrefix, 
                                                            "AccessPoint/",
                                                            m_sTargetNSPrefix, 
                                                            "Server/",
                                                            m_sTargetNSPrefix, 
                                                            "LDevice/",
                                                            m_sTargetNSPrefix, 
                                                            "LN0"};
                    
                sXPath = String.Concat(saLLN0Elements);

                // Find the correct element in target file
                elTargetLN0 = (XmlElement)aTargetSCL.SelectSingleNode(sXPath,  
                                                                      m_TargetNamespaceManager);

                if (elTargetLN0 != null)
                {
                    // Insert the DOIs before the first DOI of the target LN0
                    elTargetLN0ToBeInserted = (XmlElement)XmlUtils.GetElement(ref elTargetLN0, 
                                                                              ref saLN0Elements, 
                                                                              ref m_TargetNamespaceManager,
                                                                              ref m_sTargetNSPrefix);

                    // Every DOI is imported and inserted before the same reference node, so the
                    // list keeps its order. When LN0 has no DOI the reference is null and they are
                    // appended.
                    ienumLLN0 = nlLLN0DOIs.GetEnumerator();
                    ienumLLN0.Reset();

                    while (ienumLLN0.MoveNext())
                    {
                        XmlElement elSource = (XmlElement)ienumLLN0.Current;

                        if (elSource != null)
                        {                  
                            elTargetLN0.InsertBefore(aTargetSCL.ImportNode(elSource, 
                                                                           true), 
                                                     elTargetLN0ToBeInserted);
                        }
                    }

                    // True only when an LN0 was found. An empty list still returns true with
                    // nothing inserted.
                    bReturn = true;
                }        
            }

            return bReturn;
        }
        internal bool SetLNDOs(ref XmlDocument aTargetSCL, 
                               ref XmlNodeList nlLNDOs, 
                               bool bLLN0)
        {
            bool bReturn = false;
            
            XmlElement elTargetLNodeType = null;

            XmlNodeList nlTargetLNodeType = null;

            string sXPath = null;
            XmlElement elTargetToBeInserted = null;
            IEnumerator ienumLNDOs = null;
            string[] saLNDOs = {"DO"};
            IEnumerator ienumLNodes;



            if (aTargetSCL != null && nlLNDOs != null)
            {
                // bLLN0 selects the LNodeTypes. True builds "LNodeType[@lnClass  =  'LLN0']";
                // false builds the != form for every other class. An LNodeType with no lnClass
                // attribute matches neither, because both comparisons with a missing attribute are
                // false in XPath.
                string[] saLNDOIs = new string[9] {  "/",
                                                        m_sTargetNSPrefix,
                                                        "SCL/",
                                                        m_sTargetNSPrefix,
                                                        "DataTypeTemplates/",
                                                        m_sTargetNSPrefix,
                                                        "LNodeType[@lnClass ",
                                                        bLLN0 ? " = " : " != ",
                                                        "'LLN0']" };

                sXPath = String.Concat(saLNDOIs);

                nlTargetLNodeType = aTargetSCL.SelectNodes(sXPath, 
                                                           m_TargetNamespaceManager);

                ienumLNDOs = nlTargetLNodeType.GetEnumerator();
                ienumLNDOs.Reset();
                 
                while (ienumLNDOs.MoveNext())
                {
                    elTargetLNodeType = (XmlElement)ienumLNDOs.Current;

                    if (elTargetLNodeType != null)
                    {                  
                        // The insertion point is looked up by the name DO in each LNodeType. The
                        // supplied DOs are imported afresh for every type, so each selected
                        // LNodeType gets its own copies.
                        elTargetToBeInserted = (XmlElement)XmlUtils.GetElement(ref elTargetLNodeType, 
                                                                              ref saLNDOs, 
                                                                              ref m_TargetNamespaceManager,
                                                                              ref m_sTargetNSPrefix);
                    
                        ienumLNodes = nlLNDOs.GetEnumerator();
                        ienumLNodes.Reset();
                    
                        while (ienumLNodes.MoveNext())
                        {
                            XmlElement elSource = (XmlElement)ienumLNodes.Current;

                            if (elSource != null)
                            {
                                // Each copy goes before the same reference node, so the supplied
                                // DOs keep list order. They are appended when the type has no DO.
                                elTargetLNodeType.InsertBefore(aTargetSCL.ImportNode(elSource, 
                                                                                     true),
                                                               elTargetToBeInserted);
                            }
                        }
                        // Set inside the loop, so the method returns true only when at least one
                        // LNodeType matched.
                        bReturn = true;
                    }
                }
            }        
            
            return bReturn;
        }
        internal bool SetLLN0FCDAs(ref XmlDocument aTargetSCL, ref XmlNodeList nlLLN0FCDAs)
        {
            bool bReturn = false;
            string sXPath = null;
            XmlElement elTargetLN0 = null;
            XmlElement elTargetDataSet = null;

            string[] saLN0Elements = {  "DataSet", 
                                                "ReportControl", 
                                                "DOI"};
            IEnumerator ienumLLN0 = null;

            if (aTargetSCL != null && nlLLN0FCDAs != null)
            {

                string[] saLLN0Elements = new string[13] {  "/", 
                                                            m_sTargetNSPrefix, 
                                                            "SCL/", 
                                                            m_sTargetNSPrefix, 
                                                            "IED/",
                                                            m_sTargetNSPrefix, 
                                                            "AccessPoint/", 
                                                            m_sTargetNSPrefix, 
                                                            "Server/", 
                                                            m_sTargetNSPrefix, 
                                                            "LDevice/",
                                                            m_sTargetNSPrefix, 
                                                            "LN0"};
                    
                sXPath = String.Concat(saLLN0Elements);

                elTargetLN0 = (XmlElement)aTargetSCL.SelectSingleNode(sXPath,  
                                                                      m_TargetNamespaceManager);

                if (elTargetLN0 != null)
                {
                    // Only an existing DataSet named StatUrg is filled. This method never creates
                    // it and returns false when it is absent.
                    sXPath = m_sTargetNSPrefix + "DataSet[@name='StatUrg']";
                                                
                    elTargetDataSet = (XmlElement)elTargetLN0.SelectSingleNode(sXPath,  
                                                                               m_TargetNamespaceManager);

                    if (elTargetDataSet != null)
                    {
                        ienumLLN0 = nlLLN0FCDAs.GetEnumerator();
                        ienumLLN0.Reset();

                        while (ienumLLN0.MoveNext())
                        {
                            XmlElement elSource = (XmlElement)ienumLLN0.Current;

                            if (elSource != null)
                            {                  
                                // FCDAs are appended after the DataSet's current members, in list
                                // order.
                                elTargetDataSet.AppendChild(aTargetSCL.ImportNode(elSource, 
                                                                                  true));
                            }
                        }
                    
                        bReturn = true;
                    }         
                }
            }
            
            return bReturn;
        }

        internal bool SetLLN0FCDAs_StatIed(ref XmlDocument aTargetSCL, ref XmlNodeList nlLLN0FCDAs_StatIed)
        {
            bool bReturn = false;
            string sXPath = null;
            XmlElement elTargetLN0 = null;
            XmlElement elTargetDataSet = null;
            XmlElement elTargetDataSetToBeInserted = null;
            XmlElement elTargetFCDAToBeInserted = null;

            string[] saLN0Elements = {  "DataSet", 
                                                "ReportControl", 
                                                "DOI"};
            IEnumerator ienumLLN0 = null;

            // An empty or null list returns false before anything is created, so no empty StatIed
            // DataSet is ever added.
            if (aTargetSCL != null && nlLLN0FCDAs_StatIed != null && nlLLN0FCDAs_StatIed.Count > 0)
            {

                string[] saLLN0Elements = new string[13] {  "/",
                                                            m_sTargetNSPrefix, 
                                                            "SCL/", 
                                                            m_sTargetNSPrefix, 
                                                            "IED/",
                                                            m_sTargetNSPrefix, 
                                                            "AccessPoint/", 
                                                            m_sTargetNSPrefix, 
                                                            "Server/", 
                                                            m_sTargetNSPrefix, 
                                                            "LDevice/",
                                                            m_sTargetNSPrefix, 
                                                            "LN0"};
                    
                sXPath = String.Concat(saLLN0Elements);

                elTargetLN0 = (XmlElement)aTargetSCL.SelectSingleNode(sXPath,  
                                                                      m_TargetNamespaceManager);

                if (elTargetLN0 != null)
                {
                    sXPath = m_sTargetNSPrefix + "DataSet[@name='StatIed']";
                                                
                    elTargetDataSet = (XmlElement)elTargetLN0.SelectSingleNode(sXPath,  
                                                                               m_TargetNamespaceManager);

                    // When LN0 has no StatIed DataSet, one is created in m_sTargetNameSpaceURI.
                    if (elTargetDataSet == null)
                    {
                        elTargetDataSet = aTargetSCL.CreateElement("DataSet",
                                                                        m_sTargetNameSpaceURI);
                        elTargetDataSet.SetAttribute("name", "StatIed");

                        // The new DataSet goes before the reference found among DataSet,
                        // ReportControl and DOI. That puts it ahead of those elements, or at the
                        // end of LN0 when none exist.
                        elTargetDataSetToBeInserted = (XmlElement)XmlUtils.GetElement(ref elTargetLN0, 
                                                                                      ref saLN0Elements, 
                                                                                      ref m_TargetNamespaceManager,
                                                                                      ref m_sTargetNSPrefix);
                        elTargetLN0.InsertBefore(elTargetDataSet, 
                                                 elTargetDataSetToBeInserted);

                    }

                    if (elTargetDataSet != null)
                    {
                        ienumLLN0 = nlLLN0FCDAs_StatIed.GetEnumerator();
                        ienumLLN0.Reset();

                        while (ienumLLN0.MoveNext())
                        {
                            XmlElement elSource = (XmlElement)ienumLLN0.Current;

                            if (elSource != null)
                            {                  
                                // FCDAs are appended after any that the StatIed DataSet already
                                // holds, in list order.
                                elTargetDataSet.AppendChild(aTargetSCL.ImportNode(elSource, 
                                                                                  true));
                            }
                        }
                    
                        bReturn = true;
                    }         
                }
            }
            
            return bReturn;
        }
        internal bool SetDOTypesAndEnumTypes(ref XmlDocument aTargetSCL, 
                                             ref XmlNodeList nlDOTypesAndEnums)
        {
            bool bReturn = false, bDEL_simple = false, bDEL_limit = false, bWYE_simple = false;
            string sResultString = null;
            string sXPath = null;
            XmlElement elTargetDataTypeTemplates = null;
            XmlElement elTargetDOType;
            XmlElement elTempDOnode = null;
            IEnumerator ienumDOandEnum;

            if (aTargetSCL != null && nlDOTypesAndEnums != null)
            {
                string[] saDataTypeTemplates = new string[5] {  "/",
                                                                m_sTargetNSPrefix, 
                                                                "SCL/",
                                                                m_sTargetNSPrefix, 
                                                                "DataTypeTemplates"};
                sXPath = String.Concat(saDataTypeTemplates);

                elTargetDataTypeTemplates = (XmlElement)aTargetSCL.SelectSingleNode(sXPath,  
                                                                                    m_TargetNamespaceManager);

                if (elTargetDataTypeTemplates != null)
                {
                    // These three lookups record whether any LNodeType in the target has a DO
                    // typed DEL_simple, DEL_limit or WYE_simple. The flags decide below whether
                    // the definitions with those ids are copied.
                    sXPath = m_sTargetNSPrefix + 
                             "LNodeType/" + 
                             m_sTargetNSPrefix + 
                             "DO[@type='DEL_simple']";

                    elTempDOnode = (XmlElement)elTargetDataTypeTemplates.SelectSingleNode(sXPath,  
                                                                                 m_TargetNamespaceManager);

                    if (elTempDOnode != null)
                    {
                        bDEL_simple = true;
                    }

                    sXPath = m_sTargetNSPrefix + 
                             "LNodeType/" + 
                             m_sTargetNSPrefix + 
                             "DO[@type='DEL_limit']";

                    elTempDOnode = (XmlElement)elTargetDataTypeTemplates.SelectSingleNode(sXPath,  
                                                                                 m_TargetNamespaceManager);

                    if (elTempDOnode != null)
                    {
                        bDEL_limit = true;
                    }

                    sXPath = m_sTargetNSPrefix + 
                             "LNodeType/" + 
                             m_sTargetNSPrefix + 
                             "DO[@type='WYE_simple']";

                    elTempDOnode = (XmlElement)elTargetDataTypeTemplates.SelectSingleNode(sXPath,  
                                                                                 m_TargetNamespaceManager);

                    if (elTempDOnode != null)
                    {
                        bWYE_simple = true;
                    }
                    // No id check against the target is made here, so every item that passes the
                    // filter below is added, even if the same id is already in DataTypeTemplates.
                    ienumDOandEnum = nlDOTypesAndEnums.GetEnumerator();
                    ienumDOandEnum.Reset();
                    
                    while (ienumDOandEnum.MoveNext())
                    {
                        elTargetDOType = (XmlElement)ienumDOandEnum.Current;

                        if (elTargetDOType != null)
                        {
                            // A DOType goes before the first DAType or EnumType and a DAType before the
                            // first EnumType, the order the schema asks for. EnumTypes are appended.
                            string[] saNextTypes = elTargetDOType.LocalName == "DOType" ? new string[] {"DAType", "EnumType"} :
                                                   elTargetDOType.LocalName == "DAType" ? new string[] {"EnumType"} : new string[0];
                            // The reference is looked up per item because the name list depends on
                            // the item's element name, which keeps DOTypes before DATypes and
                            // DATypes before EnumTypes.
                            XmlElement elNextType = XmlUtils.GetElement(ref elTargetDataTypeTemplates, ref saNextTypes, ref m_TargetNamespaceManager, ref m_sTargetNSPrefix);

                            // When both DEL_simple and WYE_simple are in use, every item is
                            // copied, DEL_limit included, and bDEL_limit is not consulted.
                            if (bDEL_simple == true && bWYE_simple == true)
                            {
                                elTargetDataTypeTemplates.InsertBefore(aTargetSCL.ImportNode(elTargetDOType, 
                                                                                     true), elNextType);
                            }
                            else
                            {
                                sResultString = elTargetDOType.GetAttribute("id");

                                // Otherwise the three listed ids are copied only when their flag
                                // is set, and any other id is always copied. For example, with
                                // only DEL_simple in use, the list DEL_simple, WYE_simple,
                                // DEL_limit, Foo copies DEL_simple and Foo.
                                if (sResultString.CompareTo("DEL_simple") == 0 ||
                                   sResultString.CompareTo("WYE_simple") == 0 ||
                                   sResultString.CompareTo("DEL_limit") == 0)
                                {
                                    if (bDEL_simple == true && 
                                        sResultString.CompareTo("DEL_simple") == 0)
                                    {
                                        elTargetDataTypeTemplates.InsertBefore(aTargetSCL.ImportNode(elTargetDOType, 
                                                                                             true), elNextType);
                                    }
                                    else if (bWYE_simple == true && 
                                        sResultString.CompareTo("WYE_simple") == 0)
                                    {
                                        elTargetDataTypeTemplates.InsertBefore(aTargetSCL.ImportNode(elTargetDOType, 
                                                                                             true), elNextType);                    
                                    }
                                    else if (bDEL_limit == true && 
                                        sResultString.CompareTo("DEL_limit") == 0)
                                    {
                                        elTargetDataTypeTemplates.InsertBefore(aTargetSCL.ImportNode(elTargetDOType, 
                                                                                             true), elNextType);                    
                                    }
                                }
                                else
                                {
                                    elTargetDataTypeTemplates.InsertBefore(aTargetSCL.ImportNode(elTargetDOType, 
                                                                                                true), elNextType);
                                }
                            }
                        }
                    }
                    // Returns true whenever DataTypeTemplates exists, even if every item was
                    // filtered out.
                    bReturn = true;
                }
            }

            return bReturn;
        }
        internal bool SetReportControls(ref XmlDocument aTargetSCL, 
                                        ref Hashtable hReportControls)
        {
            bool bReturn = false;
            bool bFound = false;

            string sResultString = null;
            string sDataSetName = null;
            string sXPath = null;
            XmlElement elTargetLN0 = null;
            XmlElement elSourceReportControl = null;
            XmlElement elOldReportControl = null;
            XmlElement elTargetReportControl = null;
            XmlElement elInsertBeforeElement = null;
            XmlNodeList nlTargetDataSets = null;
            XmlNodeList nlReportControls = null;

            string[] saLN0Elements = {"DOI"};
            IEnumerator dataSetIenum;
            IEnumerator reportControlIenum;

            if (aTargetSCL != null && hReportControls != null)
            {

                string[] saLLN0Elements = new string[13] {  "/",
                                                            m_sTargetNSPrefix, 
                                                            "SCL/", 
                                                            m_sTargetNSPrefix, 
                                                            "IED/",
                                                            m_sTargetNSPrefix, 
                                                            "AccessPoint/", 
                                                            m_sTargetNSPrefix, 
                                                            "Server/", 
                                                            m_sTargetNSPrefix, 
                                                            "LDevice/",
                                                            m_sTargetNSPrefix, 
                                                            "LN0"};
                    
                sXPath = String.Concat(saLLN0Elements);

                // Find the correct element in target file
                elTargetLN0 = (XmlElement)aTargetSCL.SelectSingleNode(sXPath,  
                                                                      m_TargetNamespaceManager);

                if (elTargetLN0 != null)
                {
                    sXPath = m_sTargetNSPrefix + "DataSet";

                    // The DataSets and ReportControls of LN0 are read before any insertion. The
                    // ReportControl list is the one searched for an existing binding.
                    nlTargetDataSets = elTargetLN0.SelectNodes(sXPath,
                                                               m_TargetNamespaceManager);

                    sXPath = m_sTargetNSPrefix + "ReportControl";

                    nlReportControls = elTargetLN0.SelectNodes(sXPath,
                                                               m_TargetNamespaceManager);
                }

                if (elTargetLN0 != null && nlTargetDataSets != null && nlReportControls != null)
                {
                    // New ReportControls go before the reference found by the name DOI, which puts
                    // them ahead of LN0's DOIs.
                    elInsertBeforeElement = (XmlElement)XmlUtils.GetElement(ref elTargetLN0, 
                                                                            ref saLN0Elements, 
                                                                            ref m_TargetNamespaceManager,
                                                                            ref m_sTargetNSPrefix);

                    dataSetIenum = nlTargetDataSets.GetEnumerator();
                    dataSetIenum.Reset();

                    while (dataSetIenum.MoveNext())
                    {
                        bFound = false;
                        // elTargetReportControl holds each DataSet here, and its name is the key
                        // looked up in hReportControls.
                        elTargetReportControl = (XmlElement)dataSetIenum.Current;

                        if (elTargetReportControl != null)
                        {
                            sDataSetName = elTargetReportControl.GetAttribute("name");

                            // An entry is used only when LN0 has a DataSet with that name and no
                            // ReportControl in LN0 has a matching datSet. With DataSets A and B,
                            // keys B and C, and an existing ReportControl for A, only B's entry is
                            // inserted; C is ignored.
                            if (hReportControls.ContainsKey(sDataSetName) == true)
                            {
                                if (nlReportControls.Count != 0)
                                {
                                    reportControlIenum = nlReportControls.GetEnumerator();
                                    reportControlIenum.Reset();
                                    while (reportControlIenum.MoveNext())
                                    {
                                        elOldReportControl = (XmlElement)reportControlIenum.Current;
                                        if (elOldReportControl != null)
                                        {
                                            sResultString = elOldReportControl.GetAttribute("datSet");
                                            if (sResultString.CompareTo(sDataSetName) == 0)
                                            {
                                                bFound = true;
                                            }
                                        }
                                    }
                                }

                                if (bFound == false)
                                {
                            
                                    // The hashtable value must be an XmlElement because of the
                                    // cast. It is imported deep, so the element stored in the
                                    // table stays where it is.
                                    elTargetLN0.InsertBefore(aTargetSCL.ImportNode((XmlElement)hReportControls[sDataSetName], 
                                                                                   true),
                                                             elInsertBeforeElement);
                                }
                            }
                        }
                    }

                    // Returns true once LN0 was found, whether or not any ReportControl was added.
                    bReturn = true;
                }        
            }

            return bReturn;
        }


        /// <summary>
        /// Sets language support for SCL.
        /// </summary>
        /// <param name="dSCLDocument">target XML document</param>
        /// <returns>System.Boolean</returns>
        internal bool SetLanguageSupport(ref XmlDocument dSCLDocument)
        {
            bool bReturn = false;
            string sLNXPath = null;
            XmlNodeList nlLNs;
            XmlElement elLN = null;
            XmlElement elLNDOI = null;
            XmlElement elIED = null;
            string sStationType = null;
            string sIEDType = null;
            IEnumerator ienums;
        
            // Set namespace STRATEGY: use TargetNS manager always from now on
            if (dSCLDocument != null && dSCLDocument.DocumentElement != null)
            {
                // The target manager is set from this document, and every XPath below is built
                // from the target prefix.
                SetNamespaceManager(ref dSCLDocument, 2);
                
                // Select LN-nodes
                sLNXPath = 
                        string.Concat("//",
                                      m_sTargetNSPrefix,
                                      "LDevice/", 
                                      m_sTargetNSPrefix,
                                      "*[starts-with(name(),'LN')]");
                // Selects every child of any LDevice whose name() starts with "LN", so both LN0
                // and LN elements are visited. name() is the qualified name as written in the
                // document.
                nlLNs = dSCLDocument.SelectNodes(sLNXPath, m_TargetNamespaceManager);

                // Select DOI nodes
                string[] saLNDOITags = {    m_sTargetNSPrefix,
                                                "DOI[@name='Beh' or @name='Mod' or @name='Health' or @name='NamPlt']/", 
                                                m_sTargetNSPrefix, 
                                                "DAI[@name='d']/",
                                                m_sTargetNSPrefix,
                                                "Val"};
                // A relative path from each LN to the Val under DAI "d" of the Beh, Mod, Health
                // and NamPlt DOIs.
                sLNXPath = string.Concat(saLNDOITags);

                ienums = nlLNs.GetEnumerator();
                while (ienums.MoveNext())
                {
                    elLN = (XmlElement)ienums.Current;
                    //memorize lnType
                    sIEDType = elLN.GetAttribute("lnType");
                    XmlNodeList nlLNDOI = elLN.SelectNodes(sLNXPath, m_TargetNamespaceManager);
                    IEnumerator ienumdoi = nlLNDOI.GetEnumerator();
                    while (ienumdoi.MoveNext())
                    {
                        elLNDOI = (XmlElement)ienumdoi.Current;
                        if (elLNDOI.ParentNode != null)
                        {
                            // The Val's parent is the DAI and its grandparent is the DOI. elIED
                            // therefore holds the DOI, and sStationType holds its name in upper
                            // case, so Mod becomes MOD.
                            elIED = (XmlElement)elLNDOI.ParentNode.ParentNode;
                            sStationType = elIED.GetAttribute("name");
                            if (sStationType != null)
                                sStationType = sStationType.ToUpperInvariant();
                        }
                        // Each Val's text is replaced. lnType "XCBR_T1" with DOI Beh gives
                        // "XCBR_T1_BEH".
                        elLNDOI.InnerText = sIEDType + "_" + sStationType;
                    }
                }
                // Returns true whenever the document has a root, even if no Val was found.
                bReturn = true;
            }
            return bReturn;
        }

        /// <summary>
        /// Adds LN elements into an existing library file.
        /// </summary>
        /// <param name="dSCLDocument">an existing library file</param>
        /// <param name="nlLNs">a list of SCL LN elements</param>
        /// <returns></returns>
        internal bool AddLNs(ref XmlDocument dSCLDocument, ref XmlNodeList nlLNs)
        {
            bool bReturn = false;
            string sXPath = null;
            XmlElement elTargetElement = null;
            string[] saLDElements = null;
            
            // A null or empty list returns false without touching the document.
            if (dSCLDocument != null && nlLNs != null && nlLNs.Count > 0)
            {
                // Set target namespace ("scl")
                SetNamespaceManager(ref dSCLDocument, 2);
                sXPath = "//" + 
                         m_sTargetNSPrefix + 
                         "LDevice";
                
                XmlElement elLDevice;
                // Only the first LDevice found anywhere in the document receives the LNs.
                elLDevice = (XmlElement)dSCLDocument.SelectSingleNode(sXPath, 
                                                                      m_TargetNamespaceManager);
                if (elLDevice != null)
                {
                    saLDElements = new string[1] {  "LN" };
                    
                    // The reference element is looked up by the name LN inside the LDevice. With
                    // no LN present the result is null, and the new LNs are appended.
                    elTargetElement = (XmlElement)XmlUtils.GetElement(ref elLDevice,
                                                              ref saLDElements, 
                                                              ref m_TargetNamespaceManager,
                                                              ref m_sTargetNSPrefix);

                    XmlElement elNewLN = null;

                    IEnumerator ienums = nlLNs.GetEnumerator();
                    ienums.Reset();
                    while (ienums.MoveNext())
                    {
                        elNewLN = (XmlElement)ienums.Current;
                        elNewLN = (XmlElement)dSCLDocument.ImportNode(elNewLN,true);
                        // Each LN is imported before insertion, because a node owned by another
                        // document cannot be inserted directly. All of them go before the same
                        // reference, so they keep list order.
                        elLDevice.InsertBefore(elNewLN, elTargetElement);
                    }
               
                    bReturn = true;
                }
            }
            return bReturn;
        }

        /// <summary>
        /// Adds LNodeType elements into an existing library file.
        /// </summary>
        /// <param name="dSCLDocument">an existing library file</param>
        /// <param name="nlLNodeTypes">a list of SCL LN Type elements</param>
        /// <returns></returns>
        
        internal bool AddLNodeTypes(ref XmlDocument dSCLDocument, ref XmlNodeList nlLNodeTypes)
        {
            bool bReturn = false;
            string sXPath = null;
            XmlElement elTargetElement = null;
            XmlElement elNewLNodeType = null;

            string[] saDTTElements = null;
            
            // A null or empty list returns false without touching the document.
            if (dSCLDocument != null && nlLNodeTypes != null && nlLNodeTypes.Count > 0)
            {
                // Use targetnamespace library "scl"
                SetNamespaceManager(ref dSCLDocument, 2);
                sXPath = "//" + m_sTargetNSPrefix + "DataTypeTemplates";
                XmlElement elDataTypeTemplates;
                elDataTypeTemplates = (XmlElement)dSCLDocument.SelectSingleNode(sXPath, 
                                                                                m_TargetNamespaceManager);
                if (elDataTypeTemplates != null)
                {
                     saDTTElements = new string[1] {"LNodeType"};
                    
                     // The reference element is looked up by the name LNodeType inside the first
                     // DataTypeTemplates.
                     elTargetElement = (XmlElement)XmlUtils.GetElement(ref elDataTypeTemplates,
                                                                  ref saDTTElements, 
                                                                  ref m_TargetNamespaceManager,
                                                                  ref m_sTargetNSPrefix);

                    IEnumerator ienums = nlLNodeTypes.GetEnumerator();
                    ienums.Reset();
                    while (ienums.MoveNext())
                    {
                        elNewLNodeType = (XmlElement)ienums.Current;
                        elNewLNodeType = (XmlElement)dSCLDocument.ImportNode(elNewLNodeType, true);                        
                        // InsertAfter with a fixed reference reverses the list: A, B, C after
                        // reference R end up as R, C, B, A. With no LNodeType the reference is
                        // null, InsertAfter puts each node first in DataTypeTemplates, and the
                        // order is again C, B, A.
                        elDataTypeTemplates.InsertAfter(elNewLNodeType, elTargetElement);
                    }
                    
                    bReturn = true;
                }
            }
            return bReturn;
        }

        /// <summary>
        /// Adds a DAI element with the LN name space into the NamPlt DOIs of the RFUF logical nodes.
        /// </summary>
        /// <param name="dSCLDocument"></param>
        /// <returns></returns>
        internal bool AddDAIToNonStandardLNs(ref XmlDocument dSCLDocument)
        {
            bool bReturn = false;
            string sXPath = null;

            XmlNodeList nlNamPlates;
            IEnumerator ienum;
            // Set target namespace
            if (dSCLDocument != null)
            {
                SetNamespaceManager(ref dSCLDocument, 2);
                
                // Matches the NamPlt DOI of every LN with lnClass RFUF anywhere in the document.
                string[] saXPathParts = {   "//",
                                        m_sTargetNSPrefix,
                                        "LN[@lnClass='RFUF']/",
                                        m_sTargetNSPrefix,
                                        "DOI[@name='NamPlt']"};

                sXPath = String.Concat(saXPathParts);

                nlNamPlates = dSCLDocument.SelectNodes(sXPath, m_TargetNamespaceManager);

                if (nlNamPlates.Count > 0)
                {
                    ienum = nlNamPlates.GetEnumerator();

                    XmlElement elNewNodeLN0 = null;

                    while (ienum.MoveNext())
                    {
                        elNewNodeLN0 = (XmlElement)ienum.Current;
                        // The DAI is created in m_sTargetNameSpaceURI and appended as the last
                        // child of the DOI. No existing lnNs DAI is looked for, so a second call
                        // adds another one.
                        XmlElement elNewElement = dSCLDocument.CreateElement("DAI",
                                                                             m_sTargetNameSpaceURI);
                        elNewElement.SetAttribute("name",   
                                                  "lnNs");
                        elNewElement.SetAttribute("valKind", 
                                                  "Set");
                        elNewNodeLN0.AppendChild(elNewElement);

                        XmlElement elWrittenToNameplate = dSCLDocument.CreateElement("Val",
                                                                                     m_sTargetNameSpaceURI);
                        elWrittenToNameplate.InnerText = "DRAVEVIO";
                        // The Val element, holding a fixed text, becomes the only child of the new
                        // DAI.
                        elNewElement.AppendChild(elWrittenToNameplate);
                    }

                    // Set only when at least one RFUF NamPlt DOI was found.
                    bReturn = true;
                }
            }
            return bReturn;
        }


        /// <summary>
        /// Sets Physical Name of the LPHD logical node.
        /// </summary>
        /// <param name="dSCLDocument">an Xml document with SCL LN elements</param>
        /// <param name="sIEDType">IED type or name as string</param>
        /// <returns></returns>
        internal bool SetLPHDPhysicalName(ref XmlDocument dSCLDocument, 
                                          string sIEDType)
        {
            bool bReturn = false;
            string sXPath = null;
            XmlAttribute elPhysicalName;
            string sResultString;

            if (dSCLDocument != null)
            {
                SetNamespaceManager(ref dSCLDocument, 2);
                
                string[] saXPathParts = {   "//",
                                        m_sTargetNSPrefix,
                                        "LN[@lnClass='LPHD']/",
                                        m_sTargetNSPrefix,
                                        "DOI[@name='PhyNam']/",
                                        m_sTargetNSPrefix,
                                        "DAI/@sAddr"};

                sXPath = String.Concat(saXPathParts);

                // SelectSingleNode returns only the first match in document order, so at most one
                // sAddr attribute is edited.
                elPhysicalName = (XmlAttribute)dSCLDocument.SelectSingleNode(sXPath, 
                                                                             m_TargetNamespaceManager);
                
                if (elPhysicalName != null)
                {
                    sResultString = elPhysicalName.Value;
                    
                    // Every occurrence of "IED" in the sAddr is replaced with sIEDType. Only the
                    // first matching LPHD PhyNam is changed.
                    sResultString = sResultString.Replace(REPLACE_IED,sIEDType);

                    // For example, sAddr "IED/PhyNam" with sIEDType "T5" becomes "T5/PhyNam".
                    elPhysicalName.Value = sResultString;

                    // Returns false when the document has no LPHD PhyNam DAI with an sAddr.
                    bReturn = true;
                }
            }
            return bReturn;
        }
    #endregion
    }
}
