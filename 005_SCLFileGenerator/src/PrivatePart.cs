/*
 * Writes private (Private) sections into the first IED element of an SCL XML document and returns
 * a status or a function name. Each method first calls SetNamespaceManager and then finds
 * /SCL/IED. New sections go before the IED's first Services child, or else its first AccessPoint,
 * as found by XmlUtils.GetElement; with neither, they are appended at the end. One path merges a
 * commonSA SAObjects tree into an FB-description section and derives a "name-revision" string from
 * its Function object. Another takes lists of such strings, numbers them as components and stamps
 * each number onto matching LN elements, while SetValidationAttributes declares the commonSA
 * prefix and schema location on the root.
 */
namespace SCLFileGenerator
{
    using System;
    using System.Collections;
    using System.Xml;

    /// <summary>
    /// Keeps no fields of its own; every method calls SetNamespaceManager on the document before it
    /// uses the BasePart prefix, namespace URI and namespace manager in its XPath queries.
    /// </summary>
    public class PrivatePart : BasePart
    {
        public PrivatePart()
        {
        }

        /// <summary>
        /// Copies ePrivatePart with a deep ImportNode, because a node owned by another document
        /// cannot be inserted directly. Nothing is written when either argument is null or the
        /// document has no IED.
        /// </summary>
        public bool AddPrivatePart(ref XmlDocument aTargetSCL, ref XmlElement ePrivatePart)
        {
            bool returnValue = false;
            XmlElement eIED = null;
            XmlElement eElementToInsertBefor = null;
            string[] asElementsToFind = null;
            string sFind = "";

            if ((aTargetSCL != null) && (ePrivatePart != null))
            {
                this.SetNamespaceManager(ref aTargetSCL, 2);

                sFind = "/" + base.m_sTargetNSPrefix + "SCL/" + base.m_sTargetNSPrefix + "IED";
                // SelectSingleNode yields only the first IED in document order, so any later IED
                // elements are never changed here.
                eIED = (XmlElement)aTargetSCL.SelectSingleNode(sFind, base.m_TargetNamespaceManager);

                if (eIED != null)
                {
                    // GetElement tries the names in array order, so a Services child wins even
                    // when an AccessPoint appears before it; if neither exists the null anchor
                    // makes InsertBefore append.
                    asElementsToFind = new string[] { "Services", "AccessPoint" };
                    eElementToInsertBefor = XmlUtils.GetElement(ref eIED, ref asElementsToFind, ref base.m_TargetNamespaceManager, ref base.m_sTargetNSPrefix);
                    eIED.InsertBefore(aTargetSCL.ImportNode(ePrivatePart, true), eElementToInsertBefor);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Puts the commonSA content of aSourcePrivate into the IED's FB-description Private
        /// section, creating that section if needed. Returns the Function object's name and
        /// revision, or null when no Function object with a Name child is found.
        /// </summary>
        public string AddPrivatePart(ref XmlDocument aTargetSCL, ref XmlDocument aSourcePrivate, bool bMenusEnabled, bool bParametersEnabled)
        {
            string sFunctionName = null;

            string sFind = "";
            XmlElement eIED, ePrivateSection, ePrivateSASection, eSASection;
            XmlElement eElementToInsertBefor;
            string[] asElementsToFind;

            XmlElement eTempSASection, eTempFunctionSection;
            XmlNodeList childNodes;
            string sType;
            XmlElement eObject;
            int i;

            XmlElement eName, eRevision, eDel;


            if ((aTargetSCL != null) && (aSourcePrivate != null))
            {
                // Queries on the source document below also pass m_TargetNamespaceManager, so that
                // manager must resolve the commonSA prefix for them to work.
                this.SetNamespaceManager(ref aSourcePrivate, 1);
                this.SetNamespaceManager(ref aTargetSCL, 2);
                eIED = null;

                sFind = "/" + base.m_sTargetNSPrefix + "SCL/" + base.m_sTargetNSPrefix + "IED";
                eIED = (XmlElement)aTargetSCL.SelectSingleNode(sFind, base.m_TargetNamespaceManager);
                if (eIED != null)
                {
                    ePrivateSection = null;
                    sFind = base.m_sTargetNSPrefix + "Private[@type='DRAVEVIO_CommonSA_FBDescription']";
                    // Reusing an existing section of this type means repeated calls collect their
                    // objects under one Private element rather than adding a new one each time.
                    ePrivateSection = (XmlElement)eIED.SelectSingleNode(sFind, base.m_TargetNamespaceManager);
                    if (ePrivateSection == null)
                    {
                        ePrivateSection = aTargetSCL.CreateElement("Private", base.m_sTargetNameSpaceURI);
                        ePrivateSection.SetAttribute("type", "DRAVEVIO_CommonSA_FBDescription");
                        eElementToInsertBefor = null;
                        asElementsToFind = new string[] { "Services", "AccessPoint" };
                        eElementToInsertBefor = XmlUtils.GetElement(ref eIED, ref asElementsToFind, ref base.m_TargetNamespaceManager, ref base.m_sTargetNSPrefix);
                        eIED.InsertBefore(ePrivateSection, eElementToInsertBefor);
                    }

                    eSASection = null;
                    eTempFunctionSection = null;

                    sFind = "commonSA:SAObjects";
                    // The query is relative to the Private section and matches only a direct
                    // SAObjects child.
                    eSASection = (XmlElement)ePrivateSection.SelectSingleNode(sFind, base.m_TargetNamespaceManager);
                    if (eSASection == null)
                    {
                        // The whole source root is imported as the section's child; a later call
                        // finds it through the query above only if that root is itself a
                        // commonSA:SAObjects element.
                        eSASection = (XmlElement)aTargetSCL.ImportNode(aSourcePrivate.DocumentElement, true);
                        // Drops every attribute of the imported root, namespace declaration
                        // attributes included; the copied elements keep the namespace URIs in
                        // their names.
                        eSASection.RemoveAllAttributes();

                        sFind = "commonSA:Object[@type='Function']";
                        // Taken from the imported copy, so the name below comes from its first
                        // Function object.
                        eTempFunctionSection = (XmlElement)eSASection.SelectSingleNode(sFind, base.m_TargetNamespaceManager);
                        ePrivateSection.AppendChild(eSASection);
                    }
                    else
                    {
                        sFind = "commonSA:Object";
                        // Merge path: each direct Object child of the source root is imported and
                        // appended after the objects already present, with no check for
                        // duplicates, so the same source given twice adds its objects twice.
                        childNodes = aSourcePrivate.DocumentElement.SelectNodes(sFind, base.m_TargetNamespaceManager);
                        if ((childNodes != null) && (childNodes.Count > 0))
                        {
                            sType = null;
                            eObject = null;
                            for (i = 0; i < childNodes.Count; i++)
                            {
                                eObject = (XmlElement)childNodes.Item(i);
                                if (eObject != null)
                                {
                                    if (eObject.GetAttribute("type") == "Function")
                                    {
                                        // When the source holds several Function objects, the last
                                        // one decides the returned name.
                                        eTempFunctionSection = eObject;
                                    }
                                    // GetAttribute returns an empty string, not null, for a
                                    // missing type, so every listed object is appended.
                                    sType = eObject.GetAttribute("type");
                                    if (sType != null)
                                    {
                                        eSASection.AppendChild(aTargetSCL.ImportNode(eObject, true));
                                    }
                                }
                            }
                        }
                    }
                    // Example: Name "XYZ" with Node fbRevision="2.0" gives "XYZ-2.0"; a Node
                    // without fbRevision gives "XYZ-", and no Node gives just "XYZ". This is the
                    // name-dash-revision shape that AddFunctionListDescriptions splits.
                    if (eTempFunctionSection != null)
                    {
                        eName = null;

                        sFind = "commonSA:Name";
                        eName = (XmlElement)eTempFunctionSection.SelectSingleNode(sFind, base.m_TargetNamespaceManager);
                        if (eName != null)
                        {
                            sFunctionName = eName.InnerText;
                            eRevision = null;

                            sFind = "commonSA:Node";
                            eRevision = (XmlElement)eTempFunctionSection.SelectSingleNode(sFind, base.m_TargetNamespaceManager);
                            if (eRevision != null)
                            {
                                sFunctionName = sFunctionName + "-" + eRevision.GetAttribute("fbRevision");
                            }
                        }
                    }

                    if (eSASection != null)
                    {
                        eDel = null;
                        // Pass 0 handles Parameters and pass 1 handles Menu; an enabled flag skips
                        // its pass, so the element stays.
                        for (i = 0; i < 2; i++)
                        {
                            if (i == 0)
                            {
                                if (bParametersEnabled)
                                {
                                    continue;
                                }
                                sFind = "commonSA:Object[@type='Function']/commonSA:Parameters";

                            }
                            else if (i == 1)
                            {
                                if (bMenusEnabled)
                                {
                                    continue;
                                }
                                sFind = "commonSA:Object[@type='Function']/commonSA:Menu";
                            }

                            // Only the first match under SAObjects is removed; in the merge path
                            // that match may sit in a Function object that was there before this
                            // call.
                            eDel = (XmlElement)eSASection.SelectSingleNode(sFind, base.m_TargetNamespaceManager);
                            if ((eDel != null) && (eDel.ParentNode != null))
                            {
                                eDel.ParentNode.RemoveChild(eDel);
                            }
                        }
                    }
                }
            }
            return sFunctionName;
        }

        /// <summary>
        /// Writes three Private elements holding the object type name, the parent type name and the
        /// parent name. They are inserted before Services (or AccessPoint) in that fixed order, and
        /// each InsertAfter anchors on the element placed just before it. Null parent names produce
        /// empty elements. Every call adds a new set.
        /// </summary>
        public bool AddPCMObjectTypeName(ref XmlDocument aTargetSCL, string sPCMObjectTypeName, string sPCMObjectTypeParentName, string sPCMParentName)
        {
            bool returnValue = false;
            string sFind = "";
            XmlElement eIED, ePCMParentName, eOldPCMObjectTypeParentName, ePCMObjectTypeName, eElementToInsertBefor;
            string[] asElementsToFind;

            // Only the type name must be non-null. True is returned only when an IED is found and
            // the three elements are written.
            if ((aTargetSCL != null) && (sPCMObjectTypeName != null))
            {
                this.SetNamespaceManager(ref aTargetSCL, 2);
                eIED = null;

                sFind = "/" + base.m_sTargetNSPrefix + "SCL/" + base.m_sTargetNSPrefix + "IED";
                eIED = (XmlElement)aTargetSCL.SelectSingleNode(sFind, base.m_TargetNamespaceManager);
                if (eIED != null)
                {
                    ePCMParentName = aTargetSCL.CreateElement("Private", base.m_sTargetNameSpaceURI);
                    ePCMParentName.InnerText = sPCMParentName;
                    ePCMParentName.SetAttribute("type", "DRAVEVIO_OriginalPCMParentObjectName");
                    eOldPCMObjectTypeParentName = aTargetSCL.CreateElement("Private", base.m_sTargetNameSpaceURI);
                    eOldPCMObjectTypeParentName.InnerText = sPCMObjectTypeParentName;
                    eOldPCMObjectTypeParentName.SetAttribute("type", "DRAVEVIO_OriginalPCMParentObjectTypeName");
                    ePCMObjectTypeName = aTargetSCL.CreateElement("Private", base.m_sTargetNameSpaceURI);
                    ePCMObjectTypeName.InnerText = sPCMObjectTypeName;
                    ePCMObjectTypeName.SetAttribute("type", "DRAVEVIO_PCMObjectTypeName");
                    eElementToInsertBefor = null;
                    asElementsToFind = new string[] { "Services", "AccessPoint" };
                    eElementToInsertBefor = XmlUtils.GetElement(ref eIED, ref asElementsToFind, ref base.m_TargetNamespaceManager, ref base.m_sTargetNSPrefix);
                    eIED.InsertBefore(ePCMObjectTypeName, eElementToInsertBefor);
                    eIED.InsertAfter(eOldPCMObjectTypeParentName, ePCMObjectTypeName);
                    eIED.InsertAfter(ePCMParentName, eOldPCMObjectTypeParentName);

                    returnValue = true;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Adds a new Private section under the first IED on every call. It lists system functions,
        /// then application functions, as numbered commonSA Components, and copies each number into
        /// every LN whose lnType contains that function's block name. Both lists must be non-null,
        /// and their entries are cast to string.
        /// </summary>
        internal bool AddFunctionListDescriptions(ref XmlDocument dSCLDocument, ref ArrayList aApplicationFunctions, ref ArrayList aSystemFunctions)
        {
            bool bReturnValue = false;
            string sFind = null;
            XmlElement eIED, ePrivate, eElementToInsertBefor;
            string[] asElementsToFind;
            XmlElement eSAObjects;
            XmlElement eObject, eApplication, eComponents, eComponent, eFBRef, ePrivateSection;
            XmlNodeList aLNNodes;
            int i, j;
            string sFunction, sFBName, sFBRevision;
            int iHelper;
            ArrayList aFunctions;
            XmlElement eLN;
            // Component ids start at 1 and run on across both lists. Example: system ["A-1"] and
            // application ["B-2", "C"] give A id 1 and B id 2, while C is skipped without using an
            // id.
            int iFounterHelper = 1;
            string[] sSearchParameters;


            if ((dSCLDocument != null) && (aApplicationFunctions != null) && (aSystemFunctions != null))
            {
                this.SetNamespaceManager(ref dSCLDocument, 2);
                eIED = null;

                sFind = "/" + base.m_sTargetNSPrefix + "SCL/" + base.m_sTargetNSPrefix + "IED";
                eIED = (XmlElement)dSCLDocument.SelectSingleNode(sFind, base.m_TargetNamespaceManager);
                if (eIED != null)
                {
                    ePrivate = dSCLDocument.CreateElement("Private", base.m_sTargetNameSpaceURI);
                    ePrivate.SetAttribute("type", "DRAVEVIO_CommonSA_FunctionListDescriptions");
                    eElementToInsertBefor = null;
                    asElementsToFind = new string[] { "Services", "AccessPoint" };
                    eElementToInsertBefor = XmlUtils.GetElement(ref eIED, ref asElementsToFind, ref base.m_TargetNamespaceManager, ref base.m_sTargetNSPrefix);
                    eIED.InsertBefore(ePrivate, eElementToInsertBefor);

                    // These elements carry the commonSA prefix and namespace URI that
                    // SetValidationAttributes declares on the document root.
                    eSAObjects = dSCLDocument.CreateElement("commonSA", "SAObjects", "commonSA.dravevio.com");
                    ePrivate.AppendChild(eSAObjects);

                    // The system list is handled first, so its entries always get the lower ids.
                    for (i = 0; i < 2; i++)
                    {
                        aFunctions = null;
                        if (i == 0)
                        {
                            aFunctions = aSystemFunctions;
                        }
                        else if (i == 1)
                        {
                            aFunctions = aApplicationFunctions;
                        }

                        // An empty list adds no Object element, but a list whose entries are all
                        // skipped still leaves an empty Components element.
                        if (aFunctions.Count > 0)
                        {
                            eObject = dSCLDocument.CreateElement("commonSA", "Object", "commonSA.dravevio.com");
                            if (i == 0)
                                eObject.SetAttribute("type", "SystemFunctions");
                            else
                                eObject.SetAttribute("type", "ApplicationFunctions");

                            eSAObjects.AppendChild(eObject);

                            eApplication = dSCLDocument.CreateElement("commonSA", "Application", "commonSA.dravevio.com");
                            eObject.AppendChild(eApplication);

                            eComponents = dSCLDocument.CreateElement("commonSA", "Components", "commonSA.dravevio.com");
                            eApplication.AppendChild(eComponents);

                            for (j = 0; j < aFunctions.Count; j++)
                            {
                                sFunction = (string)aFunctions[j];
                                if (sFunction != null)
                                {
                                    sFBName = "";
                                    sFBRevision = "";

                                    iHelper = sFunction.IndexOf("-");
                                    // Needs a dash after the first character. "ABC-1.2" gives name
                                    // "ABC" and revision "1.2", and "ABC-" gives an empty
                                    // revision. "ABC" and "-1" are skipped.
                                    if (iHelper > 0)
                                    {
                                        sFBName = sFunction.Substring(0, iHelper);
                                        if (sFunction.Length > (iHelper + 1))
                                            sFBRevision = sFunction.Substring(iHelper + 1);
                                        //write to xml file
                                        eComponent = dSCLDocument.CreateElement("commonSA", "Component", "commonSA.dravevio.com");
                                        eComponent.SetAttribute("id", iFounterHelper.ToString());
                                        eComponents.AppendChild(eComponent);

                                        eFBRef = dSCLDocument.CreateElement("commonSA", "FBRef", "commonSA.dravevio.com");
                                        eFBRef.SetAttribute("fbRevision", sFBRevision);
                                        eFBRef.InnerText = sFBName;
                                        eComponent.AppendChild(eFBRef);

                                        ePrivateSection = dSCLDocument.CreateElement("Private", base.m_sTargetNameSpaceURI);
                                        ePrivateSection.SetAttribute("type", "DRAVEVIO_CommonSA_FunctionInstanceRef");
                                        ePrivateSection.InnerText = iFounterHelper.ToString();

                                        // SelectNodes with this absolute path searches LN elements
                                        // under every IED, access point and logical device, not
                                        // only the first IED.
                                        sFind = "/" + base.m_sTargetNSPrefix + "SCL/" + base.m_sTargetNSPrefix + "IED/" + base.m_sTargetNSPrefix +
                                            "AccessPoint/" + base.m_sTargetNSPrefix + "Server/" + base.m_sTargetNSPrefix + "LDevice/" + base.m_sTargetNSPrefix +
                                            "LN[contains(@lnType,'" + sFBName + "')]";
                                        aLNNodes = dSCLDocument.SelectNodes(sFind, base.m_TargetNamespaceManager);
                                        if ((aLNNodes != null) && (aLNNodes.Count > 0))
                                        {
                                            eLN = null;
                                            for (int nodeIndex = 0; nodeIndex < aLNNodes.Count; nodeIndex++)
                                            {
                                                eLN = (XmlElement)aLNNodes.Item(nodeIndex);
                                                if (eLN != null)
                                                {
                                                    sSearchParameters = new string[] { "DOI" };
                                                    eElementToInsertBefor = XmlUtils.GetElement(ref eLN, ref sSearchParameters, ref base.m_TargetNamespaceManager, ref base.m_sTargetNSPrefix);
                                                    // Each LN gets its own clone, because one node can
                                                    // have only one parent; the template itself is never
                                                    // inserted. The copy goes before the LN's first DOI
                                                    // child, or is appended if there is none.
                                                    eLN.InsertBefore(ePrivateSection.Clone(), eElementToInsertBefor);
                                                }
                                            }
                                        }
                                        // Raised only for entries that were written, which keeps
                                        // ids consecutive among the components.
                                        iFounterHelper++;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return bReturnValue;
        }

        /// <summary>
        /// Adds the commonSA prefix declaration to the root and appends a commonSA pair to
        /// xsi:schemaLocation. Returns true whenever the document has a root element.
        /// </summary>
        internal bool SetValidationAttributes(ref XmlDocument dSCLDocument, string sSchemaLocation)
        {
            bool bReturnValue = false;
            System.Text.StringBuilder sbSchemaLocationValue = new System.Text.StringBuilder();
            string sSchemaLocationValue = "";

            if ((dSCLDocument != null) && (dSCLDocument.DocumentElement != null))
            {
                // Lets the commonSA-prefixed elements written elsewhere in this class serialize
                // under a prefix declared once at the root.
                dSCLDocument.DocumentElement.SetAttribute("xmlns:commonSA", "commonSA.dravevio.com");

                // A missing attribute yields an empty string, which leaves a leading space in the
                // new value.
                sSchemaLocationValue = dSCLDocument.DocumentElement.GetAttribute("schemaLocation", "http://www.w3.org/2001/XMLSchema-instance");
                sbSchemaLocationValue.Append(sSchemaLocationValue);
                // sSchemaLocation is joined to "commonSA.xsd" with no separator, so it needs its
                // own trailing slash: "schemas/" gives "schemas/commonSA.xsd". Each call appends
                // another pair, even when one is already present.
                sbSchemaLocationValue.Append(" commonSA.dravevio.com " + sSchemaLocation + "commonSA.xsd");
                dSCLDocument.DocumentElement.SetAttribute("schemaLocation", "http://www.w3.org/2001/XMLSchema-instance", sbSchemaLocationValue.ToString());

                bReturnValue = true;
            }
            return bReturnValue;
        }
    }
}
