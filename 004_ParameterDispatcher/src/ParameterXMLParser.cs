/*
 * Looks up the "Group selection" menu link in a per-block XML file. A caller first sets the folder
 * with SetXMLPath. GetSettingGroupParameter then loads that block's file into the one shared
 * document, replacing what was loaded before, and queries it through the prefixes registered in
 * the constructor. A missing file or no match gives empty text.
 */
using System.Xml;
using System.Xml.XPath;
using System.Windows.Forms;

namespace ParameterDispatcher
{
    public class ParameterXMLParser
    {
        XmlDocument m_XMLDoc;
        /// <summary>
        /// Despite its name, this holds a folder; the block's file name is joined onto it.
        /// </summary>
        string m_XMLFilePath;
        XmlNamespaceManager m_namespaceManager;
        XPathNavigator m_XMLNavigator;

        public ParameterXMLParser()
        {
            m_XMLDoc = new XmlDocument();
            // With no resolver, loading does not fetch external resources such as DTDs named by
            // the file.
            m_XMLDoc.XmlResolver = null;
            m_XMLNavigator = m_XMLDoc.CreateNavigator();
            m_namespaceManager = new XmlNamespaceManager(m_XMLDoc.NameTable);
            // The query's commonSA prefix must be mapped here for SelectSingleNode to resolve it.
            m_namespaceManager.AddNamespace("df", "http://www.iec.ch/61850/2003/SCL");
            m_namespaceManager.AddNamespace("xsi", "http://www.w3.org/2001/XMLSchema-instance");
            m_namespaceManager.AddNamespace("commonSA", "commonSA.dravevio.com");
        }

        public void SetXMLPath(string xmlPath)
        {
            m_XMLFilePath = xmlPath;
        }

        public string GetSettingGroupParameter(string fbName)
        {
            try
            {
                // Only a missing file is turned into empty text; a missing folder, unreadable file
                // or malformed XML still throws to the caller. The file is the block name plus
                // ".xml" in the folder m_XMLFilePath.
                m_XMLDoc.Load(System.IO.Path.Combine(m_XMLFilePath, fbName + ".xml"));
            }
            catch (System.IO.FileNotFoundException)
            {
                return "";
            }

            // This picks the link attribute of the first commonSA Menu element named exactly
            // 'Group selection', so link="SG1" returns "SG1".
            string selectGroupXpath = "//commonSA:Menu[@name='Group selection']/@link";
            XmlNode MenuNode = null;
            string retStr = "";

            try
            {
                MenuNode = m_XMLDoc.SelectSingleNode(selectGroupXpath, m_namespaceManager);
                if (MenuNode != null)
                    retStr = MenuNode.Value;
            }
            catch (System.Xml.XPath.XPathException exc)
            {
                // An XPath error is shown to the user, and the method then returns empty text.
                MessageBox.Show(exc.Message);  
            }

            return retStr;
        }

    }
}
