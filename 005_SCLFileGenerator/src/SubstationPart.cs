/*
 * Adds a fixed Substation skeleton to a generated SCL document and fills its single bay with LNode
 * references to the logical nodes of every IED. AddSubstationPart creates the Substation,
 * VoltageLevel, Voltage and Bay elements ahead of the IED element, then calls CreateLNodes, which
 * walks each IED and LDevice in the target document. Bay-level LNodes come from LLN0 and a set of
 * class prefixes. Switching-related LNs are grouped into ConductingEquipment elements keyed by
 * their inst value.
 */
using System;
using System.Xml;



namespace SCLFileGenerator
{
	/// <summary>
	/// Summary description for SubstationPart.
	/// </summary>
	public class  SubstationPart : BasePart
	{
		# region Constructor

		public SubstationPart()
		{
		}
		#endregion
		
		#region Methods

		/// <summary>
		/// Returns false when there is no document or root element; otherwise it returns the result
		/// of CreateLNodes.
		/// </summary>
		public bool 
		AddSubstationPart(ref XmlDocument aTargetSCL,
            int moduleCount)
		{
			bool						    bResults     = false; 
			string[]				            arrElements  = null;

			XmlElement					    eIED		 = null;


			if( aTargetSCL != null
				&& aTargetSCL.DocumentElement != null)
			{
				//Search for level placement reference
				XmlElement eSCL		              = aTargetSCL.DocumentElement;

				//Set namespaces
				SetNamespaceManager(ref aTargetSCL, 2);
				
				//Create Substation-element to mind SCL schema
				XmlElement eSubstation            = aTargetSCL.CreateElement("Substation", m_sTargetNameSpaceURI);
				// The names and values are fixed: Substation TEMPLATE, VoltageLevel 3 with a 20 kV
				// Voltage, and one Bay named BAY.
				eSubstation.SetAttribute("name",       "TEMPLATE");
					
				arrElements		                  = new string[]{"IED"};
				eIED		                      = XmlUtils.GetElement(ref eSCL, ref arrElements, ref m_TargetNamespaceManager, ref m_sTargetNSPrefix);
				
				// If no IED is found and the lookup yields null, InsertBefore appends the
				// Substation at the end of the root instead.
				aTargetSCL.DocumentElement.InsertBefore(eSubstation, eIED);
				
				//Create and add voltage items and custom bay with LNodes
				XmlElement eVoltageLevel          = aTargetSCL.CreateElement("VoltageLevel", m_sTargetNameSpaceURI);
				eVoltageLevel.SetAttribute("name",       "3");
				eSubstation.AppendChild(eVoltageLevel);
				
				XmlElement eVoltage               = aTargetSCL.CreateElement("Voltage", m_sTargetNameSpaceURI);
				eVoltage.SetAttribute("multiplier",       "k");
				eVoltage.SetAttribute("unit",             "V");
				eVoltage.InnerText				          = "20";
				                  
				eVoltageLevel.AppendChild(eVoltage);
				
				XmlElement eBay					          = aTargetSCL.CreateElement("Bay", m_sTargetNameSpaceURI);
				eBay.SetAttribute("name",                "BAY");
				eVoltageLevel.AppendChild(eBay);
				
				bResults = CreateLNodes(ref aTargetSCL, ref eBay, moduleCount);
			}
			return bResults;
		}

		#endregion

		#region  "Data handling procedures"

		// Procedures to handle input data.

		/// <summary>
		/// Attempt to create and update missing data to created template
		/// </summary>
		/// <param name="aTargetSCL"></param>
		/// <param name="eBay"></param>

		private bool 
		CreateLNodes(
			ref XmlDocument aTargetSCL,
			ref XmlElement  eBay,
            int moduleCount)
		{
			// Stays false unless at least one LDevice is found under some IED; it is set after
			// each LDevice, even one with no matching LNs.
			bool					bReturns		= false;

			string					sIDs			= null;
			XmlElement				eSecond			= null;

			// Naming counter for switching devices whose inst has no fixed name: the first gets
			// Q100, the next Q101. It starts at 100 on each call and is shared across all IEDs and
			// LDevices.
			int						SWICIDXFIRST    = 100;

			if (aTargetSCL != null
				&& eBay != null)
			{
				//Search for IED-element
				string sFirstOne = null;
				string sSecondOne = null;
                // Only IED elements directly under the SCL root are read.
                sIDs = "/" + m_sTargetNSPrefix + "SCL/" + m_sTargetNSPrefix + "IED";

				XmlNodeList nIEDs = aTargetSCL.SelectNodes(sIDs, m_TargetNamespaceManager);
				foreach (XmlElement eIED in nIEDs)
				{
					sFirstOne = eIED.GetAttribute("name");

					//Search for LDevice-element
					sIDs = ".//" + m_sTargetNSPrefix + "LDevice";

					// ".//" selects only the LDevices under this IED, so each LDevice is
					// processed once, with its own IED's name.
					XmlNodeList nLDevices = eIED.SelectNodes(sIDs, m_TargetNamespaceManager);
					foreach (XmlElement eLDevice in nLDevices)
					{
						sSecondOne = eLDevice.GetAttribute("inst");

						//Create LNodes for LN0 and the protection, measurement, generic and other listed LNs
						sIDs	= m_sTargetNSPrefix + "*[starts-with(name(),'LN') and (starts-with(@lnClass,'LLN0') or starts-with(@lnClass,'P') or starts-with(@lnClass,'RB') or starts-with(@lnClass,'M') or starts-with(@lnClass,'RFUF') or starts-with(@lnClass,'GGIO') or starts-with(@lnClass,'SIMG'))]";

						// Matches LN0 and LN elements by name, keeping those whose lnClass starts
						// with a listed text; a single-letter test such as P or M takes every
						// class beginning with that letter.
						XmlNodeList eNodeList = eLDevice.SelectNodes(sIDs, m_TargetNamespaceManager);
						foreach (XmlElement eNode in eNodeList)
						{
							XmlElement eLNode = aTargetSCL.CreateElement("LNode", m_sTargetNameSpaceURI);

							eLNode.SetAttribute("iedName",	 sFirstOne);
							eLNode.SetAttribute("ldInst",	 sSecondOne);
							eLNode.SetAttribute("lnClass",	 eNode.GetAttribute("lnClass"));

							// LN0 entries get only iedName, ldInst and lnClass. For other LNs,
							// prefix and lnInst are copied too, as empty strings when the
							// attribute is missing.
							if (eNode.Name != "LN0")
							{
								eLNode.SetAttribute("prefix", eNode.GetAttribute("prefix"));
								eLNode.SetAttribute("lnInst", eNode.GetAttribute("inst"));
							}

							string[] arrMatches	= {"ConductingEquipment"};
							// Each bay-level LNode goes before the first ConductingEquipment, so
							// these LNodes stay ahead of any equipment the second pass appends.
							eSecond				= XmlUtils.GetElement(ref eBay, ref arrMatches, ref m_TargetNamespaceManager, ref m_sTargetNSPrefix);

							eBay.InsertBefore(eLNode, eSecond);
						}
						// Second pass: switching-related classes, each attached to a
						// ConductingEquipment in the bay.
						sIDs	= m_sTargetNSPrefix + "LN[@lnClass = 'CSWI' or @lnClass = 'CILO' or @lnClass = 'XCBR' or @lnClass = 'XSWI']";

						eNodeList = eLDevice.SelectNodes(sIDs, m_TargetNamespaceManager);

						XmlElement			eFound	   = null;
						string				sInst	   = null;
						string				sPrefix	   = null;;
						foreach (XmlElement eNode in eNodeList)
						{
							sInst		   = eNode.GetAttribute("inst");
							sPrefix		   = eNode.GetAttribute("prefix");
							
							// Looks for equipment that already holds an LNode with the same
							// lnInst, across all LDevices and IEDs in this bay. Example: an XCBR
							// and a CSWI that both have inst 120 end up as two LNodes inside one
							// ConductingEquipment named Q01.
							sIDs		   = m_sTargetNSPrefix + "ConductingEquipment[" + m_sTargetNSPrefix + "LNode[@lnInst='" + sInst + "']]";
							eFound		   = (XmlElement)eBay.SelectSingleNode(sIDs, m_TargetNamespaceManager);
							
							// Only newly created equipment gets a name, description and type; an
							// existing match keeps the values set by the LN that created it.
							if (eFound == null)
							{
								eFound              = aTargetSCL.CreateElement("ConductingEquipment", m_sTargetNameSpaceURI);
								
								// CB
								if (sInst.Equals("120"))
								{
									eFound.SetAttribute("name", "Q01");
									eFound.SetAttribute("desc", "Circuit Breaker 1");
								}
								else if (sInst.Equals("121"))
								{
									eFound.SetAttribute("name", "Q02");
									eFound.SetAttribute("desc", "Circuit Breaker 2");
								}
								// Disconnector
								else if (sInst.Equals("122"))
								{
									eFound.SetAttribute("name", "Q3");
									eFound.SetAttribute("desc", "Disconnector 1");
								}
								else if (sInst.Equals("123"))
								{
									eFound.SetAttribute("name", "Q4");
									eFound.SetAttribute("desc", "Disconnector 2");
								}
								else if (sInst.Equals("124"))
								{
									eFound.SetAttribute("name", "Q5");
									eFound.SetAttribute("desc", "Disconnector 3");
								}
								else if (sInst.Equals("125"))
								{
									eFound.SetAttribute("name", "Q6");
									eFound.SetAttribute("desc", "Disconnector 4");
								}
								else if (sInst.Equals("126"))
								{
									eFound.SetAttribute("name", "Q7");
									eFound.SetAttribute("desc", "Disconnector 5");
								}
								// Swich controller
								else if (sInst.Equals("127"))
								{
									eFound.SetAttribute("name", "Q91");
									eFound.SetAttribute("desc", "Switch Controller 1");
								}
								else if (sInst.Equals("128"))
								{
									eFound.SetAttribute("name", "Q92");
									eFound.SetAttribute("desc", "Switch Controller 2");
								}
								else if (sInst.Equals("129"))
								{
									eFound.SetAttribute("name", "Q93");
									eFound.SetAttribute("desc", "Switch Controller 3");
								}
								else if (sInst.Equals("130"))
								{
									eFound.SetAttribute("name", "Q94");
									eFound.SetAttribute("desc", "Switch Controller 4");
								}
								else if (sInst.Equals("131"))
								{
									eFound.SetAttribute("name", "Q95");
									eFound.SetAttribute("desc", "Switch Controller 5");
								}
								else if (sInst.Equals("132"))
								{
									eFound.SetAttribute("name", "Q96");
									eFound.SetAttribute("desc", "Switch Controller 6");
								}
								else if (sInst.Equals("133"))
								{
									eFound.SetAttribute("name", "Q97");
									eFound.SetAttribute("desc", "Switch Controller 7");
								}
								else if (sInst.Equals("134"))
								{
									eFound.SetAttribute("name", "Q98");
									eFound.SetAttribute("desc", "Switch Controller 8");
								}
								// Three state switches
								else if (sInst.Equals("139"))
								{
									eFound.SetAttribute("name", "Q11");
									eFound.SetAttribute("desc", "Three state disconnector 1");
								}
								else if (sInst.Equals("140"))
								{
									eFound.SetAttribute("name", "Q12");
									eFound.SetAttribute("desc", "Three state disconnector 2");
								}
								else
								{
									// An inst outside 120 to 134, 139 and 140 takes the next
									// counter name; for example, the first such inst, say 135,
									// becomes Q100 with the generic description.
									eFound.SetAttribute("name", "Q" + SWICIDXFIRST);
									eFound.SetAttribute("desc", "Switching device");
									SWICIDXFIRST++;
								}

                                //Setting ConductingEquipment.type
                                string sTemp = sPrefix.ToUpperInvariant();
                                // The prefix is upper-cased before comparison, so dco, DCO3, ESW
                                // or ESW3 give DIS, CB gives CBR, and anything else gives an empty
                                // type.
                                if (sTemp.Equals("DCO") == true
                                    || sTemp.Equals("DCO3") == true 
                                    || sTemp.Equals("ESW") == true 
                                    || sTemp.Equals("ESW3") == true)
                                {
                                    eFound.SetAttribute("type", "DIS");
                                }
                                else if (sTemp.Equals("CB") == true) 
                                {
                                    eFound.SetAttribute("type", "CBR");
                                }
                                else
                                {
                                    eFound.SetAttribute("type", "");
                                }


								// Appended at the end of the bay, after all bay-level LNodes.
								eBay.AppendChild(eFound);
							}
							if (eFound != null)
							{
								// Each matching LN adds its own LNode, whether the equipment was
								// just created or found. Unlike bay-level LNodes, this one always
								// carries lnInst and prefix.
								XmlElement eLNode = aTargetSCL.CreateElement("LNode", m_sTargetNameSpaceURI);
								
								eLNode.SetAttribute("iedName",	   sFirstOne);
								eLNode.SetAttribute("ldInst",	   sSecondOne);
								eLNode.SetAttribute("lnClass",	   eNode.GetAttribute("lnClass"));
								eLNode.SetAttribute("lnInst",	   eNode.GetAttribute("inst"));
								eLNode.SetAttribute("prefix",	   sPrefix);
								
								eFound.AppendChild(eLNode);
							}
						}
						bReturns = true;
					}
				}
			}
			return bReturns;
	}

		#endregion
	}
}
