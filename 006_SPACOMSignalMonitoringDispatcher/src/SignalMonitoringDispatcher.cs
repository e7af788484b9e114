using System;
using System.IO;
using System.Collections;
using System.Globalization;
using System.Threading;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility;
using System.Resources;
using DRAVEVIO.PCM.Communication;
using DRAVEVIO.PCM.Utility.Logging;

namespace SPACOMSignalMonitoringDispatcher
{
    /// <summary>
    /// Interface  IPCMSignalMonitoringDispatcher implementation class.
    /// Provides the data model as well as specifies the interface that the PCM600 framework
    /// uses to communicate with the Signal Monitoring component.
    /// </summary>
    public class SignalMonitoringDispatcher : IPCMSignalMonitoringDispatcher, IDisposable
    {
        /// <summary>
        /// Loaded by IsDeviceOnline from "&lt;module&gt;.xml" in the signal folder and set back to
        /// null by InitializeSettings. Until the first successful online check it is null, so
        /// GetPages, GetSignalsOfPage and the refresh-rate lookups cannot run before then.
        /// </summary>
        XMLHandling xmlHandler = null;
        #region Variable Declaration

        /// <summary>
        /// Holds this class's own message strings, such as "fileError", "deviceOffline",
        /// "moduleMismatch" and "defaul", taken from the resources embedded in the executing
        /// assembly.
        /// </summary>
        private ResourceManager m_ResManager = new ResourceManager("SPACOMSignalMonitoringDispatcher.Dyn_SPACOMSignalMonitoringDispatcher",
                                                        System.Reflection.Assembly.GetExecutingAssembly());

        /// <summary>
        /// Subfolder under the navigator object's "FolderPath" that holds the "&lt;module&gt;.xml"
        /// signal files; InitSignalMonitoringHandling joins the two to make SignalPath.
        /// </summary>
        private const string SIGNALSFILE_PATH = "Signals";
        /// <summary>
        /// Folder below SignalPath that holds the per-language, per-standard ".resources" files
        /// read by MakeLanguageMappings.
        /// </summary>
        private const string LANGUAGE_FILE_PATH = @"Language Support";
        private bool m_isIEDOnline = false;
        /// <summary>
        /// Cache for GetModuleName. Once it holds a non-empty name, that name is reused for every
        /// later comparison and is also the base name of the XML and resource files; only
        /// GetModuleName assigns it.
        /// </summary>
        private string m_ModuleName = string.Empty;
        /// <summary>
        /// True while ReadAllParameters is running. The timer tick checks it and starts no new read
        /// while it is set.
        /// </summary>
        private bool m_check = false;
        /// <summary>
        /// Checked before a failed module read is retried in ReadAllParameters; when true, the
        /// retry is skipped and the module gets placeholder values.
        /// </summary>
        private bool m_stoppedMonitoring = false;
        /// <summary>
        /// Worker started by StartReading to run ReadParameters. A worker that is still present is
        /// aborted before the next one starts, and StopSignalMonitoringHandling aborts it too.
        /// </summary>
        private Thread ReadThread = null;
        /// <summary>
        /// Created by InitializeSettings with four callbacks. It is used to begin and end sessions
        /// and to start parameter and file jobs, and its RetryCount and RetryDelay are set before
        /// each job.
        /// </summary>
        private PCMCommunicationWrapper communicationWrapper;
        /// <summary>
        /// Modules stored by SetValuesToBeMonitored. The tick reads only while this is non-null and
        /// non-empty.
        /// </summary>
        private Module[] configToBeMonitored;
        /// <summary>
        /// Set to Secondary at the end of GetPagesAndDefaultConfiguration and handed back as the
        /// default value mode.
        /// </summary>
        private ValueMode currentDisplayMode;
        /// <summary>
        /// Modules whose signals ReadAllParameters updates in place. StartReading sets it from
        /// configToBeMonitored and GetSignalValues from the caller's array; it is also what
        /// OnNewValuesAvailable passes on.
        /// </summary>
        private Module[] signalsToBeRead;

        /// <summary>
        /// Pages taken from the XML, filled and renamed in place by GetPagesAndDefaultConfiguration
        /// and then returned through its Pages argument.
        /// </summary>
        private Page[] displayStruct;
        /// <summary>
        /// Written by FileJobReadyEvent on the wrapper's callback and read by ReadFileFromIED after
        /// mre is set. Being volatile, the waiting thread sees the value that was written.
        /// </summary>
        private volatile PCMFileDescription fileJobDesc;
        /// <summary>
        /// Final status of a file job, written by FileJobReadyEvent or FileStatusEvent before they
        /// set mre; ReadFileFromIED switches on it once woken.
        /// </summary>
        private volatile FileJobStatus fileJobStatus;
        /// <summary>
        /// Session flag. A value below 1 means a session must be begun before the next job, and it
        /// is set to 1 when the reservation succeeds. EndSession, an empty SetValuesToBeMonitored
        /// call, StopSignalMonitoringHandling and a failed IsDeviceOnline check put it back to 0.
        /// </summary>
        private int iCommStatus;
        /// <summary>
        /// Results of the last parameter job, written by ParameterJobReadyEvent or
        /// ParameterStatusEvent. Its entries are read in the same order as the addresses that were
        /// requested.
        /// </summary>
        private volatile PCMParameterDescription[] jobDesc;
        /// <summary>
        /// Final status of the last parameter job. ReadIEDParameters accepts the values only when
        /// it is Done.
        /// </summary>
        private volatile ParameterJobStatus jobStatus;
        /// <summary>
        /// One event shared by every job type. It is reset before a job starts and set by the
        /// callback that carries the final status; for parameter reads, the lock in
        /// ReadIEDParameters keeps a single waiter at a time.
        /// </summary>
        private ManualResetEvent mre;

        private ManualResetEvent onlineMre;
        /// <summary>
        /// Navigator object given to GetPagesAndDefaultConfiguration. Every read, the module name
        /// lookup, the user management lookup and the station address in messages depend on it, and
        /// StopSignalMonitoringHandling clears it.
        /// </summary>
        private IPCMNavigatorStructureObject refNso;
        private string strConfigModules;
        /// <summary>
        /// Written by ParameterOnlineJobReadyEvent and ParameterOnlineStatusEvent together with
        /// onlineStatus.
        /// </summary>
        private volatile PCMParameterDescription[] onlineDesc;
        private volatile ParameterJobStatus onlineStatus;
        /// <summary>
        /// A Windows Forms timer, so Tick runs on the thread that owns the message loop. It is
        /// created by InitializeSettings, gets its handler on the first successful online check, is
        /// enabled by SetValuesToBeMonitored and is set to null by StopSignalMonitoringHandling.
        /// </summary>
        private System.Windows.Forms.Timer timerPollInterval;
        /// <summary>
        /// Folder of the signal XML files, set by InitSignalMonitoringHandling. IsDeviceOnline and
        /// MakeLanguageMappings build their paths on it, so it must be set before either runs.
        /// </summary>
        private string SignalPath;
        /// <summary>
        /// Path of the language resource file last chosen by MakeLanguageMappings.
        /// </summary>
        private string ResPath;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor. Initializes the Signal Monitoring Dispatcher component member variables.
        /// </summary>
        public SignalMonitoringDispatcher()
        {
            CultureInfo cul = (CultureInfo)CultureInfo.CurrentCulture.Clone();
            cul.NumberFormat.NumberDecimalSeparator = ".";
            Thread.CurrentThread.CurrentCulture = cul;
        }

        #endregion

        #region Read Operations - Online parameter read from IED

        /// <summary>
        /// Reads one signal's value by the string form of its ConfigReference and writes it into
        /// the signal's Value.
        /// </summary>
        private bool GetMeasurandValuefromIED(ref Signal measurand)
        {
            bool returnValue = true;
            try
            {
                Channel channel = measurand.Parent;
                string[] SPAaddress = new string[1];
                string[] SPAValue = null;
                SPAaddress[0] = (measurand.ConfigReference).ToString();
                try
                {
                    // A failed read is retried once, and only after IsDeviceOnline confirms that
                    // the device still reports the expected module; that check also raises the
                    // online or offline event.
                    ReadIEDParameters(refNso, SPAaddress, out SPAValue);
                }
                catch
                {
                    if (IsDeviceOnline())
                    {
                        try
                        {
                            ReadIEDParameters(refNso, SPAaddress, out SPAValue);
                            returnValue = true;
                        }
                        catch
                        {
                            returnValue = false;
                        }
                    }
                    else
                    {
                        returnValue = false;
                    }
                }
                // Only the first entry is used because exactly one address was requested.
                measurand.Value = SPAValue[0];
            }
            catch (Exception exc)
            {
                returnValue = false;
                throw (exc);
            }
            return returnValue;
        }

        /// <summary>
        /// Checks for the device Online Status
        /// </summary>
        /// <returns></returns>
        private bool IsDeviceOnline()
        {
            bool isDeviceOnline = false;
            string[] iedModuleName = null;
            // A one-element address list, so the reply array has a single entry that holds the
            // device's name for itself.
            string[] addr = { "F" };
            string userName = string.Empty;
            string path = string.Empty;

            // This lookup sits outside the try block below, so if refNso is null or the user
            // management tool cannot be obtained, the exception reaches the caller instead of
            // producing false.
            IPCMUserManagement userManagement = (IPCMUserManagement)refNso.Kernel.GetToolDescriptorInstance("UMS");
            userName = userManagement.GetUserName();
            try
            {
                ReadIEDParameters(refNso, addr, out iedModuleName); // Get the ModuleName, from F parameter
                // A null reply, or one of two characters or fewer, counts as no device:
                // OnDeviceOffline is raised, the timer is stopped and the result is false.
                if (iedModuleName[0] != null && iedModuleName[0].Length > 2)
                {
                    // Spaces are removed before the comparison, so a reply "XY 12" matches a
                    // module named "XY12".
                    path = iedModuleName[0].ToString().Replace(" ", "");
                    // GetModuleName caches its result on the first call, so every later check
                    // compares against that same value.
                    if (path == GetModuleName(refNso)) // Checking for the AObject ModuleName and IED ModuleName
                    {

                        try
                        {
                            // The file name comes from m_ModuleName, which GetModuleName filled on
                            // the line above.
                            string XMLPath = Path.Combine(SignalPath, m_ModuleName + ".xml");
                            // The signal XML is loaded, and the tick handler attached, only on the
                            // first successful check after InitializeSettings made the timer. This
                            // prevents the handler from being subscribed more than once. The poll
                            // interval set here can later be changed by SetRefreshingRate.
                            if (xmlHandler == null)
                            {
                                xmlHandler = new XMLHandling(XMLPath);
                                timerPollInterval.Interval = (xmlHandler.GetRefereshingRateValue());
                                timerPollInterval.Tick += new EventHandler(timerPollInterval_Tick);
                            }
                            // OnDeviceOnline is raised on every successful check, not only the
                            // first, so subscribers hear it on every tick.
                            if (OnDeviceOnline != null)
                            {
                                OnDeviceOnline();
                            }
                            isDeviceOnline = true;
                        }
                        catch (FileNotFoundException )
                        {
                                timerPollInterval.Enabled = false;
                            if (OnDeviceOffline != null)
                            {
                                OnDeviceOffline();
                            }
                            throw new PCMToolException(m_ResManager.GetString("fileError"), Constants.COMM_CAT);
                        }

                        catch (FileLoadException )
                        {
                            timerPollInterval.Enabled = false;

                            if (OnDeviceOffline != null)
                            {
                                OnDeviceOffline();
                            }
                            throw new PCMToolException(m_ResManager.GetString("fileError"), Constants.COMM_CAT);
                        }
                    }
                    else
                    {
                        // On a mismatch, only replies longer than seven characters raise
                        // OnDeviceOffline. A different reply of three to seven characters changes
                        // neither the timer nor the events, and the result is still false.
                        if (iedModuleName[0].Length > 7)
                        {
                            new PCMToolException(string.Format(m_ResManager.GetString("moduleMismatch"), refNso.Dso.GetPropertyValue("StationAddress"), m_ModuleName), Constants.COMM_CAT);
                            if (OnDeviceOffline != null)
                            {
                                OnDeviceOffline();
                            }

                            isDeviceOnline = false;
                        }
                    }
                }
                else
                {
                    if (OnDeviceOffline != null)
                    {
                        OnDeviceOffline();
                    }
                    timerPollInterval.Enabled = false;
                    isDeviceOnline = false;
                }
            }
            catch (Exception)
            {
                // Any failure, including a failed read of "F", lands here. Clearing iCommStatus
                // makes the next read begin a new session.
                isDeviceOnline = false;
                if (OnDeviceOffline != null)
                {
                    OnDeviceOffline();
                }

                iCommStatus = 0;
            }
            return isDeviceOnline;
        }

        /// <summary>
        /// Event Handler for Parameter Job Ready Events
        /// </summary>
        /// <param name="status"></param>
        /// <param name="description"></param>
        private void ParameterOnlineJobReadyEvent(ParameterJobStatus status, PCMParameterDescription[] description)
        {
            // Progress reports are ignored. Any other status, together with its results, is stored
            // and releases the waiter on mre.
            if (status != (ParameterJobStatus.ParameterProgressStatus))
            {
                onlineStatus = status;
                onlineDesc = description;
                mre.Set();
            }
        }

        /// <summary>
        /// Event Handler for Parameter Job Status Events
        /// </summary>
        /// <param name="status"></param>
        /// <param name="description"></param>
        /// <param name="count"></param>
        /// <param name="totalCount"></param>
        private void ParameterOnlineStatusEvent(ParameterJobStatus status, PCMParameterDescription[] description, int count, int totalCount)
        {
            // Unlike the ready handler above, this stores the status and releases mre on every
            // report, progress reports included.
            onlineStatus = status;
            onlineDesc = description;
            mre.Set();
        }

        #endregion

        #region Get Methods        

        /// <summary>
        /// Get the monitored signales for a respective page.
        /// </summary>
        /// <param name="pageName"></param>
        /// <param name="Signals"></param>
        /// <returns></returns>
        private bool GetMonitoredSignalsOfPage(string pageName, out Signal[] Signals)
        {
            // Always returns true. It needs xmlHandler loaded, which only a successful
            // IsDeviceOnline call does.
            Signals = xmlHandler.GetSignalsOfPage(pageName);
            return true;
        }

        /// <summary>
        /// To return the Protocol name
        /// </summary>
        /// <param name="nso"></param>
        ///  <returns></returns>
        private string GetProtocol(IPCMNavigatorStructureObject nso)
        {
            // Walks upward from the node of nso in the Bay structure to the first node that has a
            // "ProtocolName" property and returns that value. An empty string means no protocol
            // was found, and GetPagesAndDefaultConfiguration then shows the default page.
            bool flag = false;
            IPCMNavigatorStructureObject bayObject = null;
            string protocolName = "";
            // While the File structure is active, no lookup is made and the result is empty.
            if (!nso.Kernel.Navigator.ActiveStructure.Equals(DataStructureType.File))
            {
                IPCMNavigatorStructure[] allStructs = nso.Kernel.Navigator.GetStructures();
                IPCMNavigatorStructure configStructure = null;
                // The first structure of type Bay is taken. If there is none, configStructure
                // stays null, the GetObject call below throws, and the catch returns an empty
                // string.
                foreach (IPCMNavigatorStructure structure in allStructs)
                {
                    if (structure.StructureType.Equals(DataStructureType.Bay))
                    {
                        configStructure = structure;
                        break;
                    }
                }
                try
                {
                    
                    // Objects that do not belong to the Bay structure fall through and get an
                    // empty string.
                    if (((DataStructureObject)nso.Dso).DataStructureTypeCollection.Contains(DataStructureType.Bay))
                    {
                        bayObject = configStructure.GetObject(nso.Dso);
                        while (!flag)
                        {
                            // Each step, the start node included, first checks for a missing node
                            // or a bay-placed object; either one ends the walk with an empty
                            // string. If a parent node has ProtocolName "X", the loop stores "X"
                            // and then returns it.
                            if ((bayObject == null) || (bayObject.Dso.DataStructureObjectType.Equals(DataStructureObjectType.BayPlacedObject)))
                            {
                                return protocolName;
                            }
                            if (bayObject.Dso.HasProperty("ProtocolName"))
                            {
                                protocolName = ((string)bayObject.Dso.GetPropertyValue("ProtocolName"));
                                flag = true;
                            }
                            bayObject = bayObject.GetParent();
                        }
                        return protocolName;
                    }
                }
                catch
                {
                    protocolName = "";
                }
                return protocolName;
            }
            else return protocolName = "";
        }
        #endregion

        #region ComControl Methods

        /// <summary>
        /// This will read all the parameters related to the Channels and signals
        /// </summary>
        private void ReadAllParameters()
        {
            // Set before the lock is taken, so a tick already sees a read in progress while this
            // thread waits for the lock.
            m_check = true;
            lock (this)
            {
                try
                {
                    // Each module is read with one parameter job. Addresses are gathered channel
                    // by channel and then signal by signal, and the replies come back in that
                    // order, so the running index i below matches each value to its signal.
                    foreach (Module mod in signalsToBeRead)
                    {
                        ArrayList aryList = new ArrayList();
                        foreach (Channel ch in mod.Channels)
                        {
                            foreach (Signal sig in ch.Signals)
                            {
                                aryList.Add((sig.ConfigReference).ToString());

                            }
                        }
                        string[] arr = (string[])aryList.ToArray(typeof(string));
                        string[] val = null;
                        bool b = false;
                        try
                        {
                            ReadIEDParameters(refNso, arr, out val);
                            b = true;
                        }
                        catch
                        {
                            // On failure the device is checked again, and the read is retried once
                            // unless m_stoppedMonitoring is set. A PCMToolException on the retry
                            // ends the whole pass with m_check cleared, leaving the remaining
                            // modules as they were.
                            if (IsDeviceOnline() && !m_stoppedMonitoring)
                            {
                                try
                                {
                                    ReadIEDParameters(refNso, arr, out val);
                                    b = true;
                                }
                                catch (PCMToolException )
                                {
                                    m_check = false;
                                    return;
                                }
                                catch
                                {
                                    b = false;
                                }
                            }
                            else
                            {
                                b = false;
                            }
                        }
                        if (b)
                        {
                            int i = 0;
                            foreach (Channel ch in mod.Channels)
                            {
                                foreach (Signal sig in ch.Signals)
                                {
                                    // For binary signals, "0" becomes false and any other reply
                                    // becomes true. Other types keep the trimmed reply string as
                                    // it came.
                                    if (sig.Type.StartsWith("Binary"))
                                    {
                                        if (val[i] == "0")//format changed to show as per the device type
                                        {
                                            sig.Value = false;
                                        }
                                        else
                                        {
                                            sig.Value = true;
                                        }

                                    }
                                    else
                                    {
                                        sig.Value = val[i];
                                    }
                                    sig.IsValid = true;

                                    i++;
                                }
                            }

                        }
                        else
                        {
                            // When a module cannot be read, each of its signals gets a placeholder
                            // and IsValid false. Binary signals become true; other signals become
                            // zero with as many zeros after the dot as NumberOfDigitsAfterComma,
                            // so 2 gives "0." padded to length 4, which is "0.00", and 0 gives
                            // "0".
                            foreach (Channel ch in mod.Channels)
                            {
                                foreach (Signal sig in ch.Signals)
                                {
                                    string initialValue = string.Empty;
                                    if (sig.NumberOfDigitsAfterComma > 0)
                                    {
                                        initialValue = "0" + ".";
                                    }
                                    else
                                    {
                                        initialValue = "0";
                                    }
                                    // A signal with a null Type keeps its old value but is still
                                    // marked invalid below.
                                    if ((sig.Type) != null)
                                    {
                                     if (sig.Type.StartsWith("Binary"))
                                    {
                                        sig.Value = true;
                                    }
                                    else
                                    {
                                        initialValue = initialValue.PadRight(initialValue.Length + sig.NumberOfDigitsAfterComma, '0');
                                        sig.Value = initialValue;
                                    }
                                    }

                                    sig.IsValid = false;
                                }
                            }
                        }

                    }
                }
                catch (Exception exc)
                {
                    // m_check is cleared before rethrowing, so later ticks can start reads again.
                    m_check = false;
                    throw (exc);
                }
                m_check = false;
            }
        }

        /// <summary>
        /// Reads the File from the Device
        /// </summary>
        /// <param name="nso"></param>
        /// <param name="SPAAddress"></param>
        /// <param name="SPAValue"></param>
        /// <param name="fType"></param>
        /// <param name="fName"></param>
        private void ReadFileFromIED(IPCMNavigatorStructureObject nso, string[] SPAAddress, out string SPAValue,
            FileType fType, string fName)
        {
            try
            {
                // A session is begun if none is open. If the reservation fails, a message object
                // is created and the method returns with SPAValue null.
                SPAValue = null;
                if (iCommStatus < 1)
                {
                    PCMReservationInfo rsvInfo = communicationWrapper.BeginSession(((IPCMNavigatorStructureObject)nso), "127.0.0.1", "SignalMonitoringDispatcher", "xx");
                    if ((rsvInfo != null) && (rsvInfo.Status == ReservationStatus.OK))
                    {
                        iCommStatus = 1;
                    }
                    else
                    {
                        new PCMToolMessage("Communication Session could not be started", 0);
                        return;
                    }
                }
                // Creating file description object and set it here. This object is given as send/receive buffer to the PCMCommunicationWrapper:
                PCMFileDescription fileDescription = new PCMFileDescription(fType, fName);
                mre.Reset();
                // The file job gets long retry settings, which are set back to one try with
                // minimal delay once the wait ends.
                communicationWrapper.RetryCount = 20; //Retry Value based on testing the EIt's and Noies.
                communicationWrapper.RetryDelay = 3000;
                communicationWrapper.StartFileReadJob(fileDescription, 0);
                // With no timeout, this blocks until FileJobReadyEvent or FileStatusEvent sets
                // mre.
                bool retVal = mre.WaitOne();
                communicationWrapper.RetryCount = 1;
                communicationWrapper.RetryDelay = 1;

                if (!retVal) //Check if read job finished.
                {
                    throw new PCMToolException(m_ResManager.GetString("communicationFailed"), 0);
                }

                // Only Ready gives a result, with the file bytes decoded as ASCII into SPAValue;
                // FileClosed and every other status throw.
                switch (fileJobStatus) //check the result value.
                {
                    case FileJobStatus.Ready:
                        {
                            System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
                            SPAValue = (new string(encoding.GetChars(fileJobDesc.Bytes)));
                        }
                        break;
                    case FileJobStatus.FileClosed:
                        throw new PCMToolException(m_ResManager.GetString("communicationFailed"), 0);
                    default:
                        throw new PCMToolException(m_ResManager.GetString("communicationFailed"), 0);
                }
            }
            catch
            {
                // Every failure, the status exceptions above included, is replaced by one generic
                // PCMToolException, so the resource message is not passed on to the caller.
                throw new PCMToolException("Communication interupted", Constants.EXC_CAT);
            }
        }

        /// <summary>
        /// Reads the Parameter from the device. Single or Multiple
        /// </summary>
        /// <param name="nso"></param>
        /// <param name="SPAAddress"></param>
        /// <param name="SPAValue"></param>
        private void ReadIEDParameters(IPCMNavigatorStructureObject nso,
                                       string[] SPAAddress, out string[] SPAValue)
        {
            // Serializes parameter jobs, because they all share mre, jobStatus and jobDesc. The
            // lock is re-entrant, so the nested calls from ReadAllParameters and IsDeviceOnline on
            // the same thread do not block.
            lock (this)
            {
                // One result slot per requested address. If no session can be begun, the method
                // returns with every slot still null.
                SPAValue = new string[SPAAddress.Length];
                PCMParameterDescription[] SPAReadParams = new PCMParameterDescription[SPAAddress.Length];
                string SPA = "XXX";
                try
                {
                    // A session is begun on demand and marked open only when the reservation
                    // status is OK.
                    if (iCommStatus < 1)
                    {
                        PCMReservationInfo rsvInfo = communicationWrapper.BeginSession(((IPCMNavigatorStructureObject)nso),
                        "127.0.0.1", "SignalMonitoringDispatcher", "xx");
                        if ((rsvInfo != null) && (rsvInfo.Status == ReservationStatus.OK))
                        {
                            iCommStatus = 1;
                        }
                    }
                    if (iCommStatus > 0)
                    {
                        if (SPA.Length != 0)
                        {
                            SPAReadParams = new PCMParameterDescription[SPAAddress.Length];
                            for (int ss = 0; ss < SPAAddress.Length; ss++)
                            {
                                SPAReadParams[ss] = new PCMParameterDescription(SPAAddress[ss]);
                            }
                            bool flag = false;
                            // When the first address is "F", the job runs with 30 retries at 1
                            // second apart; any other read runs with 3 retries at 10 seconds
                            // apart. In both cases the wait on mre ends after 30 seconds at most.
                            if (SPAReadParams[0].Name == "F")
                            {
                                mre.Reset();
                                communicationWrapper.RetryCount = 30; //Retry Value based on testing the EIt's and Noies.
                                communicationWrapper.RetryDelay = 1000;
                                communicationWrapper.StartParameterReadJob(SPAReadParams, ParameterJobControl.Direct);
                                flag = mre.WaitOne(30000, false);//Time out of 30 seconds.
                            }
                            else
                            {
                                mre.Reset();
                                communicationWrapper.RetryCount = 3; //Retry Value based on testing the EIt's and Noies.
                                communicationWrapper.RetryDelay = 10000;
                                communicationWrapper.StartParameterReadJob(SPAReadParams, ParameterJobControl.Direct);
                                flag = mre.WaitOne(30000, false);//Time out of 30 seconds.
                            }

                            // A false flag means the wait timed out. That case and any final
                            // status other than Done both throw a plain Exception, which callers
                            // treat as a failed read and retry after IsDeviceOnline.
                            if (flag)
                            {
                                ParameterJobStatus status = jobStatus;
                                if (status == ParameterJobStatus.Done)
                                {
                                    for (int ss = 0; ss < SPAValue.Length; ss++)
                                    {
                                        // jobDesc needs at least as many entries as addresses were
                                        // requested, since it is indexed by the same position.
                                        SPAValue[ss] = jobDesc[ss].Value.ToString().Trim();
                                    }
                                }
                                else
                                {
                                    throw new Exception();
                                }
                            }
                            else
                            {
                                throw new Exception();
                            }
                        }
                    }
                    else
                    {
                        new PCMToolMessage("Communication Session Could not be started", 0);
                        return;
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Event Handler for the timer tick event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void timerPollInterval_Tick(object sender, EventArgs e)
        {
            // Runs on the timer's thread and does nothing while a read is still in progress
            // (m_check).
            if (configToBeMonitored != null && configToBeMonitored.Length > 0)
            {
                if (!m_check)
                {
                    StartReading();
                    // This event is raised as soon as the worker has been started, so it still
                    // carries the values from the previous pass; the worker raises it again when
                    // its read has finished.
                    if (OnNewValuesAvailable != null)
                    {
                        OnNewValuesAvailable(new UpdatedValuesEventArgs(signalsToBeRead));
                    }
                }
            }
        }

        ///<summary>
        ///A method that invokes a separate thread to read the values
        ///</summary>
        private void StartReading()
        {
            // IsDeviceOnline performs a synchronous "F" read on the calling thread before any
            // worker starts; if the device is not confirmed, no read starts on this tick.
            if (IsDeviceOnline())
            {
                // The worker reads a snapshot reference of the monitored modules taken at this
                // point.
                signalsToBeRead = configToBeMonitored;
                if (ReadThread != null)
                {
                    ReadThread.Abort();
                    GC.Collect(GC.GetGeneration(ReadThread));
                }
                ReadThread = new Thread(new ThreadStart(ReadParameters));
                // The worker runs in a multithreaded apartment and calls ReadParameters.
                ReadThread.SetApartmentState(ApartmentState.MTA);
                ReadThread.Start();
            }
        }

        /// <summary>
        /// Body of the worker thread. After the read it raises OnNewValuesAvailable on this worker
        /// thread, so handlers may run off the UI thread.
        /// </summary>
        private void ReadParameters()
        {
            ReadAllParameters();
            if (OnNewValuesAvailable != null)
            {
                OnNewValuesAvailable(new UpdatedValuesEventArgs(signalsToBeRead));
            }
        }

        /// <summary>
        /// Gets Modulename from the Object Structure for Cross Check
        /// </summary>
        /// <param name="selectedNso"></param>
        /// <returns></returns>
        private string GetModuleName(IPCMNavigatorStructureObject selectedNso)
        {
            // The name is computed only while the cache is empty. If the search finds nothing, the
            // empty result is stored, so the next call searches again.
            if (m_ModuleName == string.Empty)
            {
                string moduleName = string.Empty;

                // The object's own "Module-Name" property is preferred. Without it, child nodes
                // two levels down are searched for a node of type code 406 that has a "FunctionID"
                // property.
                if (selectedNso.Dso.HasProperty("Module-Name"))
                {
                    moduleName = selectedNso.Dso.GetPropertyValue("Module-Name").ToString();
                }
                else
                {
                    IPCMNavigatorStructureObject[] objarray = null;
                    objarray = selectedNso.GetAllNodesOnObject();
                    bool flag = false;
                    if (objarray.Length > 0)
                    {
                        foreach (IPCMNavigatorStructureObject nsoSPAProt in objarray)
                        {
                            IPCMNavigatorStructureObject[] arrNso = nsoSPAProt.GetAllNodesOnObject();
                            foreach (IPCMNavigatorStructureObject nsoSPAdns0 in arrNso)
                            {
                                if ((int)nsoSPAdns0.PCMObjectType.Type == 406)
                                {
                                    string str = string.Empty;
                                    if (nsoSPAdns0.Dso.HasProperty("FunctionID"))
                                    {
                                        str = nsoSPAdns0.Dso.GetPropertyValue("FunctionID").ToString();
                                        // The module name is the text before the first "_", so
                                        // "ABC_1" gives "ABC". A FunctionID with no "_" makes
                                        // IndexOf return -1 and Substring throw.
                                        moduleName = str.Substring(0, (str.IndexOf("_")));
                                        flag = true;
                                        break;
                                    }
                                }

                            }

                            // code added to break inner loop and control the outer loop
                            if (flag == true)
                                break;

                        }
                    }

                }
                m_ModuleName = moduleName;
                return moduleName;
            }
            else
            {
                return m_ModuleName;
            }
        }

        /// <summary>
        /// To Create the Default Page
        /// </summary>
        /// <returns></returns>
        private Page[] CreateDefaultPage()
        {
            // Builds one placeholder page holding one module, one channel and one invalid signal,
            // all named with the "defaul" resource string. GetSignalValues recognizes this module
            // by that name and skips reading it.
            Page[] pages = new Page[1];
            pages[0] = new Page((m_ResManager.GetString("defaul")), 1);
            pages[0].Modules = new Module[1];
            pages[0].Modules[0] = new Module(m_ResManager.GetString("defaul"));
            pages[0].Modules[0].Type = (m_ResManager.GetString("defaul"));
            pages[0].Modules[0].Slot = (m_ResManager.GetString("defaul"));
            pages[0].Modules[0].Channels = new Channel[1];
            pages[0].Modules[0].Channels[0] = new Channel(pages[0].Modules[0], 1, ChannelType.Unknown, false, (m_ResManager.GetString("defaul")));
            pages[0].Modules[0].Channels[0].Signals = new Signal[1];
            pages[0].Modules[0].Channels[0].Signals[0] = new Signal((m_ResManager.GetString("defaul")), pages[0].Modules[0].Channels[0], (m_ResManager.GetString("defaul")));
            pages[0].Modules[0].Channels[0].Signals[0].IsValid = false;
            pages[0].Modules[0].Channels[0].Signals[0].ConfigReference = ((object)(m_ResManager.GetString("defaul")));
            pages[0].Modules[0].Channels[0].Signals[0].Unit = "-";
            pages[0].Modules[0].Channels[0].Signals[0].NumberOfDigits = 1;
            pages[0].Modules[0].Channels[0].Signals[0].NumberOfDigitsAfterComma = 0;
            return pages;
        }

        /// <summary>
        /// Initialize all the settings/parameters.
        /// </summary>
        private void InitializeSettings()
        {
            // Creates a new wrapper with its four callbacks, a new timer with no tick handler yet,
            // and a new mre. Clearing xmlHandler makes the next successful IsDeviceOnline call
            // load the XML again and attach the tick to this new timer.
            strConfigModules = string.Empty;
            iCommStatus = 0;
            string logFile = string.Empty;

            try
            {
                communicationWrapper = new PCMCommunicationWrapper();
                // Both parameter callbacks store jobStatus and jobDesc; both file callbacks store
                // fileJobStatus. Each releases the waiter only on a final status.
                communicationWrapper.PCMParameterJobReadyEventHandler = new PCMParameterJobReadyEvent(ParameterJobReadyEvent);
                communicationWrapper.PCMParameterJobStatusEventHandler = new PCMParameterJobStatusEvent(ParameterStatusEvent);
                communicationWrapper.PCMFileJobReadyEventHandler = new PCMFileJobReadyEvent(FileJobReadyEvent);
                communicationWrapper.PCMFileJobStatusEventHandler = new PCMFileJobStatusEvent(FileStatusEvent);
                timerPollInterval = new System.Windows.Forms.Timer();
            }
            catch
            {
                throw new PCMToolException("Communication interupted", Constants.EXC_CAT);
            }
            mre = new ManualResetEvent(false);
            configToBeMonitored = null;
            xmlHandler = null;
        }

        /// <summary>
        /// End the Communication Session
        /// </summary>
        private void EndSession()
        {
            // The flag is cleared first, so the next read begins a new session. When no wrapper
            // was ever created, only the flag changes.
            iCommStatus = 0;
            if (communicationWrapper != null)
                communicationWrapper.EndSession();
        }

        /// <summary>
        /// File Read Job Ready Event
        /// </summary>
        /// <param name="status"></param>
        /// <param name="description"></param>
        private void FileJobReadyEvent(FileJobStatus status, PCMFileDescription description)
        {
            // FileClosed is left to FileStatusEvent; any other status from this callback is stored
            // with its description and releases the waiter.
            if (status != FileJobStatus.FileClosed)
            {
                fileJobStatus = status;
                fileJobDesc = description;
                mre.Set();
            }
        }

        /// <summary>
        /// File Read Job Status Event
        /// </summary>
        /// <param name="status"></param>
        private void FileStatusEvent(FileJobStatus status)
        {
            // Only FileClosed releases the waiter here, and ReadFileFromIED then throws for that
            // status.
            if (status == FileJobStatus.FileClosed)
            {
                fileJobStatus = status;
                mre.Set();
            }
        }

        /// <summary>
        /// Parameter Read Job Ready Event
        /// </summary>
        /// <param name="status"></param>
        /// <param name="description"></param>
        private void ParameterJobReadyEvent(ParameterJobStatus status, PCMParameterDescription[] description)
        {
            // This handler and ParameterStatusEvent apply the same filter. Whichever brings a
            // final status first releases mre, and ReadIEDParameters then reads jobStatus and
            // jobDesc.
            if (status != ParameterJobStatus.ParameterProgressStatus)
            {
                jobStatus = status;
                jobDesc = description;
                mre.Set();
            }
        }

        /// <summary>
        /// Parameter Read Job Status Event
        /// </summary>
        /// <param name="status"></param>
        /// <param name="description"></param>
        /// <param name="count"></param>
        /// <param name="totalCount"></param>
        private void ParameterStatusEvent(ParameterJobStatus status, PCMParameterDescription[] description, int count, int totalCount)
        {

            // Progress reports (ParameterProgressStatus) do not release the waiter; the final
            // status comes through ParameterJobReadyEvent.
            if (status != ParameterJobStatus.ParameterProgressStatus)
            {
                jobStatus = status;
                jobDesc = description;
                mre.Set();
            }
        }

        #endregion

        #region IPCMSignalMonitoringDispatcher Members

        /// <summary>
        /// Interface for Init Signal Monitoring Handling.
        /// called after SignalMonitoringDispatcher component is created.
        /// This operation allows the component to set internal variables e.g. to store the NSO.
        /// </summary>
        /// <param name="nso">IPCMNavigatorStructureObject</param>
        /// <returns>true, if operation was successful, false otherwise</returns>
        /// 
        public bool InitSignalMonitoringHandling(IPCMNavigatorStructureObject nso)
        {
            // Only sets SignalPath, joining the navigator object's "FolderPath" with "Signals".
            // For example, a FolderPath of "D:\Tool" gives "D:\Tool\Signals". If FolderPath cannot
            // be read, the result is false.
            bool isDone = false;
            try
            {
                SignalPath = Path.Combine(GetAssemblyFolderPath(nso), SIGNALSFILE_PATH);
                isDone = true;
            }
            catch
            {
                new PCMToolException(m_ResManager.GetString("fileError"), Constants.COMM_CAT);
                isDone = false;
            }
            return isDone;
        }

        /// <summary>
        /// Operation declaration.
        /// called before SignalMonitoringDispatcher component is destroyed.
        /// This operation allows the component to do some clean up before being destroyed.
        /// </summary>
        /// <param name="nso">IPCMNavigatorStructureObject</param>
        /// <returns>true, if operation was successful, false otherwise</returns>
        public bool StopSignalMonitoringHandling(IPCMNavigatorStructureObject nso)
        {
            // Stops the timer and aborts any running read before the session is ended, so no read
            // runs against a closed session. After this call the timer is null, and
            // SetRefreshingRate or SetValuesToBeMonitored start and set no timer until
            // InitializeSettings runs again.
            System.Threading.ThreadPriority priority = System.Threading.Thread.CurrentThread.Priority;
            // The caller's priority, saved on the line above, is restored just before returning.
            System.Threading.Thread.CurrentThread.Priority = System.Threading.ThreadPriority.Highest;
            if (timerPollInterval != null)
                timerPollInterval.Enabled = false;
            timerPollInterval = null;
            if (ReadThread != null)
            {
                ReadThread.Abort();
                ReadThread = null;
            }
            // With these cleared, IsDeviceOnline and the reads need
            // GetPagesAndDefaultConfiguration to supply a navigator object again.
            configToBeMonitored = null;
            displayStruct = null;
            refNso = null;
            ResPath = null;
            EndSession();
            iCommStatus = 0;
            System.Threading.Thread.CurrentThread.Priority = priority;
            return true;
        }

        /// <summary>
        /// This is used to Change the Reference Channel
        /// </summary>
        /// <param name="channel"></param>
        /// <returns></returns>
        public bool ChangeReferenceChannel(ref Channel channel)
        {
            // Reference channels, value modes, forcing and unforcing are not supported; this
            // member and the others like it return false and change nothing.
            return false;
        }

        /// <summary>
        /// This is used to Change the Display Mode
        /// </summary>
        /// <param name="valueMode"></param>
        /// <returns></returns>
        public bool ChangeValueMode(ValueMode valueMode)
        {
            return false;
        }

        /// <summary>
        /// Force Signals
        /// </summary>
        /// <param name="signal"></param>
        /// <returns></returns>
        public bool ForceSignalValue(ref Signal signal)
        {
            return false;
        }

        /// <summary>
        /// Get Current Reference Channel
        /// </summary>
        /// <param name="channel"></param>
        /// <returns></returns>
        public bool GetCurrentReferenceChannel(ref Channel channel)
        {
            return false;
        }

        /// <summary>
        /// Get Current Value Mode
        /// </summary>
        /// <param name="valueMode"></param>
        /// <returns></returns>
        public bool GetCurrentValueMode(ref ValueMode valueMode)
        {
            return false;
        }

        /// <summary>
        /// Called to retrieve the Pages and Default configuration from the created Structures
        /// </summary>
        /// <param name="nso"></param>
        /// <param name="Pages"></param>
        /// <param name="defaultValueMode"></param>
        /// <param name="monitoringCapability"></param>
        /// <param name="isDeviceOnline"></param>
        /// <returns></returns>
        public bool GetPagesAndDefaultConfiguration(IPCMNavigatorStructureObject nso, ref Page[] Pages,
                                                    ref ValueMode defaultValueMode, ref int monitoringCapability,
                                                    ref bool isDeviceOnline)
        {
            string protName = string.Empty;
            string[] IEDModuleName = null;
            Signal[] signals = null;
            // With a null nso, nothing is loaded and Pages is left as passed. The last lines still
            // use timerPollInterval, so it must exist from an earlier call.
            if (nso != null)
            {
                refNso = nso;
                // With no protocol, the default page is returned before InitializeSettings, so any
                // wrapper and timer from an earlier call stay as they were.
                if ((GetProtocol(nso)) == "")
                {
                    Pages = CreateDefaultPage();
                    return false;
                }
                // Must come before IsDeviceOnline, which needs the wrapper, the timer and mre made
                // here, and which loads the xmlHandler that GetPages uses.
                InitializeSettings();
                isDeviceOnline = IsDeviceOnline();
                if (isDeviceOnline)
                {
                    new PCMToolMessage(string.Format(m_ResManager.GetString("deviceOnline"), nso.Dso.GetPropertyValue("StationAddress")), 0);
                    displayStruct = xmlHandler.GetPages();
                    int pageNo = 1;
                    // All signal addresses of a page are read in one job, and the reply array
                    // IEDModuleName holds their values in address order.
                    foreach (Page page in displayStruct)
                    {
                        // Only the first module of each page is filled, with each signal becoming
                        // its own channel.
                        Module module = page.Modules[0];
                        if (!(GetMonitoredSignalsOfPage(page.Name, out signals)))
                        {
                            return false;
                        }
                        string[] addune = new string[signals.Length];
                        int dy = 0;
                        for (dy = 0; dy < signals.Length; dy++)
                        {
                            addune[dy] = (signals[dy].ConfigReference).ToString();
                        }
                        try
                        {
                            ReadIEDParameters(nso, addune, out IEDModuleName);
                        }
                        catch
                        {
                            // A failed read is retried once. If the retry fails or the device is
                            // not confirmed, the loop ends with isDeviceOnline false and the later
                            // pages stay unfilled.
                            if (IsDeviceOnline())
                            {
                                try
                                {
                                    ReadIEDParameters(nso, addune, out IEDModuleName);
                                    isDeviceOnline = true;
                                }
                                catch
                                {
                                    isDeviceOnline = false;
                                    break;
                                }
                            }
                            else
                            {
                                isDeviceOnline = false;
                                break;
                            }
                        }
                        module.Channels = new Channel[addune.Length];
                        for (dy = 0; dy < addune.Length; dy++)
                        {
                            module.Channels[dy] = xmlHandler.GetChannelOfSignal(page.Name, signals[dy].Name);
                            module.Channels[dy].Parent = module;
                            module.Channels[dy].Number = dy;
                            module.Channels[dy].IsReferenceChannel = false;
                            module.Channels[dy].Signals = new Signal[1];
                            module.Channels[dy].Signals[0] = new Signal("Sign" + dy, module.Channels[dy],
                             "sign" + dy + " type");
                            // Binary values map "0" to false and anything else to true, with unit
                            // "N/A" and no digits. Other types keep the reply string and take
                            // their unit and digit counts from the XML signal.
                            if (signals[dy].Type.StartsWith("Binary"))
                            {
                                if (IEDModuleName[dy] == "0")
                                {
                                    module.Channels[dy].Signals[0].Value = false;
                                }
                                else
                                {
                                    module.Channels[dy].Signals[0].Value = true;
                                }
                                module.Channels[dy].Signals[0].Unit = "N/A";
                                module.Channels[dy].Signals[0].NumberOfDigits = 0;
                                module.Channels[dy].Signals[0].NumberOfDigitsAfterComma = 0;
                            }
                            else
                            {
                                module.Channels[dy].Signals[0].Value = IEDModuleName[dy];

                                module.Channels[dy].Signals[0].Unit = signals[dy].Unit;
                                module.Channels[dy].Signals[0].NumberOfDigits = signals[dy].NumberOfDigits;
                                module.Channels[dy].Signals[0].NumberOfDigitsAfterComma = signals[dy].NumberOfDigitsAfterComma;
                            }
                            module.Channels[dy].Signals[0].Name = signals[dy].Name.Trim();
                            module.Channels[dy].Signals[0].ConfigReference = ((object)addune[dy]); //Adding the Off-set value as ConfigureRefernce into Channels signals
                            module.Channels[dy].Signals[0].Type = signals[dy].Type;
                            module.Channels[dy].Signals[0].Number = 1;
                        }
                        // Names are translated through the language resources. The page then takes
                        // the module's name and, as its number, the module's Slot, which must
                        // parse as an integer: a Slot of "3" gives page 3, and a non-numeric Slot
                        // makes Convert.ToInt32 throw.
                        MakeLanguageMappings(ref module);
                        page.Name = module.Name;
                        page.Number = System.Convert.ToInt32(module.Slot.ToString());
                        pageNo++;
                    }
                    Pages = displayStruct;
                    // If any page could not be read, all built pages are dropped and the default
                    // page is returned instead.
                    if (!isDeviceOnline)
                    {
                        if (OnDeviceOffline != null)
                        {
                            OnDeviceOffline();
                        }
                        new PCMToolMessage(string.Format(m_ResManager.GetString("deviceOffline"), nso.Dso.GetPropertyValue("StationAddress")) + "Some signals cannot be read", 0);
                        Pages = CreateDefaultPage();
                    }
                }
                else
                {
                    new PCMToolMessage(string.Format(m_ResManager.GetString("deviceOffline"), nso.Dso.GetPropertyValue("StationAddress")), 0);
                    Pages = CreateDefaultPage();
                }
            }
            // The value mode is always Secondary. The timer is stopped here and starts again only
            // when SetValuesToBeMonitored gets a non-empty array.
            currentDisplayMode = ValueMode.Secondary;
            defaultValueMode = currentDisplayMode;
            timerPollInterval.Enabled = false;
            return isDeviceOnline;
        }

        /// <summary>
        /// This is used to get the Refereshing Rate boundaries
        /// </summary>
        /// <param name="minRateInMilliSecond"></param>
        /// <param name="maxRateInMilliSecond"></param>
        /// <returns></returns>
        public bool GetRefreshingRateBoundaries(ref double minRateInMilliSecond, ref double maxRateInMilliSecond)
        {
            bool isSuccess = false;
            try
            {
                IDictionaryEnumerator en = xmlHandler.GetRefereshingRateBoundaries().GetEnumerator();
                en.Reset();
                while (en.MoveNext())
                {
                    if (en.Key.ToString() == "MinValue")
                        minRateInMilliSecond = Convert.ToDouble(en.Value.ToString());
                    else
                        maxRateInMilliSecond = Convert.ToDouble(en.Value.ToString());
                }
            }
            catch
            {
                // Reached when xmlHandler is not loaded yet or a value cannot be parsed. One
                // boundary may already have been written before the failure.
                new PCMToolMessage("Failed To set The Referesh Rate Values", 0);
                return isSuccess;
            }

            isSuccess = true;
            return isSuccess;
        }

        /// <summary>
        /// Called to get the Signale values
        /// </summary>
        /// <param name="allSignalSupervised"></param>
        /// <returns></returns>
        public bool GetSignalValues(ref Module[] allSignalSupervised)
        {
            try
            {
                // Assumes at least one module is present; an empty array throws. That exception is
                // caught and reported, and the method returns false.
                if (allSignalSupervised[0].Name.ToUpperInvariant() == m_ResManager.GetString("defaul").ToUpperInvariant())
                {
                    return true;
                }
                // Reads happen synchronously on the calling thread and replace signalsToBeRead,
                // the same field the timer's worker reads.
                signalsToBeRead = allSignalSupervised;
                if (IsDeviceOnline())
                {
                    ReadAllParameters();
                    if (OnNewValuesAvailable != null)
                    {
                        OnNewValuesAvailable(new UpdatedValuesEventArgs(signalsToBeRead));
                    }
                }
                else
                {
                    // An offline device produces a message but the method still returns true.
                    new PCMToolMessage(string.Format(m_ResManager.GetString("deviceOffline"), refNso.Dso.GetPropertyValue("StationAddress")), 0);
                }
            }
            catch (Exception ex)
            {
                new PCMToolMessage(ex.Message, Constants.EXCEPTION_CATEGORY);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Set Refreshing Rate
        /// </summary>
        /// <param name="milliseconds"></param>
        /// <returns></returns>
        public bool SetRefreshingRate(ref double milliseconds)
        {
            // Accepted rates run from 500 to 10000 ms, bounds included. Outside that range a
            // message is shown and OnCriticalErrorReport receives the bounds in seconds, 0.5 and
            // 10, and the result is false.
            if ((milliseconds < 500) || (milliseconds > 10000))
            {
                new PCMToolMessage(m_ResManager.GetString("failedRefRate"), 0);
                if (OnCriticalErrorReport != null)
                {
                    OnCriticalErrorReport(new CriticalErrorReportEventArgs(string.Format(m_ResManager.GetString("refRateFast"), 500 / 1000.0, 10000 / 1000.0)));
                }
                return false;
            }
            if (timerPollInterval != null)
                timerPollInterval.Interval = (int)milliseconds;
            return true;
        }

        /// <summary>
        /// Set Module Type Signals to be monitored
        /// </summary>
        /// <param name="valuesToBeMonitored"></param>
        /// <returns></returns>
        public bool SetValuesToBeMonitored(Module[] valuesToBeMonitored)
        {
            // A null array throws here. A non-empty array enables an existing timer and stores the
            // modules; an empty one stops the timer and clears the session flag but leaves the
            // previous modules stored. The result is always true.
            if (valuesToBeMonitored.Length > 0)
            {
                if (timerPollInterval != null && !timerPollInterval.Enabled)
                {
                    timerPollInterval.Enabled = true;
                }
                configToBeMonitored = valuesToBeMonitored;
            }
            else
            {
                if (timerPollInterval != null && timerPollInterval.Enabled)
                {
                    timerPollInterval.Enabled = false;
                }
                iCommStatus = 0;
            }
            return true;
        }

        /// <summary>
        /// Unforcing is not supported; this and UnForceSignalValue return false.
        /// </summary>
        public bool UnforceAll(ref Module[] fullSpectrum)
        {
            return false;
        }

        public bool UnForceSignalValue(ref Signal signal)
        {
            return false;
        }

        #endregion
        #region language mapping
        private bool MakeLanguageMappings(ref Module module)
        {
            ResourceManager resManager;
            try
            {
                // The path is SignalPath\Language Support\<language>\IEC\<module>.resources. A
                // culture of "fr-FR" gives the "fr" folder, and when that file does not exist the
                // "EN" folder is used without checking that its file exists.
                ResPath = Path.Combine(Path.Combine(Path.Combine(Path.Combine(SignalPath, LANGUAGE_FILE_PATH),
                                                                    GetLanguage()), GetStandard()), m_ModuleName
                                                                                                    + ".resources");

                // Fall back to the English resources
                if (!File.Exists(ResPath))
                {
                    ResPath = Path.Combine(Path.Combine(Path.Combine(Path.Combine(SignalPath, LANGUAGE_FILE_PATH),
                                                                    "EN"), GetStandard()), m_ModuleName
                                                                                           + ".resources");
                }
            }
            catch (Exception e)
            {
                new PCMToolException(e);
                return false;
            }

            try
            {
                // A file-based manager takes the base name without extension and the directory;
                // the resource file itself is only opened on the first lookup.
                resManager = ResourceManager.CreateFileBasedResourceManager(Path.GetFileNameWithoutExtension(ResPath), Path.GetDirectoryName(ResPath), null);
            }
            catch (Exception e)
            {
                new PCMToolException(e);
                return false;
            }
            try
            {
                string mapping = null;
                Module moduleObj = module;
                Channel[] chArray = moduleObj.Channels;
                foreach (Channel funcObj in chArray)
                {
                    Signal[] signalArray = funcObj.Signals;
                    foreach (Signal signalObj in signalArray)
                    {
                        // Each signal name, then each channel name, then the module name is
                        // replaced when the resources hold an entry for it; names with no entry
                        // stay unchanged.
                        if ((mapping = resManager.GetString(signalObj.Name)) != null)
                        {
                            signalObj.Name = mapping;
                        }
                    }
                    if ((mapping = resManager.GetString(funcObj.Name)) != null)
                    {
                        funcObj.Name = mapping;
                    }
                }
                if ((mapping = resManager.GetString(moduleObj.Name)) != null)
                {
                    moduleObj.Name = mapping;
                }
            }
            catch (Exception e)
            {
                // A lookup failure, such as a missing resource file, ends the translation part way
                // through and returns false, so some names may already be translated.
                resManager.ReleaseAllResources();
                resManager = null;
                new PCMToolException(e);
                return false;
            }
            // Releasing the resources closes the files opened for the lookups.
            resManager.ReleaseAllResources();
            resManager = null;
            return true;
        }

        private string GetLanguage()
        {
            string language = "";
            try
            {
                IPCMUserManagement userManagement = (IPCMUserManagement)refNso.Kernel.GetToolDescriptorInstance("UMS");
                // Takes the first two letters of the culture name, so "de-DE" gives "de". A
                // culture with a shorter name makes Substring throw, and any failure or an empty
                // result gives "EN".
                language = userManagement.GetCurrentCulture().Name.Substring(0, 2);
            }
            catch { }
            if (language == "")
                return "EN";
            else
                return language;
        }

        private string GetStandard()
        {
            // Always "IEC", which selects the standard folder in the resource path.
            return "IEC";
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Ends the communication session
        /// </summary>
        public void Dispose()
        {
            // Only the session is ended; the timer and any worker thread are left as they are.
            EndSession();
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised by SetRefreshingRate when the requested rate is outside 500 to 10000 ms.
        /// </summary>
        public event CriticalErrorReportHandler OnCriticalErrorReport;

        /// <summary>
        /// Raised by IsDeviceOnline on a missing or mismatched device, a file error or a failed
        /// read, and by GetPagesAndDefaultConfiguration when a page cannot be read.
        /// </summary>
        public event DeviceOfflineHandler OnDeviceOffline;

        /// <summary>
        /// Raised by IsDeviceOnline each time the device reports the expected module and the XML is
        /// loaded.
        /// </summary>
        public event DeviceOnlineHandler OnDeviceOnline;

        /// <summary>
        /// Raised by the timer tick, by the worker thread after each read and by GetSignalValues,
        /// always with signalsToBeRead.
        /// </summary>
        public event NewValuesAvailableHandler OnNewValuesAvailable;

        #endregion


        /// <summary>
        /// Called to get the AssemblyFolderPath
        /// </summary>
        /// <param name="nso"></param>
        /// <returns></returns>
        private string GetAssemblyFolderPath(IPCMNavigatorStructureObject nso)
        {
            // The variable holds the "FolderPath" property value. A missing property or a null
            // value becomes a PCMToolException with the "nsoError" message.
            string moduleName = string.Empty;
            try
            {
                moduleName = nso.Dso.GetPropertyValue("FolderPath").ToString();
            }
            catch
            {
                throw new PCMToolException(m_ResManager.GetString("nsoError"), Constants.EXC_CAT);
            }
            return moduleName;
        }
    }
}
