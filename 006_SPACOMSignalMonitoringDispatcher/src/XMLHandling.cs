/*
 * Reads a signal-monitoring XML document and turns it into the monitoring interface types Page,
 * Module, Signal and Channel, plus refresh-rate settings. The constructor loads the document once
 * into a field that every query method then reads. Each Module element becomes one page. Per-page
 * queries go through GetXmlNode, which copies one Module element into a standalone document, so
 * signal searches see only that module. The refresh-rate readers take the first element with a
 * given tag name anywhere in the document.
 */
namespace SPACOMSignalMonitoringDispatcher
{
    using System;
    using System.Xml;
    using System.Collections;
    using DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces;
    using DRAVEVIO.PCM.Utility.Exceptions;
    using DRAVEVIO.PCM.Utility.Logging;

    /// <summary>
    /// This class contains methods to handle the XML file.
    /// </summary>
    public class XMLHandling
    {
        # region Private Members

        /// <summary>
        /// Shared by every query method and assigned only in the constructor; it is created before
        /// Load runs, so a failed load leaves it as a document object rather than null.
        /// </summary>
        private XmlDocument xDoc;

        # endregion

        # region Public Methods
        /// <summary>
        /// Initializes a new instance of the XML class.
        /// </summary>
        ///<param name="path">A string that specifies the physical path of the XML document.</param>
        public XMLHandling(string path)
        {
            try
            {
                xDoc = new XmlDocument();
                // With no resolver, Load does not fetch external resources such as DTDs or
                // external entities that the file refers to.
                xDoc.XmlResolver = null;
                //// Load the XML document
                xDoc.Load(path);
            }
            catch (System.IO.DirectoryNotFoundException)
            {
                // Load errors are not rethrown; each catch only constructs a PCMToolMessage, and
                // the constructor then returns normally.
                new PCMToolMessage("The Signal Document cannot be found at the given location", 
                                    Category.Error);
            }
            catch (System.IO.FileLoadException)
            {
                new PCMToolMessage("The Signal Document could not be loaded properly", 
                                    Category.Error);
            }
            catch (System.IO.FileNotFoundException)
            {
                new PCMToolMessage("The Signal Document is not proper", 
                                    Category.Error);
            }
            catch (Exception ex)
            {
                // Any other failure, such as malformed XML raising an XmlException, is reported
                // with the exception's own message and Category.Exception.
                new PCMToolMessage(ex.Message, Category.Exception);
            }
        }

        /// <summary>
        /// This method retrieves the Page object which contains a module object.
        /// </summary>
        ///<returns>A Page instance</returns>
        public Page[] GetPages()
        {
            // GetElementsByTagName matches Module elements at any depth, in document order, so
            // nested modules also become pages.
            XmlNodeList nl = xDoc.GetElementsByTagName("Module");            
            Page[] pageData = new Page[nl.Count];
            int j = 0;
            foreach (XmlNode n in nl)
            {
                pageData[j] = new Page();
                // The name, slot and type attributes are required: a missing one makes the indexer
                // return null, and reading Value then throws a NullReferenceException that is not
                // caught here.
                pageData[j].Name = n.Attributes["name"].Value;
                // The slot is parsed for the page number, so slot="3" gives Number 3 while
                // Module.Slot keeps the string "3"; a non-numeric slot throws FormatException.
                pageData[j].Number = Convert.ToInt32(n.Attributes["slot"].Value);
                // Each page holds exactly one module, which repeats the element's name and slot.
                pageData[j].Modules = new Module[1];
                pageData[j].Modules[0] = new Module();
                pageData[j].Modules[0].Type = n.Attributes["type"].Value;
                pageData[j].Modules[0].Name = n.Attributes["name"].Value;
                pageData[j].Modules[0].Slot = n.Attributes["slot"].Value;
                j++;
            }
            return pageData;
        }

        /// <summary>
        /// This method retrieves the channel of the module page
        /// which contains the specified signal.
        /// </summary>
        ///<param name="pageName"> pageName is page name of the XML Signal document</param>
        /// <param name="signalName">Name of the signal</param>
        ///<returns>Channel.</returns>
        public Channel GetChannelOfSignal(string pageName, string signalName)
        {
            // Only signals inside the matching module are searched; if no module matches, the
            // empty document has no signals and a default Channel is returned.
            XmlDocument xmlDoc = GetXmlNode(pageName);
            XmlNodeList nl = xmlDoc.GetElementsByTagName("Signal");
            Channel ch = new Channel();
            foreach (XmlNode n in nl)
            {
                // Reset for every signal so a Type value from an earlier match cannot carry over.
                string typeFromSignal = string.Empty;
                // The name match ignores case under the invariant culture, and the loop does not
                // stop at a match, so if several signals share the name the last one decides the
                // result.
                if (0 == string.Compare(n.Attributes["name"].Value, signalName, true,
                           System.Globalization.CultureInfo.InvariantCulture))
                {
                    // The channel name comes from the name attribute of the element that directly
                    // encloses the Signal.
                    ch.Name = (n.ParentNode.Attributes["name"].Value).ToString();
                    // The Type child is read wherever it stands among the other children. If
                    // there are several Type elements, the last one wins.
                    foreach (XmlNode x in n.ChildNodes)
                    {
                        string name = x.Name;
                        if (name != "Type")
                        {
                            continue;
                        }

                        typeFromSignal = x.InnerXml;
                    }
                    // With no Type child, or an empty one, the enclosing element's type attribute
                    // is used; for example, a signal without Type inside an element with
                    // type="BinaryInput" yields ChannelType.BI.
                    if (typeFromSignal == string.Empty || typeFromSignal == "" || typeFromSignal == null)
                    {
                        typeFromSignal = n.ParentNode.Attributes["type"].Value.ToString();
                    }

                    // Matching is exact and case-sensitive, so any other text, such as
                    // "analoginput", maps to ChannelType.NONE.
                    switch (typeFromSignal)
                    {
                        case "AnalogInput":
                            ch.Type = ChannelType.AI;

                            break;

                        case "BinaryOutput":
                            ch.Type = ChannelType.BO;

                            break;

                        case "BinaryInput":
                            ch.Type = ChannelType.BI;

                            break;

                        default:
                            ch.Type = ChannelType.NONE;
                            break;
                    }
                }
            }

            return ch;
        }

        /// <summary>
        /// This method filters the XML data for each page to retrieve each signal.
        /// </summary>
        /// <param name="pageName">The name of the page</param>
        /// <returns> XmlDocument</returns>
        private XmlDocument GetXmlNode(string pageName)
        {
            XmlNodeList nl = xDoc.GetElementsByTagName("Module");     
            // Starting with an empty document means callers get zero matches instead of null when
            // no module has the name.
            XmlDocument Doc = new XmlDocument();
            foreach (XmlNode n in nl)
            {
                // Unlike the signal lookup, this comparison is ordinal and case-sensitive, and
                // without a break the last module with the name wins.
                if (n.Attributes["name"].Value == pageName)
                {
                    Doc = new XmlDocument();
                    // Reloading OuterXml makes the Module the root of a separate document, so
                    // later tag searches cannot reach elements outside it.
                    Doc.LoadXml(n.OuterXml);
                }
            }

            return Doc;
        }

        /// <summary>
        /// This method retrieves the signal data based on the page.
        /// </summary>
        ///<param name="pageName">The name of the page.</param>
        /// <returns>Tag Information structure.</returns>
        public Signal[] GetSignalsOfPage(string pageName)
        {
            Signal[] sigData = null;
            // This local shadows the field and refers to the single-module copy, not the whole
            // document.
            XmlDocument xDoc = GetXmlNode(pageName);
            XmlNodeList nl = xDoc.GetElementsByTagName("Signal");
            // Sized by every Signal element in the module at any depth, with one entry filled per
            // element.
            sigData = new Signal[nl.Count];
            int j = 0;
            foreach (XmlNode n in nl)
            {
                sigData[j] = new Signal();
                sigData[j].Name = n.Attributes["name"].Value;
                foreach (XmlNode c in n.ChildNodes)
                {
                    try
                    {
                        string name;
                        if ((name = c.Name) == null)
                        {
                            throw new PCMToolException("SignalMonitoring XML file not valid!!");
                        }
                        
                        // IsInterned returns the pooled reference when the name is in the intern
                        // pool, otherwise null; names equal to a case label are pooled, because
                        // the literals are, so they match, while unknown names fall to default.
                        switch (string.IsInterned(name))
                        {
                            case "ConfigReference":
                                sigData[j].ConfigReference = c.InnerXml;

                                break;

                            case "NumberOfDigits":
                                // Empty text gives 0 instead of letting Convert throw; "12" gives
                                // 12, while "abc" throws FormatException, which the catch below
                                // absorbs.
                                if (c.InnerXml == "")
                                {
                                    sigData[j].NumberOfDigits = 0;
                                    break;
                                }

                                sigData[j].NumberOfDigits = Convert.ToInt32(c.InnerXml);
                                break;

                            case "NumberOfDigitsAfterComma":
                                if (c.InnerXml == "")
                                {
                                    sigData[j].NumberOfDigitsAfterComma = 0;
                                    break;
                                }

                                sigData[j].NumberOfDigitsAfterComma = Convert.ToInt32(c.InnerXml);
                                break;

                            case "Unit":
                                if (c.InnerXml == "")
                                {
                                    sigData[j].Unit = string.Empty;
                                    break;
                                }

                                sigData[j].Unit = c.InnerXml;

                                break;

                            case "Type":
                                if (c.InnerXml == "")
                                {
                                    sigData[j].Type = string.Empty;
                                    break;
                                }

                                sigData[j].Type = c.InnerXml;

                                break;

                            // Any other child, including a comment node named "#comment", is
                            // treated as invalid.
                            default:
                                throw new PCMToolException("SignalMonitoring XML file not valid!!");
                        }
                    }
                    catch (Exception)
                    {
                        // The exception is only constructed, not thrown, so the bad child is
                        // skipped, the remaining children are still read, and the signal keeps the
                        // values set so far.
                        new PCMToolException("SignalMonitoring XML file not valid!!");
                    }
                }

                j++;
            }

            return sigData;
        }

        /// <summary>
        /// Retrieves all the signals.
        /// </summary>
        ///<returns>Tag Information structure.</returns>
        public Signal[] GetSignals()
        {
            // Collects signals from the whole document across all modules, not from one page.
            XmlNodeList nl = xDoc.GetElementsByTagName("Signal");
            Signal[] sigData = new Signal[nl.Count];
            int j = 0;
            foreach (XmlNode n in nl)
            {
                sigData[j] = new Signal();
                sigData[j].Name = n.Attributes["name"].Value;
                foreach (XmlNode c in n.ChildNodes)
                {
                    try
                    {
                        string name;
                        if ((name = c.Name) == null)
                        {
                            throw new PCMToolException("SignalMonitoring XML file not valid!!");
                        }
                        
                        switch (string.IsInterned(name))
                        {
                            case "ConfigReference":
                                sigData[j].ConfigReference = c.InnerXml;

                                break;

                            case "NumberOfDigits":
                                if (c.InnerXml == "")
                                {
                                    sigData[j].NumberOfDigits = 0;
                                    break;
                                }

                                sigData[j].NumberOfDigits = Convert.ToInt32(c.InnerXml);
                                break;

                            case "NumberOfDigitsAfterComma":
                                if (c.InnerXml == "")
                                {
                                    sigData[j].NumberOfDigitsAfterComma = 0;
                                    break;
                                }

                                sigData[j].NumberOfDigitsAfterComma = Convert.ToInt32(c.InnerXml);
                                break;

                            // Assigned directly; an empty element still gives an empty string,
                            // because its InnerXml is "".
                            case "Unit":
                                sigData[j].Unit = c.InnerXml;

                                break;

                            case "Type":
                                if (c.InnerXml == "")
                                {
                                    sigData[j].Type = string.Empty;
                                    break;
                                }

                                sigData[j].Type = c.InnerXml;

                                break;

                            default:
                                throw new PCMToolException("SignalMonitoring XML file not valid!!");
                        }
                    }
                    catch (Exception)
                    {
                        new PCMToolException("SignalMonitoring XML file not valid!!");
                    }
                }

                j++;
            }

            return sigData;
        }

        /// <summary>
        /// This method retrieves the XmlNode object which contains Min and Max Refreshing rate.
        /// </summary>
        ///<returns>Hastable with Min and max value.</returns>
        public Hashtable GetRefereshingRateBoundaries()
        {
            Hashtable RefRateBoundaries = new Hashtable();
            // Values are stored as raw strings under the keys "MinValue" and "MaxValue" without
            // parsing; if either element is absent, Item(0) returns null and reading InnerXml
            // throws outside any catch.
            RefRateBoundaries["MinValue"] =
                xDoc.GetElementsByTagName("MinRefRate").Item(0).InnerXml;

            RefRateBoundaries["MaxValue"] =
                xDoc.GetElementsByTagName("MaxRefRate").Item(0).InnerXml;
            return RefRateBoundaries;
        }

        /// <summary>
        /// This method retrieves the XmlNode object which contains Refreshing rate.
        /// </summary>
        /// <returns>int value which contains the refreshing rate</returns>
        public int GetRefereshingRateValue()
        {
            // Stays 0 when the RefRate element is missing or its text is not an integer; for
            // example, <RefRate>500</RefRate> gives 500 and "abc" gives 0.
            int rate = 0;
            try
            {
                rate = Convert.ToInt32(xDoc.GetElementsByTagName("RefRate").Item(0).InnerXml);
            }
            catch (Exception)
            {
                // A missing element also lands here, because the null from Item(0) raises a
                // NullReferenceException that this general catch takes.
                new PCMToolMessage("Could not convert the value to integers",
                                    Category.Error);
            }

            return rate;
        }

        # endregion
    }
}
