/*
 * Builds an SCL XML document for one device from a set of function files and a mandatory elements
 * file. CreateSCLFile derives the mandatory file path from the first application path and loads it
 * through MandatoryPart. It then merges every SCL-rooted system and application file through
 * StandardPart and applies the mandatory lists to the merged result. Application files that were
 * not SCL files and whose root name contains SAObjects go through PrivatePart, followed by the
 * mandatory Private elements. SubstationPart then adds the Substation section. The four part
 * objects are created once per generator and reused by every call, and StandardPart is reset at
 * the start of each merge.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Collections;

namespace SCLFileGenerator
{
	/// <summary>
	/// Summary description for SCLFileGenerator.
	/// </summary>
	public class SCLFileGenerator
	{
		private PrivatePart				        m_PrivatePart		    = null;
		private StandardPart	                m_StandardPart	        = null;
		private SubstationPart	                m_SubstationPart        = null;
        private MandatoryPart                   m_MandatoryPart         = null;
        /// <summary>
        /// Full path of the mandatory elements file computed by the last CreateSCLFile call; it
        /// stays set after the call returns.
        /// </summary>
        private string                          m_sMandatoryPath        = null;


		#region Constructor

		public SCLFileGenerator()
		{
			m_PrivatePart        = new PrivatePart();
			m_StandardPart 	     = new StandardPart();
			m_SubstationPart     = new SubstationPart();
            m_MandatoryPart      = new MandatoryPart();
		}

		#endregion

		#region Methods

        /// <summary>
        /// All building happens only when the first application path is non-null. Otherwise the
        /// returned document holds just the XML declaration, because InsertBefore with a null
        /// reference node appends to the empty document. On the building path,
        /// aSystemFunctionFilePaths must be non-null, since its Length is read.
        /// </summary>
        public XmlDocument
        CreateSCLFile(
            string[]    aApplicationFunctionFilePaths, 
            string[]    aSystemFunctionFilePaths,
            string      sHeaderId,
            string      sIEDName,
            string      sIEDType,
            string      sIEDConfigVersion,
            string      sSchemaLocation,
            string      sPCMObjectTypeName,
            string      sPCMObjectTypeParentName,
            string      sPCMParentName,
            bool        bMenusEnabled,
            bool        bParametersEnabled,
            int         moduleCount)
        {
            XmlDocument						    dMaster						= new XmlDocument();
            XmlDocument						    dTemp						= new XmlDocument();
            string							    sTempDocPath				= null;
            // Names returned by AddStandardPart for application files and by AddPrivatePart; they
            // are later written as function descriptions.
            ArrayList						    aSACOModuleNames			= new ArrayList();
            // Indices of application files that loaded as SCL documents; the private pass skips
            // these indices, so no file is handled by both passes.
            ArrayList						    aSACOModuleNames2				= new ArrayList();
            // Names returned by AddStandardPart for system function files.
            ArrayList						    aDataTypeTemplatesRefs		= new ArrayList();
            XmlNodeList				            llnodethings_DOI		    = null;
            XmlNodeList				            lnodethings_DOI		        = null;
            XmlNodeList				            llnodethings_DO		        = null;
            XmlNodeList				            lnodethings_DO		        = null;
            XmlNodeList				            llnodethings_FCDAs          = null;
            XmlNodeList				            llnodethings_FCDAs_StatIed  = null;
            XmlNodeList				            aDOTypesAndEnums			= null;
            XmlNodeList				            aLNs						= null;
            XmlNodeList				            aLNodeTypes					= null;
            Hashtable				            hReportControls				= null;
            char[]							    separator;
            string[]					            arrParts;
            string							    sFileNameTemp				= "";

            //The last \ is mandatory
            if (sSchemaLocation != null 
                && sSchemaLocation != "")
            {
                // The string is known to be non-empty here. Example: C:\Schemas becomes
                // C:\Schemas\ when the separator is a backslash.
                if (sSchemaLocation[sSchemaLocation.Length-1] != Path.DirectorySeparatorChar)
                {
                    sSchemaLocation = sSchemaLocation + Path.DirectorySeparatorChar;
                }
            }

            //Seek mandatory elements file
            if (aApplicationFunctionFilePaths != null
                && aApplicationFunctionFilePaths.Length > 0
                && aApplicationFunctionFilePaths[0] != null)
            {
                separator                       = new char[] { Path.DirectorySeparatorChar }; //Path separator
                arrParts                        = null;
                arrParts                        = aApplicationFunctionFilePaths[0].Split(separator);
                string sProductType             = string.Empty;

                // The index is pre-incremented in the condition, so the loop reads entries 1, 2
                // and so on, stopping at the first null or at the end. sProductType ends as the
                // file name of the last entry read. Example: with paths [f0, d\SACO1.xml, null,
                // f3], only entry 1 is read, giving SACO1.xml. With a single path the body never
                // runs and sProductType stays empty.
                for(int n = 0; n < aApplicationFunctionFilePaths.Length - 1 && aApplicationFunctionFilePaths[++n] != null; )
                {
                    sProductType = Path.GetFileName(aApplicationFunctionFilePaths[n]);
                }

                string  rootPath                = "";
                // Drops the last five path parts. Example: C:\A\B\C\D\E\F\g.xml splits into eight
                // parts, and joining the first three gives C:\A\B. With five or fewer parts the
                // root stays empty, so the mandatory path begins with a separator.
                if (arrParts.Length > 5)
                    rootPath = string.Join(Path.DirectorySeparatorChar.ToString(),arrParts, 0, arrParts.Length - 5);
                
                // The parent folder name of the first application file is used as the protocol
                // name. A path with no separator gives a one-part array, and index -1 throws.
                string sProtocolName            = arrParts[arrParts.Length - 2];
                string sfileName                = @"SPACOM.xml";

                //Get file name
                if (sProductType == null)
                {
                    throw new Exception("Could not get the name of the mandatroy elements xml file name");
                }

                // A product file name starting with SACO selects the SACO variant. Continuing the
                // examples above with protocol folder F, the path becomes C:\A\B\FI IED
                // Common\Mandatory Elements\SCL_MandatoryElementsFSPACOMSACO.xml.
                if (sProductType != null && sProductType.StartsWith("SACO"))
                {
                    sfileName = "SPACOMSACO.xml";
                }

                //Create a complete dir path + filename for xml file
                m_sMandatoryPath = rootPath + Path.DirectorySeparatorChar + Path.Combine("FI IED Common", "Mandatory Elements", "SCL_MandatoryElements" + sProtocolName + sfileName);

                // support for loading mandatory elements
                if (m_MandatoryPart != null)
                {
                    // The path is never empty here, so an unreadable file makes the load throw out
                    // of CreateSCLFile rather than return false.
                    if (m_MandatoryPart.LoadMandatoryElements(m_sMandatoryPath) == true)
                    {
                        //store references of LN0 and LN DOI-templates found from the mandatory elements file
                        llnodethings_DOI	    = m_MandatoryPart.GetLLN0DOIs();
                        lnodethings_DOI	        = m_MandatoryPart.GetLNDOIs();

                        //store references of LN0 and LN DO-templates found from the mandatory elements file
                        llnodethings_DO         = m_MandatoryPart.GetLLN0DOs();
                        lnodethings_DO	        = m_MandatoryPart.GetLNDOs();

                        //store references of LN0 datasets(StatUrg / StatIed) found from the mandatory elements file
                        llnodethings_FCDAs      = m_MandatoryPart.GetLLN0FCDAs();
                        llnodethings_FCDAs_StatIed = m_MandatoryPart.GetLLN0FCDAs_StatIed();

                        //store reference of DOTypes & Enums found from the mandatory elements file
                        aDOTypesAndEnums        = m_MandatoryPart.GetDOTypesAndEnums();

                        //Store references to ReportControl nodes
                        hReportControls         = m_MandatoryPart.GetReportControls();

                        //Store references to LN nodes
                        aLNs                    = m_MandatoryPart.GetLNs();

                        //Store references to LNodeType nodes
                        aLNodeTypes             = m_MandatoryPart.GetLNodeTypes();
                    }
                }

            //Add standard part data from the function SCL files
            if (m_StandardPart != null)
            {
                //First reset the standard part
                m_StandardPart.Reset();

                //Add System + App function(s) to SCL file
                for (int nPart = 0; nPart < 2; nPart++)
                {
                    // Pass 0 reads system function files and pass 1 reads application files, so
                    // system data is merged into the master document first.
                    int nFunctions = 0;
                    if (nPart == 0)
                    {
                        nFunctions = aSystemFunctionFilePaths.Length;
                    }
                    else if (nPart == 1)
                    {
                        nFunctions = aApplicationFunctionFilePaths.Length;
                    }

                    for (int ii = 0; ii < nFunctions; ii++)
                    {
                        if (nPart == 0)
                        {
                            sTempDocPath = aSystemFunctionFilePaths[ii];
                        }
                        else if (nPart == 1)
                        {
                            sTempDocPath = aApplicationFunctionFilePaths[ii];
                        }
                        

                        if (sTempDocPath != null && sTempDocPath != "")
                        {
                            //Attempt to find (kind of function) SCL-files and add data to this file from the template files of function(s)
                            try
                            {
                                // dTemp is reused, and each Load replaces its previous content.
                                dTemp.Load(sTempDocPath);

                                // Files whose root is not named SCL are skipped here; any
                                // application files among them can still be picked up by the
                                // private pass below.
                                if (dTemp.DocumentElement != null && dTemp.DocumentElement.Name == "SCL")
                                {
                                    // The LN DOI list from the mandatory file is handed to every
                                    // merged SCL file, together with moduleCount.
                                    sFileNameTemp = m_StandardPart.AddStandardPart(ref dMaster, ref dTemp, ref lnodethings_DOI, moduleCount);

                                    //Store System functions and App functions separately
                                    if (sFileNameTemp != null) 
                                    {
                                        if (nPart == 0)
                                        {
                                            aDataTypeTemplatesRefs.Add(sFileNameTemp);
                                        }
                                        else if (nPart == 1)
                                        {
                                            aSACOModuleNames.Add(sFileNameTemp);
                                        }
                                    }

                                    // The index is recorded even when no name came back, because
                                    // it marks the file as already handled.
                                    if (nPart == 1)
                                    {
                                        aSACOModuleNames2.Add(ii);
                                    }

                                }
                            }
                            catch (Exception ex)
                            {
                                // The failing file path is stored in HelpLink before rethrowing,
                                // so a caller can report which function file stopped the build.
                                ex.HelpLink = sTempDocPath;
                                throw ex;
                            }
                        }
                    }
                }



                //Processing of the newly added Standard Part data
                m_StandardPart.SetLanguageSupport(ref dMaster);
                // These steps run only after every function file is merged, so they act on the
                // combined document rather than on any single file.
                m_StandardPart.SetHeaderAndIEDAttribute(ref dMaster, sHeaderId, sIEDName, sIEDType, sIEDConfigVersion);
                m_StandardPart.SetValidationAttributes(ref dMaster, sSchemaLocation);
                m_StandardPart.SetLLN0DOIs(ref dMaster, ref llnodethings_DOI);
                // The flag selects the target group: true goes with the LLN0 DO list and false
                // with the LN DO list.
                m_StandardPart.SetLNDOs(ref dMaster, ref llnodethings_DO, true);
                m_StandardPart.SetLNDOs(ref dMaster, ref lnodethings_DO, false);
                m_StandardPart.AddLNs(ref dMaster, ref aLNs);
                m_StandardPart.AddLNodeTypes(ref dMaster, ref aLNodeTypes);
                m_StandardPart.SetLLN0FCDAs(ref dMaster, ref llnodethings_FCDAs);
                m_StandardPart.SetLLN0FCDAs_StatIed(ref dMaster, ref llnodethings_FCDAs_StatIed);
                m_StandardPart.SetDOTypesAndEnumTypes(ref dMaster, ref aDOTypesAndEnums);
                m_StandardPart.SetReportControls(ref dMaster, ref hReportControls);
                m_StandardPart.AddDAIToNonStandardLNs(ref dMaster);
                m_StandardPart.SetLPHDPhysicalName(ref dMaster, sIEDType);
            }


            //Add private part data from the remaining function files and the mandatory elements file
            if (m_PrivatePart != null
                && m_MandatoryPart != null)
            {
                //Set schema file directory
                m_PrivatePart.SetValidationAttributes(ref dMaster, sSchemaLocation);
                m_PrivatePart.AddPCMObjectTypeName(ref dMaster, sPCMObjectTypeName, sPCMObjectTypeParentName, sPCMParentName);
                    
                string sPrivateName = null;

                // Only application files are revisited in this pass; system function files are
                // not.
                int nFunctions = aApplicationFunctionFilePaths.Length;
                for (int ii = 0; ii < nFunctions; ii++)
                {
                    //If not already stored
                    if (aSACOModuleNames2.Contains(ii) == false)
                    {
                        sTempDocPath = aApplicationFunctionFilePaths[ii];
                        if (sTempDocPath != null && sTempDocPath != "")
                        {
                            //Attempt to find (kind of function) SCL-files and add data to this file from the template files of function(s)
                            try
                            {
                                dTemp.Load(sTempDocPath);

                                // A root name containing SAObjects anywhere qualifies, so longer
                                // names that include it match as well.
                                if (dTemp.DocumentElement != null
                                    && dTemp.DocumentElement.Name != null
                                    && dTemp.DocumentElement.Name.IndexOf("SAObjects") > -1)
                                {
                                    // A returned name is added only if it is not already in the
                                    // list from either pass, so each name appears once in the
                                    // descriptions.
                                    sPrivateName = m_PrivatePart.AddPrivatePart(ref dMaster, ref dTemp, bMenusEnabled, bParametersEnabled);

                                    //If new name - store
                                    if (sPrivateName != null && !aSACOModuleNames.Contains(sPrivateName))
                                    {
                                        aSACOModuleNames.Add(sPrivateName);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                ex.HelpLink = sTempDocPath;
                                throw ex;
                            }
                        }
                    }
                }

                //Add all types of functions as description to the Private element of the SCL file
                m_PrivatePart.AddFunctionListDescriptions(ref dMaster, ref aSACOModuleNames, ref aDataTypeTemplatesRefs);


                //Read Private Parts from the mandatory part file and add it to the SCL-file
               XmlNodeList                     _lMandatorySCLElements  = m_MandatoryPart.GetPrivates();
                // The mandatory Private elements are merged last, after the function list
                // descriptions.
                if (_lMandatorySCLElements != null)
                {
                    XmlElement _eSCLNode    = null;
                    foreach (XmlElement _eSCLElement in _lMandatorySCLElements)
                    {
                        // Copied to a local because a foreach iteration variable cannot be passed
                        // by ref.
                        _eSCLNode = _eSCLElement;
                        m_PrivatePart.AddPrivatePart(ref dMaster, ref _eSCLNode);
                    }
                }
            }

            //Substation specific parts of the part file
            if (m_SubstationPart != null)
            {
                // Runs after the IED content is in place, because SubstationPart builds its LNodes
                // from the IED and LDevice elements already in dMaster.
                m_SubstationPart.AddSubstationPart(ref dMaster, moduleCount);
            }
            }

            // The UTF8 WebName is utf-8, and inserting before the root makes the declaration the
            // document's first node.
            XmlDeclaration xReturnDeclaration = dMaster.CreateXmlDeclaration("1.0", System.Text.Encoding.UTF8.WebName, null);
            XmlElement documentRoot = dMaster.DocumentElement;
            dMaster.InsertBefore(xReturnDeclaration, documentRoot);
            return dMaster;
        }

		#endregion
	}
}
