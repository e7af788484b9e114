/*
 * Runs parameter read and write jobs against a device through a single communication wrapper, and
 * adds menu verbs for choosing the device's active setting group. BeginSession reads one parameter
 * to identify the module and compares the result with the module name found in the navigator tree.
 * Reads go straight to the wrapper, and the values of choice-list parameters are cut to whole
 * numbers on the way back. A write first opens a password on the device, then holds back any
 * parameters that the excludes file marks for this module, sends the rest, and puts the held-back
 * entries back into the events raised to the framework before closing the password. The handlers
 * installed on the wrapper are swapped before each job; they pass results through jobStatus and
 * jobDesc and release a waiting caller through mre, while newMre keeps reads waiting until the
 * session is identified or a write's password has been closed.
 */
using System;
using System.Collections;
using DRAVEVIO.PCM.Communication;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.PCMInterfaces.Tools.PST;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Category=DRAVEVIO.PCM.Utility.Logging.Category;
using System.Threading;

namespace ParameterDispatcher
{
    /// <summary>
    /// This tool reads and writes settings of the SPACOM IEDs and selects their active setting group
    /// </summary>
    public class ParameterDispatcher : IPCMParameterDispatcher, IDisposable
    {
        /// <summary>
        /// mre is reset before each internal job and set by whichever job-ready or status handler
        /// is installed at the time; callers wait on it with a timeout. newMre is set by
        /// BeginSession and ClosePassword and reset just before a write's job-ready reaches the
        /// framework, so reads wait while a write is being finished.
        /// </summary>
        private ManualResetEvent mre, newMre;
        /// <summary>
        /// Written by the handlers on the wrapper's callback thread and read by the thread waiting
        /// on mre, so both fields are volatile.
        /// </summary>
        private volatile PCMParameterDescription[] jobDesc;
        private volatile ParameterJobStatus jobStatus;
        private IParameterDataServer iParameterDataServer;
        private IPCMKernel kernel;
        private DataStructureObject dso;
        private PCMCommunicationWrapper communicationWrapper;
        private IPCMNavigatorStructureObject iedNavigatorStructureObject;
        /// <summary>
        /// sendFlag is set only by ClosePassword for module types not starting with "SP", and Exit
        /// offers to store settings only when it is set. closeFlag is set by BeginSession; until
        /// then ClosePassword only releases newMre.
        /// </summary>
        private bool sendFlag = false, closeFlag = false;
        /// <summary>
        /// ConnectivityPackagePath is the parameters folder under the tool directory, used by
        /// xmlParser to look up the setting-group parameter. CallingAssemblyPath is the root of the
        /// excludes file and of the choice-list folder.
        /// </summary>
        private string ConnectivityPackagePath = null, CallingAssemblyPath = null;
        /// <summary>
        /// IEDType is the module name read from the device with all spaces removed. It selects the
        /// password handling, the choice-list file and the excludes section for this module.
        /// </summary>
        private string caption = "Settings", IEDType = String.Empty;
        /// <summary>
        /// Shared by all instances; it supplies the localized message texts used in dialogs and
        /// exceptions.
        /// </summary>
        private static System.Resources.ResourceManager resourceManager = new System.Resources.ResourceManager("ParameterDispatcher.ParameterDispatcher", System.Reflection.Assembly.GetExecutingAssembly());
        private PCMParameterDescription[] parameterData = null;
        private ParameterXMLParser xmlParser;
        /// <summary>
        /// True when the last SetupCommunication call created the wrapper, false when it reused an
        /// existing one.
        /// </summary>
        bool m_Check = false;
        /// <summary>
        /// True from construction until the first open-password write, so that only the first write
        /// of an instance can ask for a password it has not tried yet.
        /// </summary>
        bool m_newSession = false;
        /// <summary>
        /// Parameters held back from the current write, keyed by their index in the list the
        /// framework passed in. The table is cleared and refilled on every write.
        /// </summary>
        readonly System.Collections.Hashtable exclParams = new System.Collections.Hashtable();
        /// <summary>
        /// Number of held-back entries already re-inserted into status events during the current
        /// write; it is added to the wrapper's index so the framework sees positions in its own
        /// list.
        /// </summary>
        int m_ind = 0;
        ManualResetEvent[] readMre = null;
        ManualResetEvent writeMre = null;
        /// <summary>
        /// Subfolder of the tool directory that holds one choice-list XML file per module type.
        /// </summary>
        const string ENUM_PATH = "Enums";
        /// <summary>
        /// Object type value that GetNameOfModule looks for when the module name is not stored
        /// directly.
        /// </summary>
        const int OBJECT_NODE_TYPE = 406;

        /// <summary>
        /// Parameter dispatcher constructor
        /// </summary>
        /// <param name="path">Physical path of the directory where the tool dll resides</param>
        public ParameterDispatcher(string path)
        {
            m_newSession = true;
            CallingAssemblyPath = path;
            // Creates the wrapper once; BeginSession calls this again and reuses the same wrapper.
            SetupCommunication();
            m_Check = true;
            ConnectivityPackagePath = Path.Combine(CallingAssemblyPath, "Parameters");
            // Both events start unsignalled, so a read requested before BeginSession blocks in
            // StartParameterReadJob.
            mre = new ManualResetEvent(false);
            newMre = new ManualResetEvent(false);
            xmlParser = new ParameterXMLParser();
        }

        /// <summary>
        /// BeginSession method is called by the framework to establish a communication session with the IED
        /// </summary>
        /// <param name="nso">Reference of the IED object on which settings are being dispatched</param>
        public void BeginSession(IPCMNavigatorStructureObject nso)
        {
            iedNavigatorStructureObject = nso;
            // Set at entry, so reads waiting on newMre go ahead even if the identification below
            // fails or throws.
            newMre.Set();

            try
            {
                SetupCommunication();
                // Cast to the concrete type; an object of another type makes this throw
                // InvalidCastException, which the catch below does not convert.
                dso = (DataStructureObject)iedNavigatorStructureObject.Dso;
                // From here on every finished write closes the password (or sets sendFlag) in
                // ClosePassword.
                closeFlag = true;

                // The ready handler records only results that are not Failed, and the status
                // handler records only Failed ones, so mre is released by the first success or
                // failure of this read.
                communicationWrapper.PCMParameterJobReadyEventHandler = IdentificationJobReadyEvent;
                communicationWrapper.PCMParameterJobStatusEventHandler = IdentificationStatusEvent;
                // A one-entry request; the value returned for this single parameter is used below
                // as the module name.
                parameterData = new PCMParameterDescription[1];
                parameterData[0] = new PCMParameterDescription("F");
                communicationWrapper.BeginSession(nso, "127.0.0.1", "ParameterDispatcher", "xx");
                // Pauses one second after opening the session before the first job is started.
                System.Threading.Thread.Sleep(1000);
                // Cleared before the job starts so only this job's handlers can release the wait
                // below.
                mre.Reset();
                // Up to 30 tries one second apart, which fits within the 30-second wait that
                // follows.
                communicationWrapper.RetryCount = 30;
                communicationWrapper.RetryDelay = 1000;
                communicationWrapper.StartParameterReadJob(parameterData, ParameterJobControl.Direct);
                // Waits up to 30 seconds; false means no handler reported success or failure in
                // that time.
                bool signal = mre.WaitOne(30000, false);
                if (signal)
                {
                    switch (jobStatus)
                    {
                        case ParameterJobStatus.Failed:
                            communicationWrapper.EndSession();
                            string str = resourceManager.GetString("communicationError");
                            throw new Exception(str);

                        case ParameterJobStatus.Done:
                            // Trimmed and then freed of inner spaces, so a returned value " AB 12
                            // " gives IEDType "AB12".
                            string nameOfModule = jobDesc[0].Value.ToString().Trim();
                            IEDType = nameOfModule.Replace(" ", "");
                            // Name taken from the navigator tree; it must equal IEDType exactly,
                            // including case.
                            string tmp = GetNameOfModule(nso);

                            if (IEDType != tmp)
                            {
                                string msg = "Module mismatch, check the address of the module";
                                // On a mismatch the session is closed before the exception leaves
                                // BeginSession.
                                EndSession();
                                throw new Exception(msg);
                            }

                            newMre.Set();
                            break;

                        // Any other status that reached the ready handler ends the session and is
                        // reported by its name.
                        default:
                            communicationWrapper.EndSession();
                            throw new PCMToolException(jobStatus.ToString());
                    }
                }
                else
                {
                    // Timeout path: the session is ended and the localized timeout text is thrown.
                    communicationWrapper.EndSession();
                    string str = resourceManager.GetString("timeout");
                    throw new PCMToolException(str);
                }
            }
            // Added to avoid unhandled exceptions when COM try to access null communication object
            catch (NullReferenceException)
            {
                // Only a NullReferenceException is converted to a technical-error tool exception;
                // the exceptions thrown above pass through unchanged.
                throw new PCMToolException("Communication interupted", Category.TechnicalError);
            }
        }

        /// <summary>
        /// StartParameterReadJob method is called by the framework to start a parameter read job
        /// </summary>
        /// <param name="description">List of parameters supplied by the framework for which to the settings are to be read</param>
        /// <param name="jobControl">Enum specifying whether the job is to be executed Synchronous or Asynchronous mode</param>
        public void StartParameterReadJob(PCMParameterDescription[] description, ParameterJobControl jobControl)
        {
            // Waits without a timeout until BeginSession or ClosePassword sets newMre, so a read
            // asked for while a write is being finished starts only after the password is closed.
            newMre.WaitOne();
            try
            {
                //not to retry the read in case of a failure as it wont help. 
                communicationWrapper.RetryCount = 1;
                communicationWrapper.RetryDelay = 1;
                // The external handlers pass progress and results on to the framework, with choice
                // values made whole.
                communicationWrapper.PCMParameterJobReadyEventHandler = ExternalReadJobReadyEvent;
                communicationWrapper.PCMParameterJobStatusEventHandler = ExternalReadStatusEvent;
                // The call returns once the job is started; results arrive later through the
                // handlers set above.
                communicationWrapper.StartParameterReadJob(description, jobControl);
            }
            catch (NullReferenceException)
            {
                throw new PCMToolException("Communication interupted", Category.TechnicalError);
            }
        }

        /// <summary>
        /// StartParameterWriteJob method is called by the framework to start a parameter write job
        /// </summary>
        /// <param name="description">List of parameters supplied by the framework for which to the settings are to be written</param>
        /// <param name="jobControl">Enum specifying whether the job is to be executed Synchronous or Asynchronous mode</param>
        public void StartParameterWriteJob(PCMParameterDescription[] description, ParameterJobControl jobControl)
        {
            // Counts failed password rounds; the fourth failure ends the attempts.
            int count = 0;
            // Resets the offset that ExternalWriteStatusEvent adds to the wrapper's index for this
            // write.
            m_ind = 00;
            try
            {
                #region Open Password Settings, not required for SACO modules
                // Module types that begin with the prefix tested here skip the open-password
                // exchange and go straight to the write.
                if (!IEDType.StartsWith("SACO"))
                {
                    // Stored password without a dialog; an empty value falls back to "001", which
                    // converts to 1 below just like "1".
                    string password = GetIEDPassword(iedNavigatorStructureObject, false);
                    if (password.Equals(""))
                        password = "001";
                    // The ready handler records every status and sets mre; progress events from
                    // the password write are ignored.
                    communicationWrapper.PCMParameterJobReadyEventHandler = OpenPasswordJobReadyEvent;
                    communicationWrapper.PCMParameterJobStatusEventHandler = OpenPasswordStatusEvent;
                    parameterData = new PCMParameterDescription[1];

                    bool askPassAgain = true;
                    do
                    {
                        // "SP" module types get their password parameter name; any other type gets
                        // an error box and an empty name, which is still sent in the write below.
                        string parameter = GetPasswordParameter();
                        parameterData[0] = new PCMParameterDescription(parameter, password);

                        mre.Reset();
                        communicationWrapper.RetryCount = 1;
                        communicationWrapper.RetryDelay = 1;

                        // On the first write of this instance a stored password of 1 is sent as it
                        // is; any other stored value first opens the password dialog. Later writes
                        // send the current password without asking.
                        if (m_newSession)
                        {
                            // The password at this point is a number string, since GetIEDPassword
                            // turns non-numbers into "1" and an empty value was replaced above.
                            if (Convert.ToInt32(password) == 1)
                            {
                                communicationWrapper.StartParameterWriteJob(parameterData, ParameterJobControl.Direct);
                            }
                            else
                            {
                                password = GetIEDPassword(iedNavigatorStructureObject, m_newSession);
                                if (password.Equals(""))
                                {
                                    // NotImplementedException is the cancel signal here; the catch
                                    // at the end of the method ends the session and rethrows the
                                    // message.
                                    throw new NotImplementedException("Starting of Parameter write session has been cancelled");
                                }
                                parameterData[0] = new PCMParameterDescription(parameter, password);
                                communicationWrapper.StartParameterWriteJob(parameterData, ParameterJobControl.Direct);
                            }
                            // Cleared whichever branch ran, so the dialog in this branch is not
                            // shown again by this instance.
                            m_newSession = false;
                        }
                        else
                        {
                            communicationWrapper.StartParameterWriteJob(parameterData, ParameterJobControl.Direct);
                        }

                        // Waits up to ten seconds for the open-password job to report.
                        bool signal = mre.WaitOne(10000, false);
                        if (signal)
                        {
                            if (jobStatus == ParameterJobStatus.Done)
                            {
                                askPassAgain = false;
                                break;
                            }
                            else
                            {
                                askPassAgain = true;
                                // After the first failure with a password other than 1, one
                                // attempt is made with "1". If that attempt succeeds, no dialog is
                                // shown and the loop ends.
                                if (count == 0 && Convert.ToInt32(password) != 1)
                                {
                                    // before asking for password, try the open password with 1. 
                                    password = "1";
                                    parameterData[0] = new PCMParameterDescription(parameter, password);
                                    mre.Reset();
                                    communicationWrapper.StartParameterWriteJob(parameterData, ParameterJobControl.Direct);
                                    bool recall = mre.WaitOne(10000, false);
                                    if (recall)
                                    {
                                        if (jobStatus == ParameterJobStatus.Done)
                                            askPassAgain = false;
                                    }
                                }
                                // Each failed round adds one. For example, after a wrong stored
                                // password, a failed try with "1" and three wrong dialog entries
                                // the count reaches 4 and the loop stops before showing the dialog
                                // again.
                                count++;
                                if (count >= 4)
                                    break;
                                // With askPassAgain still true the dialog is shown; if the try
                                // with "1" succeeded, the stored value is read back without a
                                // dialog and the loop ends.
                                password = GetIEDPassword(iedNavigatorStructureObject, askPassAgain);
                                if (password.Equals(""))
                                {
                                    throw new NotImplementedException("Starting of Parameter write session has been cancelled");
                                }
                            }
                        }
                        else
                        {
                            // No answer to the password write within ten seconds: the session is
                            // ended and a plain Exception leaves the method, since neither catch
                            // below takes it.
                            communicationWrapper.EndSession();
                            String tstr = resourceManager.GetString("timeout");
                            throw new Exception(tstr);
                        }
                    }
                    while (askPassAgain && count < 4);

                    // The retry limit is reported through the same cancel path, so the catch below
                    // also ends the session here.
                    if (count >= 4)
                    {
                        new PCMToolException("Number of password retries exceeded the permissible limit! Please reset the IED", Category.BusinessError);
                        throw new NotImplementedException("Number of password retries exceeded the permissible limit! Please reset the IED");
                    }
                }
                #endregion

                // The open-password job has set mre; it is cleared so that a caller waiting for
                // this write's job-ready (the setting-group selection) waits for the write itself.
                mre.Reset();
                // Write results now reach the framework through the external write handlers, which
                // also re-insert held-back entries.
                communicationWrapper.PCMParameterJobReadyEventHandler = ExternalWriteJobReadyEvent;
                communicationWrapper.PCMParameterJobStatusEventHandler = ExternalWriteStatusEvent;
                // Parameters the excludes file lists with a matching value are left out of the job
                // and kept in exclParams by their original index.
                ArrayList desc = GetWriteExceptionParameters(description);
                // If nothing is left to send, either because every entry was held back or because
                // the list was empty, no device job runs and WriteParameters reports the whole
                // list instead.
                if (desc.Count > 0)
                    communicationWrapper.StartParameterWriteJob(
                        (PCMParameterDescription[])desc.ToArray(typeof(PCMParameterDescription)), jobControl);
                else
                {
                    // Runs on its own thread so this call returns at once, as it does when a
                    // device job is started; the thread raises the framework events itself.
                    Thread t = new Thread(WriteParameters);
                    t.Start(description);
                }
            }
            // Added to avoid unhandled exceptions when COM try to access null communication object
            catch (NullReferenceException)
            {
                // Reported as a business error here, while the other methods report the same case
                // as a technical error.
                throw new PCMToolException("Communication interupted", Category.BusinessError);
            }
            catch (NotImplementedException ex)
            {
                // We need to EndSession to avoid users to get orphane commmunication sesssions
                communicationWrapper.EndSession();
                new PCMToolMessage(ex.Message, Category.Information);
                throw new Exception(ex.Message);
            }
        }

        // Replacement for CCU
        private void WriteParameters(object obj)
        {
            // Receives the framework's full list. Every entry is marked Done with one status event
            // per second, so three entries take about three seconds plus the two-second pause
            // before the ready event.
            PCMParameterDescription[] desc = (PCMParameterDescription[])obj;
            ParameterJobStatus status = ParameterJobStatus.Done;
            for (int i = 0; i < desc.Length; i++)
            {
                // Populate the progress bar
                System.Threading.Thread.Sleep(1000);
                desc[i].Status = status;
                ParameterJobStatusEvent(status, desc, i, desc.Length);
            }
            System.Threading.Thread.Sleep(2000);
            // Reset before the framework hears the job is ready, so a read it starts in response
            // waits until ClosePassword sets newMre again.
            newMre.Reset();
            // Signal the framework that job completion event. Framework job ready event is signaled. 
            ParameterJobReadyEvent(status, desc);
            // Close password 
            ClosePassword();
        }

        // Initialize communication object, and flag is set if communication wrapper is recreated 
        private void SetupCommunication()
        {
            // Locks on the instance so that two concurrent calls cannot both create a wrapper.
            lock (this)
            {
                if (communicationWrapper == null)
                {
                    communicationWrapper = new PCMCommunicationWrapper();
                    m_Check = true;
                }
                else
                {
                    m_Check = false;
                }
            }
        }

        /// <summary>
        /// Closes the level-2 password after every write of a session begun with BeginSession;
        /// newMre is set every time so that waiting reads are released.
        /// </summary>
        private void ClosePassword()
        {
            if (closeFlag)
            {
                // One-entry write of the stored password to the close parameter; an empty stored
                // value falls back to "001".
                PCMParameterDescription[] desc = new PCMParameterDescription[1];
                string closepasswd = String.Empty;
                // close level 2 password
                if (IEDType.StartsWith("SP"))
                {
                    // Uses the overload that never shows a dialog and does not check the range.
                    closepasswd = GetIEDPassword(iedNavigatorStructureObject);
                    if (closepasswd.Equals(""))
                        closepasswd = "001";

                    desc[0] = new PCMParameterDescription("V161", closepasswd);

                    // Cleared before the close job so the wait below is released by the close
                    // handler, which sets mre whatever the result.
                    mre.Reset();
                    try
                    {
                        communicationWrapper.PCMParameterJobReadyEventHandler = ClosePasswordJobReadyEvent;
                        communicationWrapper.PCMParameterJobStatusEventHandler = ClosePasswordStatusEvent;
                        communicationWrapper.StartParameterWriteJob(desc, ParameterJobControl.Direct);
                    }
                    catch (NullReferenceException)
                    {
                        throw new PCMToolException("Communication interupted", Category.TechnicalError);
                    }
                    // The result and any timeout are not checked; newMre is set below in either
                    // case.
                    mre.WaitOne(10000, false);
                }
                else
                {
                    // Module types not starting with "SP" close no password; instead Exit will
                    // offer to store the settings.
                    sendFlag = true;
                }
            }
            newMre.Set();
        }

        /// <summary>
        /// EndSession method called by the framework to close the current communication session with the IED
        /// </summary>
        public void EndSession()
        {
            // Tolerates a wrapper that was never created, so Dispose and the error paths can call
            // it in any state.
            if (communicationWrapper != null)
                communicationWrapper.EndSession();
        }

        /// <summary>
        /// StopParameterJob method is called by the framework to stop execution of the current parameter job
        /// </summary>
        public void StopParameterJob()
        {
            try
            {
                // Stop, Skip and Retry pass straight to the wrapper, which acts on whatever job it
                // is running, and turn a NullReferenceException into a technical-error tool
                // exception.
                communicationWrapper.StopParameterJob();
            }
            catch (NullReferenceException)
            {
                throw new PCMToolException("Communication interupted", Category.TechnicalError);
            }
        }

        /// <summary>
        /// SkipParameterJob method is called by the framework to skip the execution of a parameter job
        /// </summary>
        public void SkipParameterJob()
        {
            try
            {
                communicationWrapper.SkipParameterJob();
            }
            catch (NullReferenceException)
            {
                throw new PCMToolException("Communication interupted", Category.TechnicalError);
            }
        }

        /// <summary>
        /// RetryParameterJob method is called by the framework to re-execute a failed parameter job
        /// </summary>
        public void RetryParameterJob()
        {
            try
            {
                communicationWrapper.RetryParameterJob();
            }
            catch (NullReferenceException)
            {
                throw new PCMToolException("Communication interupted", Category.TechnicalError);
            }
        }

        // method to check whether the refernced IED supports written protocol and to retrieve its password parameter
        private string GetPasswordParameter()
        {
            // Only module types starting with "SP" have a password parameter in this code.
            if (IEDType.StartsWith("SP"))
            { return "V160"; }
            else
            {
                string str = resourceManager.GetString("IEDTypeMismatch");
                MessageBox.Show(str, "Parameter Dispatcher", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return "";
            }
        }

        private string GetStoreParameter()
        {
            // The parameter that Exit sets to "1" when the user agrees to store the settings.
            return "00V151";
        }

        // Indentification job ready event
        private void IdentificationJobReadyEvent(ParameterJobStatus status, PCMParameterDescription[] description)
        {
            // A Failed ready result is ignored here because IdentificationStatusEvent reports
            // failures.
            if (status != ParameterJobStatus.Failed)
            {
                jobStatus = status;
                jobDesc = description;
                mre.Set();
            }
        }

        // Indentification status event
        private void IdentificationStatusEvent(ParameterJobStatus status, PCMParameterDescription[] description, int count, int totalCount)
        {
            // Only a failure is taken from progress events; it releases BeginSession at once with
            // status Failed.
            if (status == ParameterJobStatus.Failed)
            {
                jobStatus = status;
                jobDesc = description;
                mre.Set();
            }
        }
        private void OpenPasswordJobReadyEvent(ParameterJobStatus status, PCMParameterDescription[] description)
        {
            // Records every result, so the password loop sees Done or any failure status.
            jobStatus = status;
            jobDesc = description;
            mre.Set();
        }
        // OpenPasswordStatusEvent 
        private void OpenPasswordStatusEvent(ParameterJobStatus status, PCMParameterDescription[] description, int count, int totalCount)
        {
        }

        // write password close job ready event
        private void ClosePasswordJobReadyEvent(ParameterJobStatus status, PCMParameterDescription[] description)
        {
            // nothing is done with the close password status. 
            mre.Set();
        }
        // writepasswordclose status event
        private void ClosePasswordStatusEvent(ParameterJobStatus status, PCMParameterDescription[] description, int count, int totalCount)
        {
        }
        // external ReadJob ready event
        private void ExternalReadJobReadyEvent(ParameterJobStatus status, PCMParameterDescription[] description)
        {
            // display the value with no decimal points for the SA parameters that have a choice list
            PCMParameterDescription[] parameterDescription = new PCMParameterDescription[description.Length];
            // Builds a new array so the wrapper's entries stay unchanged. Entries that are not
            // choice parameters are passed on as they are.
            for (int i = 0; i < description.Length; i++)
            {
                // Each of these checks reads the module's choice-list file again, so a read of n
                // parameters can open that file up to 2n times.
                if (IsMultiChoice(description[i].Name) || IsSingleChoice(description[i].Name))
                {
                    try
                    {
                        // For example "2.0" is cut at the point to "2" and becomes "2" again
                        // through Int64. A value such as "abc", an empty string left by ".5", or a
                        // null value makes this throw, and the original entry is kept.
                        string t = description[i].Value.ToString();
                        // remove the decimal values from SA 
                        int decimalPointIndex = t.IndexOf(".");
                        if (decimalPointIndex > -1)
                            t = t.Remove(decimalPointIndex, t.Length - decimalPointIndex);

                        PCMParameterDescription temp =
                            new PCMParameterDescription(description[i].Name, Convert.ToInt64(t).ToString(),
                                                        description[i].Status);
                        // The new entry keeps the name, status, description and status text; only
                        // the value is replaced.
                        temp.Description = description[i].Description;
                        temp.StatusText = description[i].StatusText;
                        parameterDescription[i] = temp;
                    }
                    catch
                    {
                        // supress exceptions and use default values .  
                        parameterDescription[i] = description[i];
                    }
                }
                else
                    parameterDescription[i] = description[i];
            }

            ParameterJobReadyEvent(status, parameterDescription);
        }

        // external Readstatusevent
        private void ExternalReadStatusEvent(ParameterJobStatus status, PCMParameterDescription[] description, int count, int totalCount)
        {
            // Progress of reads is passed on unchanged.
            ParameterJobStatusEvent(status, description, count, totalCount);
        }

        // external WriteJob status Event
        private void ExternalWriteStatusEvent(ParameterJobStatus status, PCMParameterDescription[] description, int count, int totalCount)
        {
            // count is the index in the shortened list that was sent. For example, from [a, b, c]
            // with b held back at index 1, [a, c] is sent; the event for c has count 1, so b is
            // inserted, reported Done at index 1, m_ind becomes 1 and c is reported at index 2
            // with a total of 3.
            if (exclParams.ContainsKey(count))
            {
                ArrayList temparr = new ArrayList();
                temparr.AddRange(description);
                PCMParameterDescription replacing = (PCMParameterDescription)exclParams[count];
                // build teh description for statur avent as done in the framework
                replacing.Status = ParameterJobStatus.Done;
                temparr.Insert(count, replacing);
                description = (PCMParameterDescription[])temparr.ToArray(typeof(PCMParameterDescription));
                ParameterJobStatusEvent(replacing.Status, description, count + m_ind, description.Length);
                m_ind++;
            }
            ParameterJobStatusEvent(status, description, count + m_ind, description.Length);
        }

        // external Write Jobready event
        private void ExternalWriteJobReadyEvent(ParameterJobStatus status, PCMParameterDescription[] description)
        {
            // Held-back entries are put back so the framework receives a list in its own order and
            // length, with those entries marked Done.
            if (exclParams.Count > 0)
            {
                ArrayList temparr = new ArrayList();
                temparr.AddRange(description);
                // Walking up by index after each insert keeps excluded entries at their original
                // positions, up to the end of the list. For example, a sent list [a, c] with b
                // excluded at index 1 becomes [a, b, c], and [a] with b and c excluded as well.
                for (int i = 0; i <= temparr.Count; i++)
                {
                    if (exclParams.ContainsKey(i))
                    {
                        PCMParameterDescription replacing;
                        replacing = (PCMParameterDescription)exclParams[i];
                        // build teh description for statur avent as done in the framework
                        replacing.Status = ParameterJobStatus.Done;
                        temparr.Insert(i, replacing);
                    }
                }
                description = (PCMParameterDescription[])temparr.ToArray(typeof(PCMParameterDescription));
                // Signalling the framework that the job is done
                newMre.Reset();
                ParameterJobReadyEvent(status, description);
            }
            else
            {
                // Signalling the framework that the job is done
                newMre.Reset();

                ParameterJobReadyEvent(status, description);
            }
            // Runs after the framework has been told, and sets newMre again when done.
            ClosePassword();
        }

        /// <summary>
        ///  Reads exceptions corresponding to SPA Parameters from the Excludes.xml file
        /// </summary>
        /// <param name="description">List of parameters supplied by the framework to be written to the IED</param>
        private ArrayList GetWriteExceptionParameters(PCMParameterDescription[] description)
        {
            // Starts as a copy of the full list; entries are removed from it while their original
            // index and description go into exclParams.
            ArrayList parameters = new ArrayList();
            int i = 0;
            string moduleName = IEDType;

            // Names and values listed for this module in the excludes file; empty if the file
            // cannot be loaded or has no section for the module.
            Hashtable SPARefVal = ReadExceptionParametersFromXML(moduleName);
            exclParams.Clear();
            parameters.AddRange(description);

            for (i = 0; i < description.Length; i++)
            {
                // The name is upper-cased before the lookup, so names in the file only match when
                // written in upper case. The value comparison ignores case; for example a listed
                // value "1" matches a written value 1.
                if (SPARefVal.ContainsKey(description[i].Name.ToUpperInvariant()) &&
                    String.Compare(SPARefVal[description[i].Name.ToUpperInvariant()].ToString(),
                                   description[i].Value.ToString().ToUpperInvariant(),
                                   true, System.Globalization.CultureInfo.InvariantCulture).Equals(0))
                {
                    // Remove takes out the first entry equal to this description from the working
                    // list.
                    parameters.Remove(description[i]);
                    exclParams.Add(i, description[i]);
                }
            }
            return parameters;
        }

        /// <summary>
        /// Exact, case-sensitive match against the module's multi-choice list; a missing file or
        /// list gives false.
        /// </summary>
        private bool IsMultiChoice(string parameterName)
        {
            string moduleName = IEDType;
            ArrayList choices = ReadFromXML(moduleName, "multiChoice");
            bool retVal = false;
            if (choices.Count > 0)
            {
                foreach (string s in choices)
                {
                    if (s == parameterName)
                        retVal = true;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Same as IsMultiChoice but for the single-choice list of the module's file.
        /// </summary>
        private bool IsSingleChoice(string parameterName)
        {
            string moduleName = IEDType;
            ArrayList choices = ReadFromXML(moduleName, "singleChoice");
            bool retVal = false;
            if (choices.Count > 0)
            {
                foreach (string s in choices)
                {
                    if (s == parameterName)
                        retVal = true;
                }
            }
            return retVal;
        }

        private Hashtable ReadExceptionParametersFromXML(string module)
        {
            Hashtable moduleRecords = new Hashtable();
            XmlDocument exceptionsDoc = new XmlDocument();
            // With XmlResolver set to null, no external resources referenced by the document are
            // fetched.
            exceptionsDoc.XmlResolver = null;
            XmlDocument docFragment = new XmlDocument();
            docFragment.XmlResolver = null;
            try
            {
                // A file that cannot be loaded produces a warning object and leaves the document
                // empty, so no elements are found and an empty table is returned.
                exceptionsDoc.Load(Path.Combine(CallingAssemblyPath, "SPAExcludes.xml"));
            }
            catch (Exception)
            {
                new PCMToolException("Unable to find the Excludes file at the given location", Category.Warning);
            }
            // retrieve all the SPACOM objects from the document
            XmlNodeList nl = exceptionsDoc.GetElementsByTagName("SPACOM");

            foreach (XmlNode n in nl)
            {
                // Only the module elements whose moduletype attribute equals the module name
                // exactly are searched.
                if (n.Attributes["moduletype"].Value.ToString() == module)
                {
                    // Copied into its own document so the tag search below sees only this module's
                    // entries.
                    docFragment.LoadXml(n.OuterXml);
                    XmlNodeList spaCodeNodes = docFragment.GetElementsByTagName("spacode");
                    if (spaCodeNodes.Count > 0)
                    {
                        foreach (XmlNode node in spaCodeNodes)
                        {
                            string spaCode = string.Empty;
                            // An entry is taken only when its first attribute is the name; the
                            // value is the element's inner text. A name repeated for the same
                            // module makes Hashtable.Add throw.
                            if (node.Attributes.Count > 0 && node.Attributes[0].Name == "name")
                            {
                                spaCode = node.Attributes[0].Value;
                                moduleRecords.Add(spaCode, node.InnerXml);
                            }
                        }
                    }
                }
            }
            return moduleRecords;
        }

        private ArrayList ReadFromXML(string module, string choice)
        {
            ArrayList retVals = new ArrayList();
            XmlTextReader xReader = null;
            try
            {
                // The file is the module name plus ".xml" in the choice-list folder; if it cannot
                // be opened a warning object is created and an empty list returned.
                xReader = new XmlTextReader(File.OpenRead(Path.Combine(Path.Combine(CallingAssemblyPath, ENUM_PATH), module + ".xml")));
                xReader.XmlResolver = null;
            }
            catch (Exception)
            {
                new PCMToolException("Unable to find the Enum file at the given location", Category.Warning);
                return retVals;
            }
            while (xReader.Read())
            {
                // Scans for the first start of a module element whose type attribute equals
                // choice, ignoring case; only that first match is read.
                if (xReader.LocalName.Equals("SPACOM") && xReader.NodeType != XmlNodeType.EndElement)
                {
                    if (string.Compare(xReader.GetAttribute("type"), choice, true, System.Globalization.CultureInfo.InvariantCulture).Equals(0))
                    {

                        // Steps past the start tag so the loop begins with the element's contents.
                        xReader.Read();
                        while (true)
                        {
                            if (xReader.LocalName.Equals("SPACOM") && xReader.NodeType == XmlNodeType.EndElement)
                                break;

                            // ReadInnerXml returns the entry's text and moves the reader past it,
                            // so no extra Read is needed on this path. For example, with entry
                            // texts V1 and V2 the list is [V1, V2].
                            if (xReader.LocalName.Equals("spacode") && xReader.NodeType != XmlNodeType.EndElement)
                            {
                                retVals.Add(xReader.ReadInnerXml());
                            }
                            else
                                xReader.Read();
                        }
                        // Stops reading the file after the first matching element has been
                        // collected.
                        break;
                    }
                }
            }
            xReader.Close();

            return retVals;
        }

        /// <summary>
        /// The stored password is the starting value. A cancelled dialog gives an empty string, and
        /// a stored or entered value that is not a number, 0 or above 999 is replaced by "1".
        /// </summary>
        private string GetIEDPassword(IPCMNavigatorStructureObject nso, bool askPasswordFromUser)
        {
            string password = "";
            try
            {
                // A missing property or a failed read leaves the password empty.
                password = nso.Dso.GetPropertyValue("PwdOpenSpaParamValue").ToString();
            }
            catch
            {
            }

            if (askPasswordFromUser)
            {
                PasswordDialog pw = new PasswordDialog();
                DialogResult pwResult = pw.ShowDialog();
                if (pwResult == DialogResult.OK)
                {
                    password = pw.GetPassword();
                    // The entered password is saved on the object only when it already has the
                    // property.
                    if (nso.Dso.HasProperty("PwdOpenSpaParamValue"))
                        nso.Dso.SetPropertyValue("PwdOpenSpaParamValue", password);
                }
                if (pwResult == DialogResult.Cancel)
                {
                    // Password is null. 
                    password = "";
                }
            }

            // An empty value (cancel or nothing stored) is returned as it is. A value such as
            // "007" parses to 7 and is kept as "007", while "1234" or "abc" becomes "1".
            if ((password != null) && (password != string.Empty) && (password != ""))
            {
                // A password that is not a number is replaced like one out of range.
                int pass;
                if (!Int32.TryParse(password, out pass) || (pass == 0) || (pass > 999))
                {
                    password = "1";
                }
            }

            return password;
        }

        /// <summary>
        /// Retrieve instance password from the cache. 
        /// so that the local password is not requested to the user again from the same session
        /// and from a different nso. 
        /// </summary>
        /// <param name="nso"></param>
        /// <returns></returns>
        private string GetIEDPassword(IPCMNavigatorStructureObject nso)
        {
            // No dialog and no range check: a stored value such as "abc" is returned unchanged.
            string password = "";
            try
            {
                password = nso.Dso.GetPropertyValue("PwdOpenSpaParamValue").ToString();
            }
            catch
            {
            }
            return password;
        }

        #region Setting Group related settings



        /// <summary>
        /// GetVerbs method called by the framework to populate the verbs in the Tool pane in the HMI
        /// </summary>
        /// <param name="nso">Reference of the IED object currently selected in the HMI</param>
        public PCMVerbCollection GetVerbs(IPCMNavigatorStructureObject nso)
        {
            // The kernel and the data server are kept in fields because the click and popup
            // handlers use them later.
            kernel = nso.Kernel;
            IPCMTool tool = kernel.GetServiceTool("ParameterDataServer");
            if (tool != null)
                iParameterDataServer = (IParameterDataServer)tool;

            // Without the parameter data server no verbs can be built, so the localized
            // load-failure text is thrown.
            if (tool == null)
            {
                string t = resourceManager.GetString("dataServerLoadfailure");
                throw new Exception(t);
            }

            string parameterIdentity = GetSGSelectionAttributeName(nso);

            // Objects with no setting-group parameter get no verbs.
            if (parameterIdentity.Equals(""))
            {
                return null;
            }

            PCMVerbCollection verbs = new PCMVerbCollection();

            PCMVerb root = new PCMVerb("Select setting group");
            verbs.Add(root);

            // One child verb per entry in the parameter's choice list, named after the entry; the
            // popup handler ticks the current group each time the menu opens.
            IParameter p = iParameterDataServer.GetParameter(nso, parameterIdentity);

            ListElement[] parameterElements = p.TypeData.ValueChoice;

            foreach (ListElement l in parameterElements)
            {
                PCMVerb element = new PCMVerb(l.Name);
                element.Click += SettingGroupVerb_Click;
                root.PCMVerbs.Add(element);
            }
            root.Popup += new PCMVerbEventHandler(RootVerb_Popup);
            return verbs;
        }


        private string GetSGSelectionAttributeName(IPCMNavigatorStructureObject nso)
        {
            // A missing FunctionID property returns an empty name at once; a failed read leaves
            // func empty and the parser is still asked with it.
            string   func= "";
            try
            {
                if (nso.Dso.HasProperty("FunctionID"))
                    func = nso.Dso.GetPropertyValue("FunctionID").ToString();
                else
                    return "";
            }
            catch
            {
            }
            
            // Points the parser at the parameters folder before each lookup.
            xmlParser.SetXMLPath(ConnectivityPackagePath);
            return xmlParser.GetSettingGroupParameter(func);
        }

        private IPCMNavigatorStructureObject GetParentIEDNso(IPCMNavigatorStructureObject selectedNso)
        {
            IPCMNavigatorStructureObject iedNso = selectedNso;
            try
            {
                // Walks up parent by parent until an activated or deactivated IED object is
                // reached.
                while ((iedNso.Dso.DataStructureObjectType != DataStructureObjectType.PRIMAIR_MC_IED_ACTIVATED) &&
                       (iedNso.Dso.DataStructureObjectType != DataStructureObjectType.PRIMAIR_MC_IED_DEACTIVATED))
                {
                    iedNso = iedNso.GetParent();
                    // Reaching the root or an IED instance node ends the search with null, as does
                    // any exception.
                    if ((iedNso == null) || (iedNso.Dso.DataStructureObjectType == DataStructureObjectType.IED_INSTANCE))
                    {
                        iedNso = null;
                        break;
                    }
                }
            }
            catch (Exception)
            {
                iedNso = null;
            }
            // With a null result, BeginSession fails inside its try and reports the
            // communication-interrupted tool exception, which the click handler shows.
            return iedNso;
        }

        private string GetCurrentLanguage()
        {
            return "En";
        }

        private void SettingGroupVerb_Click(object selectedSg, PCMVerbEventArgs e)
        {
            // Clicking the group that is already active does nothing.
            if (((PCMVerb)selectedSg).Checked)
                return;
            string parameterIdentity = GetSGSelectionAttributeName(e.Nso);

            string t = resourceManager.GetString("changeSettingGroup");
            DialogResult res = MessageBox.Show(t, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

            if (res == DialogResult.Yes)
            {
                IParameter param = iParameterDataServer.GetParameter(e.Nso, parameterIdentity);
                object writeValue = null;

                ListElement[] parameterElements = param.TypeData.ValueChoice;

                foreach (ListElement l in parameterElements)
                {
                    // The clicked verb's text is matched to a choice name, ignoring case; if none
                    // matches, writeValue stays null and is written as null.
                    if (String.Compare(l.Name,((PCMVerb)selectedSg).Text,true,System.Globalization.CultureInfo.InvariantCulture).Equals(0))
                    {
                        int val = Convert.ToInt32(l.Value);
                        writeValue = val;
                    }
                }
                // Invoke the PST logic and dispatch the parameters. 
                PCMParameterDescription[] desc = new PCMParameterDescription[1];
                desc[0] = new PCMParameterDescription(parameterIdentity, writeValue);
                try
                {
                    // The session is opened on the parent IED object, because the verb may belong
                    // to a child object.
                    BeginSession(GetParentIEDNso(e.Nso));
                }
                catch (BeginSessionCancelledException)
                {
                    return;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                // The handlers are kept in fields so the same delegates can be removed again.
                // Through the public events they see the job-ready that the write raises to the
                // framework, which sets mre.
                internalJobReadyEvent = new ParameterJobReadyEventHandler(SettingGroupJobReadyEvent);
                internalStatusEvent = new ParameterJobStatusEventHandler(SettingGroupStatusEvent);
                ParameterJobReadyEvent += internalJobReadyEvent;
                ParameterJobStatusEvent += internalStatusEvent;
                // Cleared again just before the write. StartParameterWriteJob also clears it after
                // the open-password step, so only the write's own job-ready releases the wait.
                mre.Reset();
                try
                {
                    StartParameterWriteJob(desc, ParameterJobControl.Direct);
                }
                catch (Exception ex)
                {
                    // The write did not start (for example the password dialog was cancelled):
                    // the handlers added for it are taken off again and the reason is shown.
                    ParameterJobReadyEvent -= internalJobReadyEvent;
                    ParameterJobStatusEvent -= internalStatusEvent;
                    MessageBox.Show(ex.Message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // Waits up to ten seconds for the write's job-ready; the handlers are removed and
                // the session ended whatever the result.
                bool signal = mre.WaitOne(10000, false);
                ParameterJobReadyEvent -= internalJobReadyEvent;
                ParameterJobStatusEvent -= internalStatusEvent;
                EndSession();

                if (signal)
                {
                    if (jobStatus == ParameterJobStatus.Done)
                    {
                        string project = GetParentIEDNso(e.Nso).Caption;
                        string message = resourceManager.GetString("settingGroupChanged") + "[" + project + "].";
                        MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        // update the cache, so that there is no need to read the settings again. 
                        param.SetValue(writeValue);
                    }
                    else
                    {
                        string message = resourceManager.GetString("SGSelectFailed");
                        MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else
                {
                    string message = resourceManager.GetString("SGSelectFailed");
                    MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

            }
        }

        private void RootVerb_Popup(object sender, PCMVerbEventArgs e)
        {
            string parameterIdentity = GetSGSelectionAttributeName(e.Nso);
            IParameter p = iParameterDataServer.GetParameter(e.Nso, parameterIdentity);
            // Get the current setting set from the parameter set. 
            object val = p.GetValue();
            string currentSettingSetName = null;
            ListElement[] parameterElements = p.TypeData.ValueChoice;
            foreach (ListElement l in parameterElements)
            {
                // The cached value must parse as an integer; for example, value 2 ticks the verb
                // whose choice has Value 2.
                int exist = Int32.Parse(val.ToString());
                if (l.Value == exist)
                {
                    currentSettingSetName = (string)l.Name;
                }
            }

            foreach (PCMVerb pcmVerb in ((PCMVerb)sender).PCMVerbs)
            {
                // Verbs are compared with the current name ignoring case; when no choice matches
                // the value, the name stays null and every verb is unticked.
                if (String.Compare(pcmVerb.Text, currentSettingSetName, true, System.Globalization.CultureInfo.InvariantCulture).Equals(0))
                    pcmVerb.Checked = true;
                else
                    pcmVerb.Checked = false;
            }
        }

        private void SettingGroupJobReadyEvent(ParameterJobStatus status, PCMParameterDescription[] description)
        {
            // Hands the write's status to the waiting click handler and releases it.
            jobStatus = status;
            jobDesc = description;
            mre.Set();
        }

        private void SettingGroupStatusEvent(ParameterJobStatus status, PCMParameterDescription[] description, int count, int totalCount)
        {
            // no status handling since job ready is handled synchronously. 
        }

        #endregion


        #region IPCMParameterDispatcher Members

        /// <summary>
        /// With MethodImplOptions.Synchronized, the add and remove accessors of these events lock
        /// on the instance.
        /// </summary>
        [method: System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public event ParameterJobReadyEventHandler ParameterJobReadyEvent;

        [method: System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public event ParameterJobStatusEventHandler ParameterJobStatusEvent;

        /// <summary>
        /// These private events only hold the handlers that the click handler and Exit add to and
        /// remove from the public events.
        /// </summary>
        [method: System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        private event ParameterJobReadyEventHandler internalJobReadyEvent;

        [method: System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        private event ParameterJobStatusEventHandler internalStatusEvent;
        #endregion

        // HMI ends the session only after ending all TIS.

        /// <summary>
        /// Function to Exit the session, Depending on the flags, end session is called. 
        /// 1.No closing of communication session in TIS.
        /// 2.Stores Old settings to NV if success. 
        /// Called by ParameterSetting Wrapper
        /// </summary>
        /// <returns></returns>
        public void Exit()
        {
            // Only set when a write finished for a module type not starting with "SP"; other types
            // close a password instead of being asked to store.
            if (sendFlag)
            {
                string t = resourceManager.GetString("storeToMem");
                DialogResult res = MessageBox.Show(t, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (res == DialogResult.Yes)
                {
                    string stWord = GetStoreParameter();
                    PCMParameterDescription[] desc = new PCMParameterDescription[1];
                    desc[0] = new PCMParameterDescription(stWord, "1");
                    try
                    {
                        // A new session is opened on the stored object, which also runs the
                        // identification read and the module check again.
                        BeginSession(iedNavigatorStructureObject);
                    }
                    catch (BeginSessionCancelledException)
                    {
                        return;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    internalJobReadyEvent = new ParameterJobReadyEventHandler(StoreJobReadyEvent);
                    internalStatusEvent = new ParameterJobStatusEventHandler(StoreStatusEvent);
                    ParameterJobReadyEvent += internalJobReadyEvent;
                    ParameterJobStatusEvent += internalStatusEvent;
                    mre.Reset();
                    // Sent directly through the wrapper, which still has the identification
                    // handlers installed by BeginSession, so this job's outcome reaches jobStatus
                    // and mre through them.
                    communicationWrapper.StartParameterWriteJob(desc, ParameterJobControl.Direct);

                    // Waits up to ten seconds; a timeout and a status other than Done both show
                    // the store-failed message.
                    bool signal = mre.WaitOne(10000, false);
                    ParameterJobReadyEvent -= internalJobReadyEvent;
                    ParameterJobStatusEvent -= internalStatusEvent;
                    EndSession();

                    if (signal)
                    {
                        if (jobStatus != ParameterJobStatus.Done)
                        {
                            string tempstr = resourceManager.GetString("storeFailed");
                            MessageBox.Show(tempstr, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                    else
                    {
                        string tempstr = resourceManager.GetString("storeFailed");
                        MessageBox.Show(tempstr, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }

        private void StoreJobReadyEvent(ParameterJobStatus status, PCMParameterDescription[] description)
        {
            jobStatus = status;
            jobDesc = description;
            mre.Set();
        }

        private void StoreStatusEvent(ParameterJobStatus status, PCMParameterDescription[] description, int count, int totalCount)
        {

        }

        //change to read the data from the top node again and iterates through all the siblings to determine the module type. 
        private string GetNameOfModule(IPCMNavigatorStructureObject selectedNso)
        {
            string retVal = String.Empty;
            // A stored module name is used as it is; otherwise the name is worked out from the
            // object's nodes.
            if (selectedNso.Dso.HasProperty("Module-Name"))
            {
                retVal = selectedNso.Dso.GetPropertyValue("Module-Name").ToString();
            }
            else
            {
                IPCMNavigatorStructureObject[] nsoNodes = null;
                nsoNodes = selectedNso.GetAllNodesOnObject();
                bool exit = false;
                if (nsoNodes.Length > 0)
                {
                    foreach (IPCMNavigatorStructureObject nso in nsoNodes)
                    {
                        IPCMNavigatorStructureObject[] currentNode = nso.GetAllNodesOnObject();
                        foreach (IPCMNavigatorStructureObject node in currentNode)
                        {
                            // Takes the first node of this object type that has a FunctionID,
                            // searching each node's own node list in order.
                            if ((int)node.PCMObjectType.Type == OBJECT_NODE_TYPE)
                            {
                                string funcGrpVal = string.Empty;
                                if (node.Dso.HasProperty("FunctionID"))
                                {
                                    funcGrpVal = node.Dso.GetPropertyValue("FunctionID").ToString();
                                    // The name is the part before the first underscore, so
                                    // "AB12_X" gives "AB12". A FunctionID without an underscore
                                    // makes Substring throw, and that exception leaves
                                    // BeginSession unchanged.
                                    retVal = funcGrpVal.Substring(0, funcGrpVal.IndexOf("_"));
                                    exit = true;
                                    break;
                                }
                            }
                        }

                        if (exit)
                            break;
                    }
                }
            }
            // Empty when no node matched, which fails the module comparison in BeginSession unless
            // the device also returned an empty name.
            return retVal;
        }

        #region IPCMParameterDispatcher Members


        /// <summary>
        /// Dispose is called by the framework after completion of the parameter dispatching
        /// </summary>
        public void Dispose()
        {
            // Disposing only ends the communication session.
            EndSession();
        }

        #endregion
    }
}
