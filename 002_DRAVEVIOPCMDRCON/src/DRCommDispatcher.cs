/*
 * Routes disturbance-recorder requests for a navigator node to a device-specific dispatcher and
 * manages the communication session around each one. InitializeDRConn must run first: it reads a
 * name from the connected module, checks it against the node's configured name and picks the
 * matching dispatcher. Until then, other requests do nothing or return defaults. Counting and
 * listing close the session in a finally block. Trigger, LED clearing, delete and upload start a
 * job and leave the session open for the job callbacks, which end it and raise the events. The job
 * type and endSessionCalled link requests to callbacks under a lock on this instance.
 */
using DRAVEVIO.PCM.Communication;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.PCMInterfaces.Tools.DRInterfaces;
using DRAVEVIO.PCM.Utility;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;

namespace DRAVEVIO.PCM.DRCON
{

    #region Class DRCommDispatcher
    /// <summary>
    /// Keeps one dispatcher and one DRState for its lifetime. The state is created on first use and
    /// reused by every later request, with only its navigator object replaced per call.
    /// </summary>
    public class DRCommDispatcher : IPCMDRDispatcher, IDisposable
    {
        /// <summary>
        /// Raised from JobStatusHandler after the session for a manual trigger has been ended.
        /// Without a subscriber, the session is left for setupCommunication to close on the next
        /// request.
        /// </summary>
        public event ExecuteManualTrigHandler OnExecuteManualTrig = null;
        /// <summary>
        /// Raised once the LED-clearing job reports ready, after the session has been ended.
        /// </summary>
        public event ClearLEDsHandler onClearLEDs = null;
        /// <summary>
        /// Raised when a list delete reports ready, or when the delete-all chain counts no
        /// recordings left.
        /// </summary>
        public event DeleteRecordingHandler onDeleteRecording = null;
        /// <summary>
        /// Receives the node and a record ID. In the one-by-one upload it is called before each
        /// further upload, and when none remain it is called once with the active ID and once more
        /// with a null ID.
        /// </summary>
        public event UploadIEDRecordingHandler onUploadIEDRecording = null;

        /// <summary>
        /// Chosen in InitializeDRConn by module name. Null means no supported module was selected.
        /// A later failed initialization does not clear it.
        /// </summary>
        private DRCommDispatcherBase activeDRDispatcher = null;
        /// <summary>
        /// Holds the communication wrapper and the current navigator object, and is passed to every
        /// dispatcher job call.
        /// </summary>
        private DRState state = null;

        /// <summary>
        /// True when no job session is waiting to be ended. Requests that start a job set it false,
        /// and a handler that ends the session sets it true. setupCommunication ends a still-open
        /// session when it finds it false. Starting as true means the first request closes nothing.
        /// </summary>
        private bool endSessionCalled = true;
        /// <summary>
        /// Set before each job is started so that JobStatusHandler and JobReadyEventHandler take
        /// the branch for that job.
        /// </summary>
        private DRJobType drJobType;
        /// <summary>
        /// Unsplit path given to the upload. JobReadyEventHandler passes it again each time it
        /// starts a further upload.
        /// </summary>
        private string savePath = null;
        /// <summary>
        /// Created anew for each upload. The calling thread waits on it with no timeout until a
        /// callback sets it.
        /// </summary>
        private ManualResetEvent uploadEvent = null;

        /// <summary>
        /// Starts with no dispatcher and no state. They are created later, by InitializeDRConn and
        /// setupCommunication.
        /// </summary>
        public DRCommDispatcher(IPCMNavigatorStructureObject selectedNso)
        {
            activeDRDispatcher = null;
            state = null;
        }


        #region Event Handlers
        /// <summary>
        /// Handles status reports. For the one-by-one upload, any status other than Completed ends
        /// the session, reports an error and releases the caller. For a manual trigger, the first
        /// status report ends the session and notifies the listener.
        /// </summary>
        private void JobStatusHandler(DRJobStatus status)
        {
            // Shares the lock on this instance with JobReadyEventHandler and setupCommunication,
            // so a callback and the start of a new request do not change state or endSessionCalled
            // at the same time.
            lock (this)
            {
                if (drJobType == DRJobType.UploadRecordingNext)
                {
                    if (status != DRJobStatus.Completed)
                    {
                        state.CommunicationWrapper.EndSession();
                        PCMToolException exp = new PCMToolException("Failed to upload the Disturbance: CommunicationInterrupted");
                    }
                    // A Completed report leaves the session open: JobReadyEventHandler continues
                    // the chain on it and ends it when the relay reports no recordings.
                    uploadEvent.Set();
                }


                if (drJobType == DRJobType.ManualTrig)
                {
                    if (OnExecuteManualTrig != null)
                    {
                        state.CommunicationWrapper.EndSession();
                        // Marked as ended so that setupCommunication on the next request does not
                        // end the session a second time.
                        endSessionCalled = true;
                        OnExecuteManualTrig(state.NavigatorStructureObject);
                    }
                }
            }
        }
        /// <summary>
        /// Runs when a started job reports ready and acts by drJobType. One-shot jobs end the
        /// session and notify their listener. The delete-all and one-by-one upload jobs ask the
        /// dispatcher how many recordings remain, then either start the next step on the same
        /// session or end it. ManualTrig has no branch here and is ignored.
        /// </summary>
        private void JobReadyEventHandler(DRJobStatus status)
        {
            lock (this)
            {
                bool boolPossiblyMore = false;

                if (drJobType == DRJobType.ClearLeds)
                {
                    // With no subscriber the session is not ended here: endSessionCalled stays
                    // false, and setupCommunication closes the session on the next request. The
                    // same holds for the other one-shot branches below.
                    if (onClearLEDs != null)
                    {
                        state.CommunicationWrapper.EndSession();
                        endSessionCalled = true;
                        onClearLEDs(state.NavigatorStructureObject);
                    }
                }
                else if (drJobType == DRJobType.DeleteRecordings)
                {
                    if (onDeleteRecording != null)
                    {
                        state.CommunicationWrapper.EndSession();
                        endSessionCalled = true;
                        onDeleteRecording(state.NavigatorStructureObject);
                    }
                }
                else if (drJobType == DRJobType.DeleteRecordingsNext)
                {
                    // Each ready report counts what is left and, if the count is above zero,
                    // starts another delete on the same session. The chain ends, with the session
                    // closed and the listener told, only when the count is zero or less. Without a
                    // subscriber nothing here runs, so the chain stops with the session open.
                    if (onDeleteRecording != null)
                    {
                        boolPossiblyMore = false;
                        int noOfRecording = activeDRDispatcher.GetNumberOfRecordings(state, ref boolPossiblyMore);
                        if (noOfRecording > 0)
                        {
                            activeDRDispatcher.DeleteRecordings(state);
                        }
                        else
                        {
                            state.CommunicationWrapper.EndSession();
                            endSessionCalled = true;
                            onDeleteRecording(state.NavigatorStructureObject);
                        }
                    }
                }
                else if (drJobType == DRJobType.UploadRecordings)
                {
                    // Released before the listener check, so the waiting list upload returns even
                    // when no one has subscribed.
                    uploadEvent.Set();
                    if (onUploadIEDRecording != null)
                    {
                        state.CommunicationWrapper.EndSession();
                        endSessionCalled = true;
                        onUploadIEDRecording(state.NavigatorStructureObject, activeDRDispatcher.ActiveRecordID);
                    }
                }
                else if (drJobType == DRJobType.UploadRecordingNext)
                {
                    // A ManualResetEvent stays signalled, so only the first Set releases the
                    // caller and later Sets in the chain change nothing. The remaining uploads
                    // then run from this callback after UploadIEDRecordings has returned.
                    uploadEvent.Set();
                    if (activeDRDispatcher != null)
                    {
                        boolPossiblyMore = false;
                        // Counted on the still-open session. A count above zero uploads the next
                        // recording; otherwise the session ends.
                        int noOfRecording = activeDRDispatcher.GetNumberOfRecordings(state, ref boolPossiblyMore);
                        if (noOfRecording > 0)
                        {
                            // The listener sees the record ID the dispatcher holds before the next
                            // upload is started.
                            if (onUploadIEDRecording != null)
                                onUploadIEDRecording(state.NavigatorStructureObject, activeDRDispatcher.ActiveRecordID);
                            activeDRDispatcher.UploadIEDRecordings(state, SavePath);
                        }
                        else
                        {
                            // Ending the chain: the listener first gets the current record ID and
                            // then a null ID.
                            state.CommunicationWrapper.EndSession();
                            endSessionCalled = true;
                            if (onUploadIEDRecording != null)
                                onUploadIEDRecording(state.NavigatorStructureObject, activeDRDispatcher.ActiveRecordID);
                            if (onUploadIEDRecording != null)
                                onUploadIEDRecording(state.NavigatorStructureObject, null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Holds the path for chained uploads. Both upload overloads set it before their job
        /// starts.
        /// </summary>
        private string SavePath
        {
            get
            {
                return savePath;
            }
            set
            {
                savePath = value;
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Name read from the module by InitializeDRConn, used as the node in log entries. A failed
        /// read leaves the earlier value, which is empty at first.
        /// </summary>
        public String m_NodeName = string.Empty;
        /// <summary>
        /// Finds the module name configured in the navigator tree. A Module-Name property on the
        /// node wins. Otherwise it calls GetAllNodesOnObject on the node and again on each result,
        /// then takes the first Module node in that second level with a FunctionID. It keeps the
        /// text before the first underscore, so a FunctionID of ABC_7 gives ABC. Returns empty when
        /// nothing matches. A FunctionID without an underscore makes IndexOf return -1 and
        /// Substring throw ArgumentOutOfRangeException.
        /// </summary>
        private String GetModuleName(IPCMNavigatorStructureObject selectedNso)
        {
            String Ret = string.Empty;

            if (selectedNso.Dso.HasProperty("Module-Name"))
            {
                Ret = selectedNso.Dso.GetPropertyValue("Module-Name").ToString();
            }
            else
            {
                IPCMNavigatorStructureObject[] childNodes = null;
                childNodes = selectedNso.GetAllNodesOnObject();


                bool found = false;
                if (childNodes.Length > 0)
                {
                    //Searching for IEDmap instance to get the IED from Which UPLOAD+RECORDING need to be done
                    foreach (IPCMNavigatorStructureObject childNode in childNodes)
                    {
                        IPCMNavigatorStructureObject[] children = childNode.GetAllNodesOnObject();
                        foreach (IPCMNavigatorStructureObject child in children)
                        {
                            if (child.PCMObjectType.Type == DataStructureObjectType.Module)
                            {
                                string functionName = string.Empty;
                                if (child.Dso.HasProperty("FunctionID"))
                                {
                                    functionName = child.Dso.GetPropertyValue("FunctionID").ToString();
                                    Ret = functionName.Substring(0, functionName.IndexOf("_"));
                                    found = true;
                                    break;
                                }
                            }
                        }
                        // Leaves the outer loop too, so the first match found is the one returned.
                        if (found)
                            break;
                    }
                }
            }

            return Ret;
        }

        /// <summary>
        /// Prepares the shared state for a new request. It creates the state and wrapper on first
        /// use and ends a session that an earlier job left open. Every request calls it before
        /// BeginSession.
        /// </summary>
        private void setupCommunication()
        {
            lock (this)
            {
                if (state == null)
                {
                    state = new DRState();
                }
                if (state.CommunicationWrapper == null)
                {
                    state.CommunicationWrapper = new PCMCommunicationWrapper();
                }

                if (endSessionCalled == false)
                {
                    state.CommunicationWrapper.EndSession();
                    endSessionCalled = true;
                }
            }
        }

        /// <summary>
        /// Ends the session without touching endSessionCalled. The synchronous requests and Dispose
        /// use it, and it does nothing while no state or wrapper exists.
        /// </summary>
        private void EndCommunicationSession()
        {
            if (state != null)
            {
                if (state.CommunicationWrapper != null)
                    state.CommunicationWrapper.EndSession();
            }
        }

        /// <summary>
        /// Reads parameter F from the module and returns its value upper-cased with spaces removed,
        /// so spcd 3d53 becomes SPCD3D53. The read is asynchronous: the two name handlers store the
        /// result in jobStatus and jobDesc and set mre, which this method waits on. The finally
        /// block ends the session on every path.
        /// </summary>
        private string GetNameOfModuleFromIED(IPCMNavigatorStructureObject nsoSelectedObject)
        {
            string connectRetStatus = string.Empty;

            try
            {
                setupCommunication();
                state.NavigatorStructureObject = nsoSelectedObject;

                state.CommunicationWrapper.BeginSession(nsoSelectedObject, "127.0.0.1", "DRCommDispatcher", "XX");
                System.Threading.Thread.Sleep(1000);

                // Attached before the read job starts, so its reports reach mre.
                state.CommunicationWrapper.PCMParameterJobReadyEventHandler = new PCMParameterJobReadyEvent(NameParameterJobReadyHandler);
                state.CommunicationWrapper.PCMParameterJobStatusEventHandler = new PCMParameterJobStatusEvent(NameParameterJobStatusHandler);

                PCMParameterDescription[] inputParameters = new PCMParameterDescription[]
                {
				    new PCMParameterDescription("F") 
			    };

                // Reset first, so a signal left from an earlier read cannot end the wait at once.
                mre.Reset();
                // 30 retries at 2000 ms each span 60000 ms, the same length as the wait below.
                state.CommunicationWrapper.RetryCount = 30;
                state.CommunicationWrapper.RetryDelay = 2000;
                state.CommunicationWrapper.StartParameterReadJob(inputParameters, ParameterJobControl.Direct);
                bool connectRetVal = mre.WaitOne(60000, false);


                // Set back to a single retry so that later requests on the shared wrapper do not
                // keep the long retry settings.
                state.CommunicationWrapper.RetryCount = 1;
                state.CommunicationWrapper.RetryDelay = 1;
                if (connectRetVal)
                {
                    // Only Timeout and Done are handled. Any other status leaves the result empty.
                    switch (jobStatus)
                    {
                        case ParameterJobStatus.Timeout:
                            state.CommunicationWrapper.EndSession();
                            throw new PCMToolException("Communication Failed could not get the name of the module", Category.Exception);
                        case ParameterJobStatus.Done:
                            // jobDesc[0] is the single parameter requested above.
                            connectRetStatus = jobDesc[0].Value.ToString().ToUpperInvariant().Replace(" ", "");
                            break;
                    }
                }
                else
                    throw new Exception("Communication Error");
            }
            catch (NullReferenceException)
            {
                // Only null references are turned into a PCMToolException here. Other exceptions,
                // including the two thrown above, pass through after finally ends the session.
                throw new PCMToolException("Communication interupted", Category.Debug);
            }
            finally
            {
                EndCommunicationSession();
            }

            return connectRetStatus;
        }


        /// <summary>
        /// Written by the name handlers and read once mre is set.
        /// </summary>
        private DRAVEVIO.PCM.PCMInterfaces.Communication.PCMParameterDescription[] jobDesc = null;
        private ManualResetEvent mre = new ManualResetEvent(false);
        /// <summary>
        /// Ready handler for the name read. It keeps any non-timeout result and releases the wait,
        /// leaving timeouts to NameParameterJobStatusHandler.
        /// </summary>
        public void NameParameterJobReadyHandler(ParameterJobStatus sts, PCMParameterDescription[] desc)
        {
            if (sts != ParameterJobStatus.Timeout)
            {
                jobStatus = sts;
                jobDesc = desc;
                mre.Set();
            }
        }

        private ParameterJobStatus jobStatus;
        /// <summary>
        /// Status handler for the name read. It reacts only to Timeout, so between the two handlers
        /// both a result and a timeout release the wait.
        /// </summary>
        public void NameParameterJobStatusHandler(ParameterJobStatus sts, PCMParameterDescription[] desc, int count, int totCount)
        {
            if (sts == ParameterJobStatus.Timeout)
            {
                jobStatus = sts;
                jobDesc = desc;
                mre.Set();
            }
        }
        #endregion

        #region IPCMDRDispatcher implementation
        /// <summary>
        /// Other requests rely on the dispatcher chosen here. If reading the module's name throws,
        /// it returns with the dispatcher unchanged. A name longer than two characters that equals
        /// the name from GetModuleName selects the dispatcher class for that name. An unsupported
        /// name shows a message box and leaves the dispatcher as it was.
        /// </summary>
        public void InitializeDRConn(IPCMNavigatorStructureObject nso)
        {
            try
            {
                m_NodeName = GetNameOfModuleFromIED(nso);
            }
            catch (Exception e)
            {
                PCMToolMessage exp = new PCMToolMessage(("Communication Failed"), Category.Warning);
                return;
            }
            // Treats an empty or very short reply as a failed read.
            if (m_NodeName.Length > 2)
            {
                if (GetModuleName(nso) == m_NodeName)
                {
                    switch (m_NodeName)
                    {
                        case "SPCD3D53":
                            activeDRDispatcher = new DRDispatcherSPCD3D53(nso);
                            break;
                        case "SPCD2D55":
                            activeDRDispatcher = new DRDispatcherSPCD2D55(nso);
                            break;
                        default:
                            System.Windows.Forms.MessageBox.Show("This Module Does not support the DRTool");
                            break;
                    }
                }
                else
                {
                    PCMToolException exp = new PCMToolException(("Module mismatch, check the address of the module"), Category.Warning);
                }
            }
            else
            {
                PCMToolException exp = new PCMToolException(("Communication Failed"), Category.Warning);
            }
        }

        /// <summary>
        /// Capability checks pass null to the dispatcher where job calls pass the state, and they
        /// open no session. Each returns false while no dispatcher is set.
        /// </summary>
        public bool IsNumberOfRecordingsAvailable(IPCMNavigatorStructureObject nsoSelectedObject)
        {
            bool boolRet = false;
            if (activeDRDispatcher != null)
            {
                boolRet = activeDRDispatcher.IsNumberOfRecordingsAvailable(null);
            }
            return boolRet;
        }
        /// <summary>
        /// Counts recordings synchronously on a fresh session, logging the check under the user's
        /// name. Returns -1 when no dispatcher is set. boolPossiblyMore is handed to the dispatcher
        /// by reference. The session is closed in finally, so nothing is left for the callbacks.
        /// </summary>
        public int GetNumberOfRecordings(IPCMNavigatorStructureObject nsoSelectedObject, ref bool boolPossiblyMore)
        {
            int iRet = -1;
            if (activeDRDispatcher != null)
            {
                // The user name from the UMS tool is used for the log entry and as the session's
                // user.
                IPCMUserManagement ums = (IPCMUserManagement)nsoSelectedObject.Kernel.GetToolDescriptorInstance("UMS");
                string userName = ums.GetUserName();

                LoggerObject loggerObject = new LoggerObject("Checking for available Disturbance Records", Category.Success, userName, m_NodeName);
                loggerObject.LogCategory = Category.Success;
                loggerObject.LogToOutputWindow();

                try
                {
                    setupCommunication();
                    state.NavigatorStructureObject = nsoSelectedObject;

                    state.CommunicationWrapper.BeginSession(nsoSelectedObject, "127.0.0.1", "DRCommDispatcher", userName);
                    System.Threading.Thread.Sleep(5000);

                    iRet = activeDRDispatcher.GetNumberOfRecordings(state, ref boolPossiblyMore);
                }
                catch (PCMToolException e)
                {
                    // A PCMToolException ends the session before being rethrown with category
                    // Exception. The finally block then ends it again through
                    // EndCommunicationSession.
                    state.CommunicationWrapper.EndSession();
                    throw new PCMToolException(e.Message, Category.Exception);
                }
                catch (NullReferenceException)
                {
                    throw new PCMToolException("Communication interupted", Category.Debug);
                }
                catch (Exception e)
                {
                    // Other exceptions are rewrapped with category Debug, keeping only the
                    // message.
                    throw new PCMToolException(e.Message, Category.Debug);
                }
                finally
                {
                    EndCommunicationSession();
                }
            }
            return iRet;
        }

        /// <summary>
        /// Fetches the recording list as a DataTable and returns null when no dispatcher is set.
        /// Null references become Debug, tool exceptions Exception, and all others Warning.
        /// </summary>
        public DataTable GetAvailableRecordingsData(IPCMNavigatorStructureObject nsoSelectedObject)
        {
            DataTable dtAvailableRec = null;
            if (activeDRDispatcher != null)
            {
                IPCMUserManagement ums = (IPCMUserManagement)nsoSelectedObject.Kernel.GetToolDescriptorInstance("UMS");
                string userName = ums.GetUserName();
                try
                {
                    setupCommunication();
                    state.NavigatorStructureObject = nsoSelectedObject;

                    state.CommunicationWrapper.BeginSession(nsoSelectedObject, "127.0.0.1", "DRCommDispatcher", userName);
                    dtAvailableRec = activeDRDispatcher.GetAvailableRecordingsData(state);
                }
                catch (NullReferenceException)
                {
                    throw new PCMToolException("Communication interupted", Category.Debug);
                }
                catch (PCMToolException e)
                {
                    throw new PCMToolException(e.Message, Category.Exception);
                }
                catch (Exception e)
                {
                    throw new PCMToolException(e.Message, Category.Warning);
                }
                finally
                {
                    // The listing is synchronous, so the session is ended here once the table has
                    // been read or the read has failed.
                    EndCommunicationSession();
                }
            }


            return dtAvailableRec;
        }


        public bool IsExecuteManualTrigPossible(IPCMNavigatorStructureObject nsoSelectedObject)
        {
            bool boolRet = false;
            if (activeDRDispatcher != null)
            {
                boolRet = activeDRDispatcher.IsExecuteManualTrigPossible(null);
            }
            return boolRet;
        }
        /// <summary>
        /// Starts a manual trigger job and returns without waiting. Only the status handler is
        /// attached here, since JobStatusHandler is where the ManualTrig case is handled.
        /// </summary>
        public void ExecuteManualTrig(IPCMNavigatorStructureObject nsoSelectedObject)
        {
            if (activeDRDispatcher != null)
            {
                IPCMUserManagement ums = (IPCMUserManagement)nsoSelectedObject.Kernel.GetToolDescriptorInstance("UMS");
                string userName = ums.GetUserName();

                try
                {
                    setupCommunication();
                    state.NavigatorStructureObject = nsoSelectedObject;

                    state.CommunicationWrapper.BeginSession(nsoSelectedObject, "127.0.0.1", "DRCommDispatcher", userName);

                    activeDRDispatcher.PCMDRJobStatusEventHandler = new PCMDRJobStatusEvent(this.JobStatusHandler);

                    // Flag and job type are set before the job starts so the callback finds them
                    // in place.
                    endSessionCalled = false;
                    this.drJobType = DRJobType.ManualTrig;
                    activeDRDispatcher.ExecuteManualTrig(state);
                }
                catch (NullReferenceException)
                {
                    throw new PCMToolException("Communication interupted", Category.Debug);
                }
                finally
                {
                    // The session stays open while the trigger job may still report status;
                    // JobStatusHandler ends it, or else setupCommunication on the next request.
                }
            }
        }


        public bool IsClearLEDsPossible(IPCMNavigatorStructureObject nsoSelectedObject)
        {
            bool boolRet = false;
            if (activeDRDispatcher != null)
            {
                boolRet = activeDRDispatcher.IsClearLEDsPossible(null);
            }
            return boolRet;
        }
        /// <summary>
        /// Starts an LED-clearing job and returns at once. JobReadyEventHandler ends the session
        /// and raises onClearLEDs when the job is ready. Only a NullReferenceException is
        /// rewrapped; other exceptions pass through unchanged.
        /// </summary>
        public void ClearLEDs(IPCMNavigatorStructureObject nsoSelectedObject)
        {
            if (activeDRDispatcher != null)
            {
                IPCMUserManagement ums = (IPCMUserManagement)nsoSelectedObject.Kernel.GetToolDescriptorInstance("UMS");
                string userName = ums.GetUserName();

                try
                {
                    setupCommunication();
                    state.NavigatorStructureObject = nsoSelectedObject;
                    state.CommunicationWrapper.BeginSession(nsoSelectedObject, "127.0.0.1", "DRCommDispatcher", userName);

                    activeDRDispatcher.PCMDRJobReadyEventHandler = new PCMDRJobReadyEvent(this.JobReadyEventHandler);
                    activeDRDispatcher.PCMDRJobStatusEventHandler = new PCMDRJobStatusEvent(this.JobStatusHandler);

                    endSessionCalled = false;
                    drJobType = DRJobType.ClearLeds;
                    activeDRDispatcher.ClearLEDs(state);
                }
                catch (NullReferenceException)
                {
                    throw new PCMToolException("Communication interupted", Category.Debug);
                }
                finally
                {

                }
            }
        }


        public bool IsUploadIEDRecordingSubsetPossible(IPCMNavigatorStructureObject nsoSelectedObject)
        {
            bool boolRet = false;
            if (activeDRDispatcher != null)
            {
                boolRet = activeDRDispatcher.IsUploadIEDRecordingSubsetPossible(null);
            }
            return boolRet;
        }
        /// <summary>
        /// Starts the one-by-one upload and blocks the calling thread until a callback sets
        /// uploadEvent, on the first ready report or any status report. Further uploads run from
        /// JobReadyEventHandler after this returns, and the session stays open until that chain
        /// ends it.
        /// </summary>
        public void UploadIEDRecordings(IPCMNavigatorStructureObject nsoSelectedObject, string strSavePath)
        {
            if (activeDRDispatcher != null)
            {
                activeDRDispatcher.RecordingPath = "";
                activeDRDispatcher.RecordingName = "";
                // A null or empty path leaves both the path and the name empty. An existing
                // directory is used as the path with no file name. Any other path is split into
                // its directory and file name.
                if (strSavePath != null && strSavePath.Equals("") == false)
                {
                    if (Directory.Exists(strSavePath))
                    {
                        activeDRDispatcher.RecordingPath = strSavePath;
                        activeDRDispatcher.RecordingName = "";
                    }
                    else
                    {
                        activeDRDispatcher.RecordingPath = System.IO.Path.GetDirectoryName(strSavePath);
                        activeDRDispatcher.RecordingName = System.IO.Path.GetFileName(strSavePath);
                    }
                }

                IPCMUserManagement ums = (IPCMUserManagement)nsoSelectedObject.Kernel.GetToolDescriptorInstance("UMS");
                string userName = ums.GetUserName();

                LoggerObject loggerObject = new LoggerObject("Disturbance Uploading Started. This may take several minutes.", Category.Success, userName, m_NodeName);
                loggerObject.LogCategory = Category.Success;
                loggerObject.LogToOutputWindow();

                try
                {
                    setupCommunication();
                    state.NavigatorStructureObject = nsoSelectedObject;

                    PCMReservationInfo info = state.CommunicationWrapper.BeginSession(nsoSelectedObject, "127.0.0.1", "DRCommDispatcher", userName);
                    activeDRDispatcher.PCMDRJobReadyEventHandler = new PCMDRJobReadyEvent(this.JobReadyEventHandler);
                    activeDRDispatcher.PCMDRJobStatusEventHandler = new PCMDRJobStatusEvent(this.JobStatusHandler);

                    endSessionCalled = false;
                    // SavePath keeps the unsplit path for the chained uploads.
                    SavePath = strSavePath;

                    // Set before the start call so a callback raised for this job takes the
                    // UploadRecordingNext branch.
                    this.drJobType = DRJobType.UploadRecordingNext;

                    // A fresh event per upload, so a Set left from an earlier upload cannot
                    // release this wait.
                    uploadEvent = new ManualResetEvent(false);
                    uploadEvent.Reset();

                    activeDRDispatcher.UploadIEDRecordings(state, SavePath);
                    uploadEvent.WaitOne();
                }
                catch (NullReferenceException)
                {
                    throw new PCMToolException("Communication interupted", Category.Debug);
                }
                catch (PCMToolException e)
                {
                    throw new PCMToolException(e.Message, Category.Exception);
                }
                catch (Exception e)
                {
                    throw new PCMToolException(e.Message, Category.Warning);
                }
                finally
                {

                }
            }
        }

        /// <summary>
        /// Uploads the recordings whose IDs are listed and blocks until JobReadyEventHandler sets
        /// uploadEvent. Status reports do not release this wait, because JobStatusHandler sets the
        /// event only for the one-by-one upload.
        /// </summary>
        public void UploadIEDRecordings(IPCMNavigatorStructureObject nsoSelectedObject, ArrayList alRecordingIds, string strSavePath)
        {
            if (activeDRDispatcher != null)
            {
                activeDRDispatcher.RecordingPath = "";
                activeDRDispatcher.RecordingName = "";
                // For example, a path of out\rec1 that is not an existing directory gives
                // RecordingPath out and RecordingName rec1.
                if (strSavePath != null && strSavePath.Equals("") == false)
                {
                    if (Directory.Exists(strSavePath))
                    {
                        activeDRDispatcher.RecordingPath = strSavePath;
                        activeDRDispatcher.RecordingName = "";
                    }
                    else
                    {
                        activeDRDispatcher.RecordingPath = System.IO.Path.GetDirectoryName(strSavePath);
                        activeDRDispatcher.RecordingName = System.IO.Path.GetFileName(strSavePath);
                    }
                }

                IPCMUserManagement ums = (IPCMUserManagement)nsoSelectedObject.Kernel.GetToolDescriptorInstance("UMS");
                string userName = ums.GetUserName();

                LoggerObject loggerObject = new LoggerObject("Disturbance Uploading Started. This may take several minutes.", Category.Success, userName, m_NodeName);
                loggerObject.LogCategory = Category.Success;
                loggerObject.LogToOutputWindow();
                try
                {
                    setupCommunication();
                    state.NavigatorStructureObject = nsoSelectedObject;
                    PCMReservationInfo connectionInfo = state.CommunicationWrapper.BeginSession(nsoSelectedObject, "127.0.0.1", "DRCommDispatcher", userName);

                    activeDRDispatcher.PCMDRJobReadyEventHandler = new PCMDRJobReadyEvent(this.JobReadyEventHandler);
                    activeDRDispatcher.PCMDRJobStatusEventHandler = new PCMDRJobStatusEvent(this.JobStatusHandler);

                    endSessionCalled = false;
                    SavePath = strSavePath;

                    uploadEvent = new ManualResetEvent(false);
                    uploadEvent.Reset();

                    // The UploadRecordings branch in JobReadyEventHandler sets the event, then
                    // ends the session and notifies the listener with the active record ID.
                    this.drJobType = DRJobType.UploadRecordings;
                    activeDRDispatcher.UploadIEDRecordings(state, alRecordingIds, SavePath);
                    uploadEvent.WaitOne();
                }
                catch (NullReferenceException)
                {
                    throw new PCMToolException("Communication interupted", Category.Debug);
                }
                catch (PCMToolException e)
                {
                    throw new PCMToolException(e.Message, Category.Exception);
                }
                catch (Exception e)
                {
                    throw new PCMToolException(e.Message, Category.Warning);
                }
                finally
                {                    
                }
            }
        }
        
        public bool IsDeleteRecordingSubsetPossible(IPCMNavigatorStructureObject nsoSelectedObject)
        {
            bool boolRet = false;
            if (activeDRDispatcher != null)
            {
                boolRet = activeDRDispatcher.IsDeleteRecordingSubsetPossible(null);
            }
            return boolRet;
        }
        /// <summary>
        /// Deletes all recordings in a chain. DeleteRecordingsNext makes JobReadyEventHandler keep
        /// deleting until the dispatcher counts none, and only then end the session and raise
        /// onDeleteRecording. Returns as soon as the first delete has been started.
        /// </summary>
        public void DeleteRecordings(IPCMNavigatorStructureObject nsoSelectedObject)
        {
            if (activeDRDispatcher != null)
            {
                IPCMUserManagement ums = (IPCMUserManagement)nsoSelectedObject.Kernel.GetToolDescriptorInstance("UMS");
                string userName = ums.GetUserName();

                try
                {
                    setupCommunication();
                    state.NavigatorStructureObject = nsoSelectedObject;

                    state.CommunicationWrapper.BeginSession(nsoSelectedObject, "127.0.0.1", "DRCommDispatcher", userName);
                    activeDRDispatcher.PCMDRJobReadyEventHandler = new PCMDRJobReadyEvent(this.JobReadyEventHandler);
                    activeDRDispatcher.PCMDRJobStatusEventHandler = new PCMDRJobStatusEvent(this.JobStatusHandler);

                    endSessionCalled = false;
                    this.drJobType = DRJobType.DeleteRecordingsNext;

                    activeDRDispatcher.DeleteRecordings(state);
                }
                catch (NullReferenceException)
                {
                    throw new PCMToolException("Communication interupted", Category.Debug);
                }
                catch (PCMToolException e)
                {
                    throw new PCMToolException(e.Message, Category.Exception);
                }
                catch (Exception e)
                {
                    throw new PCMToolException(e.Message, Category.Warning);
                }
                finally
                {

                }
            }
        }

        /// <summary>
        /// Deletes the listed recordings in one job. The ready report ends the session and raises
        /// onDeleteRecording without a recount.
        /// </summary>
        public void DeleteRecordings(IPCMNavigatorStructureObject nsoSelectedObject, ArrayList alRecordingIds)
        {
            if (activeDRDispatcher != null)
            {
                IPCMUserManagement ums = (IPCMUserManagement)nsoSelectedObject.Kernel.GetToolDescriptorInstance("UMS");
                string userName = ums.GetUserName();

                try
                {
                    setupCommunication();
                    state.NavigatorStructureObject = nsoSelectedObject;

                    state.CommunicationWrapper.BeginSession(nsoSelectedObject, "127.0.0.1", "DRCommDispatcher", userName);
                    activeDRDispatcher.PCMDRJobReadyEventHandler = new PCMDRJobReadyEvent(this.JobReadyEventHandler);
                    activeDRDispatcher.PCMDRJobStatusEventHandler = new PCMDRJobStatusEvent(this.JobStatusHandler);

                    endSessionCalled = false;
                    this.drJobType = DRJobType.DeleteRecordings;

                    activeDRDispatcher.DeleteRecordings(state, alRecordingIds);
                }
                catch (NullReferenceException)
                {
                    throw new PCMToolException("Communication interupted", Category.Debug);
                }
                catch (PCMToolException e)
                {
                    throw new PCMToolException(e.Message, Category.Exception);
                }
                catch (Exception e)
                {
                    throw new PCMToolException(e.Message, Category.Warning);
                }
                finally
                {

                }
            }
        }

        public bool IsMapFileAvailable(IPCMNavigatorStructureObject nsoSelectedObject)
        {
            bool boolRet = false;
            if (activeDRDispatcher != null)
            {
                boolRet = activeDRDispatcher.IsMapFileAvailable(null);
            }
            return boolRet;
        }
        public string GetMapFile(IPCMNavigatorStructureObject nsoSelectedObject)
        {
            return null;
        }

        #endregion

        #region IDisposable Members
        /// <summary>
        /// Ends the session through the null-guarded helper, so it does nothing before any request
        /// has created the state.
        /// </summary>
        public void Dispose()
        {
            EndCommunicationSession();
        }

        #endregion
    }
    #endregion
}
