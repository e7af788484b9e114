using System;
using System.Xml;
using System.Xml.XPath;


namespace SCLFileGenerator
{
	public class BasePart
	{
		protected const string LOCAL_NS = "local";

		/// <summary>Namespace manager for the source (transformation).</summary>
		protected XmlNamespaceManager m_SourceNamespaceManager;
		/// <summary>Namespace manager for the target (SCL generation file).</summary>
		protected XmlNamespaceManager m_TargetNamespaceManager;
		protected string   m_sToolID = "SCLFileGenerator ver 1.17";
		protected string   m_sSourceNSPrefix = "";
		protected string   m_sTargetNSPrefix = "";
		protected string   m_sSourceNameSpaceURI = "";
		protected string   m_sTargetNameSpaceURI = "";

		public BasePart()
		{
		}

		/// <summary>
		/// Catches the namespace information from the provided xml document.
		/// </summary>
		/// <param name="aDocument">The xml document creating the base of the 
		/// namespaceprefix information.</param>
		/// <param name="shType">1 for the source, 2 for the target.</param>
		protected void SetNamespaceManager(ref XmlDocument aDocument, short shType)
		{
			string sNamespacePrefix = null;

			if (aDocument != null)
			{
				XmlNamespaceManager aNamespaceManager = null;

				if (shType == 1)				
				{
					m_SourceNamespaceManager = new XmlNamespaceManager(aDocument.NameTable);
					aNamespaceManager = m_SourceNamespaceManager;
				}
				else
					if (shType == 2)
				{
					m_TargetNamespaceManager = new XmlNamespaceManager(aDocument.NameTable);
					aNamespaceManager = m_TargetNamespaceManager;
				}
				
				XPathNavigator aNavigator = aDocument.DocumentElement.CreateNavigator();

				if (aNavigator.MoveToFirstNamespace())                   
				{//catch the namespaces
					do
					{ 
						// The scope includes the built-in xml namespace, which needs no
						// registering; every prefix beginning with "xml" is skipped here.
						if (!aNavigator.Name.StartsWith("xml"))  
						{
							// An empty name is the default namespace. XPath has no default
							// namespace, so it is given the "local" prefix to be reachable in
							// queries.
							if (aNavigator.Name == "")
							{
								sNamespacePrefix = LOCAL_NS;

								if (shType == 1)
								{
									m_sSourceNSPrefix = LOCAL_NS;
									// The prefix keeps its colon so it can be put directly before
									// a name, e.g. "local:" + "IED" gives "local:IED".
									m_sSourceNSPrefix += ":";
									m_sSourceNameSpaceURI = aNavigator.Value;
								}
								else
									if (shType == 2)
								{
									m_sTargetNSPrefix = LOCAL_NS;
									m_sTargetNSPrefix += ":";
									m_sTargetNameSpaceURI = aNavigator.Value;
								}
							}
							else
								sNamespacePrefix = aNavigator.Name;

							// A later declaration of the same prefix replaces the earlier mapping.
							aNamespaceManager.AddNamespace(sNamespacePrefix, aNavigator.Value);
						}
					}      
					while (aNavigator.MoveToNextNamespace());      
				}
			}
		}
	}
}
