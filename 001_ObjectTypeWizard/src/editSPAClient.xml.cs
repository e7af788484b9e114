/*
 * Reads the SPACOM module mapping file of a connectivity package and returns module lists, the
 * first rack's module types and rack names. Each lookup calls AccessFile to open a fresh
 * XmlTextReader on the same file. It then scans forward with nested Read loops keyed on element
 * names and node types, and closes the reader before returning. The constructor only computes the
 * file path; the file is first opened by the first lookup.
 */
using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Xsl;
using System.Xml.XPath;

using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Utility.Exceptions;

namespace ObjectTypeWizard
{
    public class WizardXML
    {
        private const string PATH_MODULE_MAPPINGS = "SPACOM_module_mappings.xml";

        /// <summary>
        /// Shared by all lookups, and AccessFile replaces it, so one lookup must finish reading
        /// before another starts on the same instance.
        /// </summary>
        private XmlTextReader xReader = null;
        private string path = String.Empty;

        internal WizardXML(string ConnectivityPackagePath)
        {
            try {
                // If the combine throws, for example on invalid path characters, path stays empty
                // and only a message is shown.
                path = Path.Combine(ConnectivityPackagePath, PATH_MODULE_MAPPINGS);
            }
            catch {
                MessageBox.Show(ObjectTypeWizardMain.resourceManager.GetString("operationWasCanceled") + "\n\n" + 
                                ObjectTypeWizardMain.resourceManager.GetString("noModuleMappings"), 
                                ObjectTypeWizardMain.resourceManager.GetString("import"), 
                                MessageBoxButtons.OK, 
                                MessageBoxIcon.Error);
            }
        }

        public Hashtable GetModulesFromXML()
        {
            Hashtable moduleList = new Hashtable();
            // Seeds an entry with an empty key and an empty value, so the table has one entry even
            // when the file lists no modules.
            moduleList.Add(String.Empty, String.Empty);
            Hashtable h = new Hashtable();
            AccessFile();
            while( xReader.Read() )
            {
                // The NodeType check keeps a closing tag from being taken as the start of a new
                // terminal.
                if (xReader.LocalName.Equals("terminal") && xReader.NodeType != XmlNodeType.EndElement )
                {
                    // Steps past the terminal start tag so the inner loop begins inside it.
                    xReader.Read();
                    while ( !(xReader.LocalName.Equals("terminal") && xReader.NodeType == XmlNodeType.EndElement))
                    {
                        if (xReader.LocalName.Equals("module") && xReader.NodeType != XmlNodeType.EndElement)
                        {
                            string moduleDescription = xReader.GetAttribute("description");
                            // ReadInnerXml moves the reader past the module element, which is why
                            // this branch does not call Read. Example: a module with description
                            // "Relay" and text "SPCJ" adds key SPCJ with value Relay.
                            string moduleName = xReader.ReadInnerXml().ToString();
                            // Hashtable.Add throws on a duplicate key, so a module name listed
                            // under several terminals keeps the description of its first
                            // occurrence.
                            if( !moduleList.Contains(moduleName) )
                                moduleList.Add(moduleName, moduleDescription);
                        }
                        else
                            xReader.Read();
                    }
                }
            }
                
            xReader.Close();
            return moduleList;
        }

        public ArrayList GetModulesFromXML(string type)
        {
            ArrayList list = new ArrayList();            
            AccessFile();
            
            while( xReader.Read() )
            {

                if ( xReader.LocalName.Equals("terminal") && xReader.NodeType != XmlNodeType.EndElement )
                {
                    // Matching against type is exact and case-sensitive.
                    if ( xReader.GetAttribute("name").Equals( type ) )
                    {
                        xReader.Read();
                        while ( !(xReader.LocalName.Equals("terminal") && xReader.NodeType == XmlNodeType.EndElement))
                        {
                            if (xReader.LocalName.Equals("module") && xReader.NodeType != XmlNodeType.EndElement)
                            {
                                // Duplicates are kept and the order follows the file.
                                list.Add( xReader.ReadInnerXml() );
                            }
                            else
                                xReader.Read();
                        }
                        // Stops after the first terminal with that name; later terminals of the
                        // same name are not read.
                        break;
                    }
                }
            }            
            xReader.Close();
            return list;
        }


        public Hashtable GetTypesFromXML()
        {
            Hashtable channels = new Hashtable();
            AccessFile();
            while( xReader.Read() )
            {
                if (xReader.LocalName.Equals("rack") && xReader.NodeType != XmlNodeType.EndElement )
                {
                    xReader.Read();
                    
                    while ( !(xReader.LocalName.Equals("rack") && xReader.NodeType == XmlNodeType.EndElement))
                    {
                        if (xReader.LocalName.Equals("module") && xReader.NodeType != XmlNodeType.EndElement)
                        {
                            string type = xReader.GetAttribute("description");
                            string spacoMtype = xReader.ReadInnerXml().ToString();
                            // Here the module text is the key and its description the value; the
                            // first description seen wins.
                            if (!channels.Contains(spacoMtype))
                                channels.Add(spacoMtype, type);
                        }
                        else
                            xReader.Read();
                    }
                    // Only the first rack element is read.
                    break;
                }
            }
                
            xReader.Close();
            return channels;
        }

        internal ArrayList GetRackNames()
        {
            ArrayList rackNames = new ArrayList();            
            AccessFile();

            while (xReader.Read())
            {

                if (xReader.LocalName.Equals("racks") && xReader.NodeType != XmlNodeType.EndElement)
                {
                    xReader.Read();
                    while (!(xReader.LocalName.Equals("racks") && xReader.NodeType == XmlNodeType.EndElement))
                    {
                        if (xReader.LocalName.Equals("spacomrack") && xReader.NodeType != XmlNodeType.EndElement)
                        {
                            // A spacomrack without a name attribute adds null.
                            rackNames.Add(xReader.GetAttribute("name"));
                            // GetAttribute does not move the reader, so both branches advance one
                            // node.
                            xReader.Read();
                        }
                        else
                            xReader.Read();
                    }
                    break;
                }
            }
            xReader.Close();
            return rackNames;
        }

        private void AccessFile()
        {            
            lock (this)
            {
                // A reader left open by a call that threw is closed before the field is reused.
                if (xReader != null)
                    xReader.Close();
                // The lock covers only this swap; the scans in the callers run outside it.
                xReader = new XmlTextReader(path);
                // No resolver: external DTDs or entities referenced by the file are not fetched.
                xReader.XmlResolver = null;
            }
        }
    }
}
