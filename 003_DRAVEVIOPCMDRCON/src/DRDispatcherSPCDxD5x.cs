using System;
using System.Text;
using System.Data;
using System.Collections;
using System.Threading;

using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.Communication;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Utility.Logging;

namespace DRAVEVIO.PCM.DRCON
{
    /// <summary>
    /// This class handles the dispatching of the disturbance uploads for the SPACOM-DxD5x bays.
    /// </summary>
	public class DRDispatcherSPCDxD5x : DRCommDispatcherBase
	{
        /// <summary>
        /// Divisor for the thousandths read from the relay (residual frequency, trigger
        /// milliseconds) and multiplier for converted samples.
        /// </summary>
        public const int SCALING_FACTOR = 1000;
        /// <summary>
        /// Samples per line cycle; at 50 Hz this gives a sampling rate of 2000 samples per second.
        /// </summary>
        public const int TASK_SAMPLES = 40;
        protected int analogChannelCount = 0;
        protected int cycleCount = 0;
        protected ManualResetEvent readEvent;
        protected Hashtable parameterTable;
        private int val249;
        protected PCMParameterDescription currentParameter;
        protected ParameterJobStatus parameterJobStatus;
        protected PCMParameterDescription pdV247;
        protected PCMParameterDescription pdV248;
        protected PCMParameterDescription[] pdata;
        protected string moduleName;
        protected string userName;

        private IPCMNavigatorStructureObject currentNso = null;

        private ManualResetEvent mre = null;

        /// <summary>
        /// Counts failed reads in a row; it is reset on the first success and the upload is aborted
        /// after more than 250.
        /// </summary>
        private int m_commCount = 0;
        private bool m_completed = false;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="selectedNso">IPCMNavigatorStructureObject of the currently selected object.  This is used to get the structure
        /// of the networkside specific to the bay.</param>
        public DRDispatcherSPCDxD5x(IPCMNavigatorStructureObject selectedNso)
        {
            currentNso = selectedNso;

            parameterTable = new Hashtable();
            pdV247 = new PCMParameterDescription("V247");
            pdV248 = new PCMParameterDescription("V248");
            readEvent = new ManualResetEvent(false);
        }

        /// <summary>
        /// Overrides parent's implementation.  Always return true.
        /// </summary>
        /// <param name="state">current state of the DR</param>
        /// <returns>true</returns>
        public override bool IsNumberOfRecordingsAvailable(DRState state)
		{
			return true;
		}
        /// <summary>
        /// Overrides parent's implementation.  Gets the number of recordings in the IED.
        /// </summary>
        /// <param name="state">current state of the DR</param>
        /// <param name="boolPossiblyMore"> always set to false </param>
        /// <returns>number of recordings available</returns>
        public override int GetNumberOfRecordings(DRState state, ref bool boolPossiblyMore)
		{
			int countNrOfReadings = -1;

			// V246 read on its own returns the number of recordings held by the relay.
			PCMParameterDescription[] pdata = new PCMParameterDescription[1]{
            new PCMParameterDescription("V246")};

			state.CommunicationWrapper.PCMParameterJobReadyEventHandler = new Communication.PCMParameterJobReadyEvent(base.readReady);
			state.CommunicationWrapper.PCMParameterJobStatusEventHandler = new Communication.PCMParameterJobStatusEvent(readStatusReady);

			// The event must be reset before the job starts, otherwise a signal left over from an
			// earlier job would end the wait at once.
			singleShotEvent.Reset();	// Set the event to nonsignaled state.
			state.CommunicationWrapper.RetryCount = 6;
			state.CommunicationWrapper.RetryDelay = 3000;
			state.CommunicationWrapper.StartParameterReadJob(pdata, ParameterJobControl.Direct);

			// Waits at most 60 seconds; with 6 retries spaced 3 seconds apart the retries alone
			// take about 18 seconds.
			if(singleShotEvent.WaitOne(60000, false))	// Wait for job to complete or until the timeout has elapsed
			{
				switch(jobStatus)
				{
					case ParameterJobStatus.CommunicationError:
						throw new PCMToolException("Communication error: CommunicationStatus-" + jobStatus.ToString());
					case ParameterJobStatus.Done:
						if (jobDesc.LongLength > 0)
						{
                            try
                            {
							    // The value arrives as a string; if it cannot be cast, the count
							    // stays at -1 and that is returned.
							    countNrOfReadings = Int32.Parse((String)jobDesc[0].Value);				// Mapping to a local variable to avoid unnecessary invocations of the method GetValue()
						    }
                            catch(System.InvalidCastException)
                            {
                                PCMToolException pcmto = new PCMToolException("Invalid value from the IED", Category.errorToolWindow);
                            }
                        }
                        else
                        {
                            throw new PCMToolException("Invalid return value, Communication Error");
                        }
						break;
                    default:
						throw new PCMToolException("Communication error: CommunicationStatus-" + (jobStatus).ToString());
				}
			}
			else
			{
				throw new PCMToolException("Timeout!");
			}
			boolPossiblyMore = false;
			return countNrOfReadings;
		}

        /// <summary>
        /// Overrides the parent's implementation.  Crreates a datatable containing all the recordings information
        /// available in the IED.
        /// </summary>
        /// <param name="state">current state of the DR</param>
        /// <returns>data table containing information available</returns>
        public override System.Data.DataTable GetAvailableRecordingsData(DRState state)
        {
            int i = 0;

            // Writing 2 to V246 comes before reading the recording details, and the read only
            // starts after the write has been confirmed.
            PCMParameterDescription[] pcmSetDescParam = new PCMParameterDescription[1] { new PCMParameterDescription("V246", 2) };
            PCMParameterDescription[] pcmGetDescParam;

            RecordingInformationCollection recordingInformationCollection;
            bool boolTimeOuted;
            IPCMNavigatorStructureObject dataItem;
            RecordingInformationSPCDxD5x recordingInformationSPCDxD5x;

            string dataItemString = "";

            cw = state.CommunicationWrapper;

            cw.PCMParameterJobReadyEventHandler = new PCMParameterJobReadyEvent(WriteParameterStatus);

            readEvent.Reset();

            cw.StartParameterWriteJob(pcmSetDescParam, ParameterJobControl.Direct);

            // WriteParameterStatus signals on every status; a failed write returns no table.
            boolTimeOuted = readEvent.WaitOne() && parameterJobStatus != ParameterJobStatus.Failed;

            if (boolTimeOuted)
            {
                pcmGetDescParam = new PCMParameterDescription[4];

                i = 0;

                // V180 is listed twice; the table keeps a single value per name, so the second
                // read simply overwrites the first.
                pcmGetDescParam[i++] = new PCMParameterDescription("V180");

                pcmGetDescParam[i++] = new PCMParameterDescription("V180");

                pcmGetDescParam[i++] = new PCMParameterDescription("V245");

                pcmGetDescParam[i++] = new PCMParameterDescription("V248");

                cw.PCMParameterJobReadyEventHandler = new PCMParameterJobReadyEvent(defineParameters);
                cw.PCMParameterJobStatusEventHandler = new PCMParameterJobStatusEvent(parameterStatus);
                recordingInformationCollection = new RecordingInformationCollection();

                readEvent.Reset();

                cw.StartParameterReadJob(pcmGetDescParam, ParameterJobControl.Direct);

                boolTimeOuted = readEvent.WaitOne(60000, false);

                if (boolTimeOuted)
                {
                    switch (parameterJobStatus)
                    {
                        case ParameterJobStatus.CommunicationError:
                            throw new PCMToolException("Communication error!");
                        case ParameterJobStatus.Done:
                            recordingInformationCollection.Clear();

                            recordingInformationSPCDxD5x = new RecordingInformationSPCDxD5x();

                            recordingInformationSPCDxD5x.RecordingIdentity = 1;

                            recordingInformationSPCDxD5x.SystemFreq = Int32.Parse((String)parameterTable["V180"]);

                            recordingInformationSPCDxD5x.IEDName = moduleName;

                            dataItem = currentNso.GetParent();

                            // Walks up the tree until the station column node is reached; the loop
                            // assumes that such an ancestor exists.
                            while (!dataItem.Dso.DataStructureObjectType.Equals(DataStructureObjectType.StationColumn))
                            {
                                dataItem = dataItem.GetParent();
                            }

                            // The caption of the station column goes into StationName and the
                            // caption of the selected node into ObjectName.
                            recordingInformationSPCDxD5x.ObjectName = currentNso.Caption;

                            recordingInformationSPCDxD5x.StationName = dataItem.Caption;

                            recordingInformationSPCDxD5x.TotalRecordingTime = (String) parameterTable["V245"];

                            recordingInformationSPCDxD5x.TrigDateTime = (String) parameterTable["V248"];

                            recordingInformationCollection.Add(recordingInformationSPCDxD5x);

                            break;
                        default:
                            throw new PCMToolException(parameterJobStatus.ToString());
                    }
                }
                else
                {
                    throw new PCMToolException("Timeout!");
                }
                // Holds only one entry, since the relay is treated as holding a single recording
                // with identity 1.
                return recordingInformationCollection.GetDataTable();
            }
            else
                return null;
        }

        /// <summary>
        /// Callback method to track writing parameter status
        /// </summary>
        /// <param name="status">status of the operation</param>
        /// <param name="data">parameter data</param>
        private void WriteParameterStatus(ParameterJobStatus status, PCMParameterDescription[] data)
        {
            parameterJobStatus = status;
            readEvent.Set();
        }

        /// <summary>
        /// Callback method for parameters failing
        /// </summary>
        /// <param name="status">status of the operation</param>
        /// <param name="data">parameter data</param>
        /// <param name="index">index of the parameter failing</param>
        /// <param name="total">total number of parameters that have failed</param>
        private void parameterStatus(ParameterJobStatus status, PCMParameterDescription[] data, int index, int total)
        {
            if (status == ParameterJobStatus.Failed)
            {
                sendStatus(DRJobStatus.Failed);
            }
        }

        /// <summary>
        /// Callback method after reading parameter information
        /// </summary>
        /// <param name="status">status of the operation</param>
        /// <param name="data">data parameter values read</param>
        private void defineParameters(ParameterJobStatus status, PCMParameterDescription[] data)
        {
            parameterJobStatus = status;

            if (status == ParameterJobStatus.Done)
            {
                for (int i = 0; i < data.Length; i++)
                {
                    // Repeated names overwrite the stored value, so the table always holds the
                    // value from the latest read.
                    if (!parameterTable.ContainsKey(data[i].Name))
                        parameterTable.Add(data[i].Name, data[i].Value);
                    else
                        parameterTable[data[i].Name] = data[i].Value;
                }
            }
            else
            {
                sendStatus(DRJobStatus.Failed);
            }
            // Signals in every case, so the waiting caller must check parameterJobStatus to tell
            // success from failure.
            readEvent.Set();
        }

        /// <summary>
        /// Overrides the parent's implementation.  Always return false.
        /// </summary>
        /// <param name="state">current state of the DR</param>
        /// <returns>false</returns>
        public override bool IsExecuteManualTrigPossible(DRState state)
        {
            return false;
        }
        /// <summary>
        /// Overrides the parent's implementation.  Dummy function.
        /// </summary>
        /// <param name="state">current state of the DR</param>
        public override void ExecuteManualTrig(DRState state)
        {
        }

        /// <summary>
        /// Overrides the parent's implementation.  Always returns false.
        /// </summary>
        /// <param name="state">current state of the DR</param>
        /// <returns>false</returns>
        public override bool IsClearLEDsPossible(DRState state)
        {
            return false;
        }

        /// <summary>
        /// Overrides the parent's implementation.  Dummy function.
        /// </summary>
        /// <param name="state">current state of the DR</param>
        public override void ClearLEDs(DRState state)
        {
        }

        /// <summary>
        /// Overrides the parent's implementation.  Always returns true.
        /// </summary>
        /// <param name="state">current state of the DR</param>
        /// <returns>true</returns>
        public override bool IsUploadIEDRecordingSubsetPossible(DRState state)
        {
            return true;
        }

        /// <summary>
        /// Overrides the parent's implementation.  Uploads the last recording available.
        /// </summary>
        /// <param name="state">current state of the DR</param>
        /// <param name="strSavePath"> not used for the SPA bus</param>
        public override void UploadIEDRecordings(DRState state, string strSavePath)
        {
            State = state;
            cw = state.CommunicationWrapper;
            Upload();
        }

        /// <summary>
        /// Overrides the parent's implementation.  Uploads recordings available.
        /// </summary>
        /// <param name="state">current state of the DR</param>
        /// <param name="alRecordingIds">not used, always 1 recording available</param>
        /// <param name="strSavePath"> not used for the SPA bus</param>
        public override void UploadIEDRecordings(DRState state, ArrayList alRecordingIds, string strSavePath)
        {
            State = state;
            cw = state.CommunicationWrapper;
            Upload();
        }

        /// <summary>
        /// Overrides the parent's implementation.  Always return true.
        /// </summary>
        /// <param name="state">current state of the DR</param>
        /// <returns>true</returns>
        public override bool IsDeleteRecordingSubsetPossible(DRState state)
        {
            return true;
        }

        /// <summary>
        /// Overrides the parent's implementation.  Deletes the last recording available.
        /// </summary>
        /// <param name="state">current state of the DR</param>
        public override void DeleteRecordings(DRState state)
        {
            State = state;
            cw = state.CommunicationWrapper;
            ArrayList alRecordingIds = new ArrayList();
            DeleteRecordings(alRecordingIds);
        }

        /// <summary>
        /// Overrides the parent's implementation.  Deletes recordings specified by the array list file.
        /// </summary>
        /// <param name="state">current state of the DR</param>
        /// <param name="alRecordingIds">not used, always 1 recording</param>
        public override void DeleteRecordings(DRState state, ArrayList alRecordingIds)
        {
            State = state;
            cw = state.CommunicationWrapper;
            DeleteRecordings(alRecordingIds);
        }

        /// <summary>
        /// Overrides the parent's implementation.  Always returns false.
        /// </summary>
        /// <param name="state"> not used</param>
        /// <returns>false</returns>
        public override bool IsMapFileAvailable(DRState state)
        {
            return false;
        }
        /// <summary>
        /// Overrides the parent's implementation.  Always returns null.
        /// </summary>
        /// <param name="state"> not used</param>
        /// <returns>null</returns>
        public override string GetMapFile(DRState state)
        {
            return null;
        }

        /// <summary>
        /// Overrides the parent's implementation.
        /// </summary>
        /// <param name="idList">not used</param>
        public override void DeleteRecordings(ArrayList idList)
        {
            // Writing "0" to V246 clears the recording in the relay; idList is not used.
            pdata = new PCMParameterDescription[1];
            pdata[0] = new PCMParameterDescription("V246", "0");

            cw.PCMParameterJobReadyEventHandler = new PCMParameterJobReadyEvent(this.deleteReadingReady);
            cw.StartParameterWriteJob(pdata, ParameterJobControl.Direct);
        }

        /// <summary>
        /// Callback method to track the status of the deletion of a recording
        /// </summary>
        /// <param name="status">status of the operation</param>
        /// <param name="data">parameter information</param>
        protected void deleteReadingReady(ParameterJobStatus status, PCMParameterDescription[] data)
        {
            if (status != ParameterJobStatus.Failed)
            {
                LoggerObject lgObj = new LoggerObject("Disturbance in the Relay Deleted",
                                                        Category.infoToolWindow, userName, moduleName);
                lgObj.LogToOutputWindow();
            }
            sendReadyEvent(DRJobStatus.Completed);
       }

        /// <summary>
        /// Main event loop to read recording from the IED
        /// </summary>
        public void Upload()
        {
            // The upload runs as a chain of callbacks: info read, ring write, alternating
            // V247/V248 reads, and finally removal.
            comtrade = new COMTRADEData();
            comtrade.COMTRADEDataFileType = DataFileType.ASCIIFile;
            stopRequest = false;
            defineChannels();
            // Data reads start on V247 and then alternate with V248 after each successful read.
            currentParameter = pdV247;
            readInformation();
        }

        /// <summary>
        /// Defines the channel information available in the recording
        /// </summary>
        protected virtual void defineChannels()
        {
            AnalogChannel ac = new AnalogChannel();

            ac.ChannelID = "IL1";
            ac.ChannelNumber = 1;
            ac.Unit = "A";
            // Same scale on all six current channels; a converted sample of 1000 gives about 1.414
            // A.
            ac.ChannelMultiplier = 0.0014142d;

            comtrade.AddChannel(ac);

            ac = new AnalogChannel();

            ac.ChannelID = "IL2";
            ac.ChannelNumber = 2;
            ac.Unit = "A";
            ac.ChannelMultiplier = .0014142d;

            comtrade.AddChannel(ac);

            ac = new AnalogChannel();

            ac.ChannelID = "IL3";
            ac.ChannelNumber = 3;
            ac.Unit = "A";
            ac.ChannelMultiplier = .0014142d;

            comtrade.AddChannel(ac);

            ac = new AnalogChannel();

            ac.ChannelID = "IL1'";
            ac.ChannelNumber = 4;
            ac.Unit = "A";
            ac.ChannelMultiplier = .0014142d;

            comtrade.AddChannel(ac);

            ac = new AnalogChannel();

            ac.ChannelID = "IL2'";
            ac.ChannelNumber = 5;
            ac.Unit = "A";
            ac.ChannelMultiplier = .0014142d;

            comtrade.AddChannel(ac);

            ac = new AnalogChannel();

            ac.ChannelID = "IL3'";
            ac.ChannelNumber = 6;
            ac.Unit = "A";
            ac.ChannelMultiplier = .0014142d;

            comtrade.AddChannel(ac);

            DigitalChannel dc = new DigitalChannel();

            dc.ChannelID = "BS1";
            dc.ChannelNumber = 1;

            comtrade.AddChannel(dc);

            dc = new DigitalChannel();

            dc.ChannelID = "BS2";
            dc.ChannelNumber = 2;

            comtrade.AddChannel(dc);

            dc = new DigitalChannel();

            dc.ChannelID = "BS3";
            dc.ChannelNumber = 3;

            comtrade.AddChannel(dc);

            dc = new DigitalChannel();

            dc.ChannelID = "BS4";
            dc.ChannelNumber = 4;

            comtrade.AddChannel(dc);

            dc = new DigitalChannel();

            dc.ChannelID = "BS5";
            dc.ChannelNumber = 5;

            comtrade.AddChannel(dc);

            dc = new DigitalChannel();

            dc.ChannelID = "BS INT1";
            dc.ChannelNumber = 6;

            comtrade.AddChannel(dc);

            dc = new DigitalChannel();

            dc.ChannelID = "BS INT2";
            dc.ChannelNumber = 7;

            comtrade.AddChannel(dc);

            dc = new DigitalChannel();

            dc.ChannelID = "BS INT3";
            dc.ChannelNumber = 8;

            comtrade.AddChannel(dc);

        }
        
        /// <summary>
        /// Converts a floating point half precision number to integers
        /// </summary>
        /// <param name="sample">half precision number to convert</param>
        /// <returns>integer converted number</returns>
        protected int convertSample(Int16 sample)
        {
            double result;

            int i;

            // Bit layout used here: a 5-bit exponent in bits 11 to 15, a sign in bit 10 and a
            // 10-bit fraction in bits 0 to 9, with an exponent bias of 24.
            int exp = (sample & 0xF800) >> 11;
            int sign = sample & 0x400;
            int fraction = sample & 0x3FF;

            if (sign == 0)
            {
                // Example: exp 24 with fraction 512 gives 1.5, which scales to 1500 and rounds to
                // 1500.
                result = Math.Pow(2, exp - 24) * (1 + (double)fraction / (double)1024);

                result = result*SCALING_FACTOR;
                
                // Adding 0.5 before the truncating cast rounds positive values to the nearest
                // integer, and subtracting 0.5 does the same for negative ones.
                result = result + 0.5;
            }
            else
            {
                // With the sign bit set the mantissa is taken as -2 plus the fraction, giving a
                // range from -2 up to just below -1.
                result = Math.Pow(2, exp - 24) * (-2 + (double)fraction / (double)1024);

                result = result*SCALING_FACTOR;

                result = result - 0.5;
            }

            i = (int)result;

            return i;
        }

        /// <summary>
        /// Reads the information from the recording.
        /// </summary>
        protected void readInformation()
        {
            pdata = new PCMParameterDescription[6];

            pdata[0] = pdV248;
            pdata[1] = new PCMParameterDescription("V180");
            pdata[2] = new PCMParameterDescription("V181");
            pdata[3] = new PCMParameterDescription("V246");
            pdata[4] = new PCMParameterDescription("V245");
            pdata[5] = new PCMParameterDescription("V249");

            cw.PCMParameterJobReadyEventHandler = new PCMParameterJobReadyEvent(readInformationReady);
            cw.StartParameterReadJob(pdata, ParameterJobControl.Direct);
        }

        /// <summary>
        /// After information is read, this analyzes the data.
        /// </summary>
        /// <param name="status">status of the operation</param>
        /// <param name="data">parameter information read</param>
        protected void readInformationReady(ParameterJobStatus status, PCMParameterDescription[] data)
        {
            int intNominalFrequency;
            int intResidualFrequency;
            int lastSample;
            int recordingInformation;
            double samplingRate;                    // In samples per second;
            TimeStamp trigDate;

            if (status != ParameterJobStatus.Failed)
            {
                // Fields follow the order of pdata: 0 V248, 1 V180, 2 V181, 3 V246, 4 V245, 5
                // V249.
                recordingInformation = Int32.Parse((string)data[3].Value);

                // A V246 value of 1 means a triggered recording is present; any other value
                // reports that the recorder was not triggered.
                if (recordingInformation == 1)
                {
                    ActiveRecordID = recordingInformation.ToString();
                    // Decode the timing information and put the values in place
                    decodeInformation((string)data[0].Value);

                    intNominalFrequency = Int32.Parse((string)data[1].Value);

                    intResidualFrequency = Int32.Parse((string)data[2].Value);

                    // Nominal frequency plus residual thousandths; 50 and 20 give 50.02 Hz.
                    comtrade.LineFrequency = intNominalFrequency + ((double)intResidualFrequency / SCALING_FACTOR);

                    samplingRate = TASK_SAMPLES * comtrade.LineFrequency;   // In samples per second

                    comtrade.AddSamplingRate(samplingRate);

                    trigDate = comtrade.TriggerPointTimeStamp.Clone();

                    lastSample = Int32.Parse((string)data[4].Value);

                    // Moves the start of the data back from the trigger; the integer product is
                    // divided by the sampling rate, so with cycleCount - lastSample = 10 at 50 Hz
                    // that is 400 / 2000 = 0.2 s.
                    trigDate.subtract((decimal)(((this.cycleCount - lastSample) * TASK_SAMPLES) / samplingRate));

                    comtrade.DataValueTimeStamp = trigDate;

                    // get ring register position read
                    val249 = Int32.Parse((string)data[5].Value);

                    // pull out the first ring 
                    pdata = new PCMParameterDescription[1];

                    pdata[0] = new PCMParameterDescription("V249", 10);

                    cw.PCMParameterJobReadyEventHandler = new PCMParameterJobReadyEvent(this.readInformationOneReady);

                    mre = new ManualResetEvent(false);

                    mre.Reset();

                    cw.StartParameterWriteJob(pdata, ParameterJobControl.Direct);

                    // Only a Done callback signals this event; any other status ends in
                    // the 20-second timeout and an exception.
                    if (mre.WaitOne(20000, false))
                    {
                        cw.PCMParameterJobReadyEventHandler = new PCMParameterJobReadyEvent(readReady);

                        pdata = new PCMParameterDescription[1];

                        readParameter();
                    }
                    else
                    {
                        throw new PCMToolException("Reading of the recordings from the IED failed", Category.errorToolError);
                    }
                }
                else
                {
                    sendStatus(DRJobStatus.RecorderNotTriggered);
                }
            }
            else
            {
                restartReading();
            }
        }

        /// <summary>
        /// Callback method after the second parameter has been written.  Only a status of Done
        /// releases the waiting reader.
        /// </summary>
        /// <param name="status">status of the operation</param>
        /// <param name="data">parameter data read.</param>
        protected void readInformationOneReady(ParameterJobStatus status, PCMParameterDescription[] data)
        {
            if (status == ParameterJobStatus.Done)
            {
                mre.Set();
            }
        }

        /// <summary>
        /// In case an invalid status is returned, this function restarts the reading process.
        /// </summary>
        protected void restartReading()
        {
            pdata = new PCMParameterDescription[1];

            pdata[0] = new PCMParameterDescription("V246");

            cw.PCMParameterJobReadyEventHandler = new PCMParameterJobReadyEvent(restartReadingReady);

            cw.StartParameterReadJob(pdata, ParameterJobControl.Direct);
        }

        /// <summary>
        /// After the analysis of a restart of the reading, the reading is continued only if
        /// the status is valid. 
        /// </summary>
        /// <param name="status">status of the operation</param>
        /// <param name="data">data value of the read operation</param>
        protected void restartReadingReady(ParameterJobStatus status, PCMParameterDescription[] data)
        {
            if (status != ParameterJobStatus.Failed)
            {
                // Short pause before the information read is started again.
                Thread.Sleep(100);

                readInformation();
            }
            else
            {
                sendStatus(DRJobStatus.Failed);
            }
        }

        /// <summary>
        /// Prepares for starting the reading of a parameter.
        /// </summary>
        protected void readParameter()
        {
            // Each read schedules the next one through readReady, so this flag is the only way the
            // chain stops apart from the empty-data end.
            if (!stopRequest)
            {
                pdata[0] = currentParameter;

                cw.StartParameterReadJob(pdata, ParameterJobControl.Direct);
            }
            else
            {
                sendStatus(DRJobStatus.AbortedbyUser);
            }
        }

        /// <summary>
        /// Called after parameters have been read.
        /// </summary>
        /// <param name="status">status of the operation</param>
        /// <param name="data">parameter values read</param>
        protected void readReady(ParameterJobStatus status, PCMParameterDescription[] data)
        {
            if (status != ParameterJobStatus.Failed)
            {
                if (m_commCount > 0)
                {
                    m_commCount = 0;
                }
                // The parameter is switched before decoding, so the next read goes to the other
                // register.
                if (currentParameter == pdV247)
                {
                    currentParameter = pdV248;
                }
                else
                {
                    currentParameter = pdV247;
                }

                // An empty reply means all data has been read; the recording is then cleared and
                // the chain stops.
                if (data[0].Value != null && ((string)data[0].Value).Length > 0)
                {
                    m_completed = false;

                    try
                    {
                        decodeData((string)data[0].Value);
                    }
                    catch
                    {
                        PCMToolMessage pcmto = new PCMToolMessage("The Data from the IED is invalid retry for the correct data", Category.ignoreErrorToolWindow);
                        // Switches back after a decode failure, so the same register is read
                        // again.
                        if (currentParameter == pdV247)
                        {
                            currentParameter = pdV248;
                        }
                        else
                        {
                            currentParameter = pdV247;
                        }
                    }
                }
                else
                {
                    m_completed = true;
                    stopRequest = true;

                    removeRecording();
                }
            }
            else
            {
                m_commCount++;
                // After more than 250 failures in a row the chain is stopped and any data gathered
                // so far is handed on with the AbortedbyUser status.
                if (m_commCount > 250)
                {
                    stopRequest = true;
                    PCMToolMessage pcmto = new PCMToolMessage("Communication Interupted", Category.errorToolError);
                     
                    sendData(DRJobStatus.AbortedbyUser);
                }
            }

            // The next read is issued on success and on failure alike, until completion is
            // flagged.
            if (!m_completed)
                readParameter();
        }

        /// <summary>
        /// Removes the recording currently associated in the file to be uploaded.
        /// </summary>
        protected void removeRecording()
        {
            // Writes back the saved ring position and then clears V246, in this order, in a single
            // job.
            pdata = new PCMParameterDescription[2];

            pdata[0] = new PCMParameterDescription("V249", this.val249);

            pdata[1] = new PCMParameterDescription("V246", "0");

            cw.PCMParameterJobReadyEventHandler = new PCMParameterJobReadyEvent(removeRecordingReady);

            cw.StartParameterWriteJob(pdata, ParameterJobControl.Direct);
        }

        /// <summary>
        /// After removal of the recording has been attempted, the dispatcher is notified of the completion of 
        /// the upload.
        /// </summary>
        /// <param name="status"> not used</param>
        /// <param name="data"> not used </param>
        protected void removeRecordingReady(ParameterJobStatus status, PCMParameterDescription[] data)
        {
            this.sendData(DRJobStatus.Completed);
            LoggerObject lgObj = new LoggerObject("Upload Completed",
                                                    Category.infoToolWindow, userName, moduleName);
            lgObj.LogToOutputWindow();
        }

        /// <summary>
        /// Parses the information in the string read by parameter V248: the trigger time stamp
        /// and the triggering digital channels of the recording to be uploaded.
        /// </summary>
        /// <param name="str">string to be parsed.</param>
        protected void decodeInformation(string str)
        {
            TimeStamp currentTrigDate;
            UInt16 dChannel;
            int i;
            UInt16 mask;
            int pos;
            string[] strArr;

            // Example: "05-03-14 10.22;45.123;0004" splits into year, month, day, hour, minute,
            // second, milliseconds and hex channel bits.
            strArr = str.Split(new[] { '-', ' ', '.', ';' });

            currentTrigDate = new TimeStamp();

            // The relay sends a two-digit year, which is taken as 20xx.
            currentTrigDate.Year = 2000 + Int32.Parse(strArr[0]);
            currentTrigDate.Month = Int32.Parse(strArr[1]);
            currentTrigDate.Day = Int32.Parse(strArr[2]);

            currentTrigDate.Hour = Int32.Parse(strArr[3]);
            currentTrigDate.Minutes = Int32.Parse(strArr[4]);
            currentTrigDate.Seconds = (decimal)(Int32.Parse(strArr[5]) + Decimal.Parse(strArr[6]) /SCALING_FACTOR);
            
            dChannel = UInt16.Parse(strArr[7],System.Globalization.NumberStyles.HexNumber);

            mask =  1;

            pos = -1;

            // Keeps the highest set bit; with bits 0x0005 set, pos becomes 2.
            for(i = 0; i< 16; i++)
            {
                if ((mask & dChannel)!=0)
                    pos = i;

                mask <<= 1;
            }

            if( pos != -1)
            {
                comtrade.TriggeringChannelD = pos;
            }

            comtrade.TriggerPointTimeStamp = currentTrigDate;
        }

        protected void decodeData(string str)
        {
            int i, readPosition;
            Int16 sample;
            int i_sample;
            StringBuilder str_buf = new StringBuilder(str);
            readPosition = 0;
            // Each analog sample is 4 hex characters; the digital word follows the last one.
            for(i=0; i<analogChannelCount; i++)
            {
                sample = Int16.Parse(str_buf.ToString(readPosition, 4),
                    System.Globalization.NumberStyles.HexNumber);
            
                i_sample = convertSample(sample);
            
                comtrade.AddAnalogSample(i, i_sample);
            
                readPosition += 4;   // sample 2 bytes long, hence 4 rexal hex chars
            }

            // The digital word's characters are reversed before parsing, so "1000" is read as
            // 0x0001.
            decodeDigitalSample(Int16.Parse(Reverse(str_buf.ToString(readPosition, 4)), 
                System.Globalization.NumberStyles.HexNumber));
            
            string[] arr = new string[5];
        }

        private string Reverse(string strValue)
        {
            char[] strCharAry = strValue.ToCharArray();

            string strReverse = string.Empty;

            for (int i = strCharAry.Length - 1; i >= 0; i--)
            {
                strReverse += strCharAry[i].ToString();
            }

            return strReverse;
        }
	}
}
