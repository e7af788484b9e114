namespace SCLFileGenerator
{
    using System.Collections;
    using System.Xml;

    /// <summary>
    /// Small static XPath helpers shared by the SCL part builders.
    /// </summary>
    public class XmlUtils
    {
        public XmlUtils()
        {
        }

        /// <summary>
        /// If this element cannot be found returns a null.
        /// <param _name="sourceElement">the element from where the childs are searched</param>
        /// <param _name="elementsToFind">array of childs that are searched</param>
        /// <param _name="NSManager">NameSpaceManager that is needed to carry out XPath query</param>
        /// <param _name="sNS">string containing namespace-prefix of the child elements</param>
        /// </summary>
        internal static XmlElement GetElement(ref XmlElement sourceElement, ref string[] elementsToFind, ref XmlNamespaceManager NSManager, ref string sNS)
        {
            XmlElement returnValue = null;
            IEnumerator enumerator = null;
            string sFindHelper = null;

            if ((sourceElement != null) && (elementsToFind != null) && (NSManager != null))
            {
                enumerator = elementsToFind.GetEnumerator();
                enumerator.Reset();

                while (enumerator.MoveNext())
                {
                    sFindHelper = sNS + (string)enumerator.Current;
                    returnValue = (XmlElement)sourceElement.SelectSingleNode(sFindHelper, NSManager);
                    if (returnValue != null)
                    {
                        break;
                    }

                }
            }
            return returnValue;
        }
    }
}
