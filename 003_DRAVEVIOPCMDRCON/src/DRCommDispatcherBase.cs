using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Threading;
using DRAVEVIO.PCM.Communication;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.Utility.Exceptions;

namespace DRAVEVIO.PCM.DRCON
{
	/// <summary>
	/// Summary description for DRCommDispatcherBase.
	/// </summary>
	public abstract class DRCommDispatcherBase
	{
		protected const int RETRY_COUNT = 3;
		protected const int TIMEOUT_VALUE = 10000; //waitTime
				
		protected COMTRADEData comtrade;
		protected DRState state;
		/// <summary>
		/// Volatile so a cancel from another thread is seen by a running upload loop.
		/// </summary>
		protected volatile bool stopRequest;

		protected string softwareName;
		protected string softwareVersion;
		protected string recordingName;
		protected string recordingPath;
		protected string activeRecordID;
		/// <summary>
		/// Written by the callbacks before singleShotEvent is set, read by the waiting thread
		/// after.
		/// </summary>
		protected volatile PCMParameterDescription[] jobDesc;
		protected volatile ParameterJobStatus jobStatus;

		public abstract bool IsNumberOfRecordingsAvailable(DRState state);
		public abstract int GetNumberOfRecordings(DRState state, ref bool boolPossiblyMore);
		public abstract DataTable GetAvailableRecordingsData(DRState state);
		public abstract bool IsExecuteManualTrigPossible(DRState state);
		public abstract void ExecuteManualTrig(DRState state);

		public abstract bool IsClearLEDsPossible(DRState state);
		public abstract void ClearLEDs(DRState state);

		public abstract bool IsUploadIEDRecordingSubsetPossible(DRState state);
		public abstract void UploadIEDRecordings(DRState state, string strSavePath);
		public abstract void UploadIEDRecordings(DRState state, ArrayList alRecordingIds, string strSavePath);
		
		public abstract bool IsDeleteRecordingSubsetPossible(DRState state);
		public abstract void DeleteRecordings(DRState state);
		public abstract void DeleteRecordings(DRState state, ArrayList alRecordingIds);

		public abstract bool IsMapFileAvailable(DRState state);
		public abstract string GetMapFile(DRState state);

		protected PCMCommunicationWrapper cw = null;

		public PCMDRJobReadyEvent PCMDRJobReadyEventHandler = null;
		public PCMDRJobStatusEvent PCMDRJobStatusEventHandler = null;

		protected ManualResetEvent singleShotEvent = null;

		public DRCommDispatcherBase()
		{
			// Recordings default to ASCII data files.
			comtrade = new COMTRADEData();
			comtrade.COMTRADEDataFileType = DataFileType.ASCIIFile;
			singleShotEvent = new ManualResetEvent(false);
			stopRequest = false;
		}

		/// <summary>
		/// Get/Sets the instance of the DRState object
		/// </summary>
		public DRState State
		{
			set
			{
				state = value;
			}
			get
			{
				return state;
			}
		}

		/// <summary>
		/// Get/Sets active record ID. This is used during upload/delete
		/// of recordid from IED to the PC
		/// </summary>
		public string ActiveRecordID
		{
			set
			{
				activeRecordID = value;
			}
			get
			{
				return activeRecordID;
			}
		}

		/// <summary>
		/// Sets the software version string that
		/// will be provisioned in the relevant recording Info file
		/// </summary>
		public string SoftwareVersion
		{
			set
			{
				softwareVersion = value;
			}
		}

		/// <summary>
		/// Sets the software name string that will be provisioned
		/// in the relevant recording Info file
		/// </summary>
		public string SoftwareName
		{
			set
			{
				softwareName = value;
			}
		}
 
		/// <summary>
		/// Sets only the first 8 chars of the recording
		/// name as MS-DOS compatible 8.3 filenames are
		///  used here. NO EXTENSION HERE
		/// </summary>
		public string RecordingName
		{
			set
			{
				// Names longer than 8 characters are cut to the first 8.
				if (value.Length > 8)
					recordingName = value.Substring(0, 8);
				else
					recordingName = value;
			}
		}

		/// <summary>
		/// Set the paths where the recording need to be saved
		/// User need to set this value, it could be blank... Directory.GetCurrentDirectory()
		/// </summary>
		public string RecordingPath
		{
			set
			{
				recordingPath = value;
			}
		}

		/// <summary>
		/// Method to place Cancel request by user as this can go very long time 
		/// if there are many recordings
		/// </summary>
		public void CancelUploadOfRecordings()
		{
			stopRequest = true;
		}

		/// <summary>
		/// Delete the recording(s) in the device.
		///  The ids are the recordin ID's obtained from the device.
		/// Application should make use of device.IsDeleteRecordingsSubsetPossible
		/// to know whether it can be done or not.
		/// </summary>
		public virtual void DeleteRecordings(ArrayList idList)
		{
		}

		/// <summary>
		/// Posts the data event
		/// </summary>
		/// <param name="status"></param>
		protected void sendData(DRJobStatus status)
		{
			// Files are written only on completion, but the ready event fires for every status.
			if (status == DRJobStatus.Completed)
			{
				saveData(status);
			}
			
				sendReadyEvent(status);
	
		}

		/// <summary>
		/// Used to save the current upload data into file named as it's
		/// recording name. Placed in blank folder if available else in
		/// the project folder
		/// </summary>
		protected void saveData(DRJobStatus status)
		{
			PCMFileDescription datFile;
			PCMFileDescription cfgFile;

			// Forces '.' as decimal separator so frequencies and factors are written the same in
			// any locale; this changes the calling thread's culture for good.
			System.Globalization.CultureInfo culture = (System.Globalization.CultureInfo)Thread.CurrentThread.CurrentCulture.Clone();
			culture.NumberFormat.NumberDecimalSeparator = ".";
			Thread.CurrentThread.CurrentCulture = culture;

			datFile = comtrade.getDataFile();
			cfgFile = comtrade.getConfigFile();

			string strFilename=null;

			//Blank path means the current directory
			if (recordingPath == "" || recordingPath == null)
				recordingPath = Directory.GetCurrentDirectory();



			//if recording Name is not in here..., then generate one
			if (recordingName==null || recordingName=="")
			{
				DateTime time = DateTime.Now;
				// Generated names are YYMMDD plus a two-digit index, trying 01 to 99 for the first
				// free .dat name; if all are taken the files keep their default names.
				string temptimeString = String.Format("{0,2:00}{1,2:00}{2,2:00}", time.Year%100, 
					time.Month,	time.Day);
				string indexStr;
				for (int i=1;i<100;i++)
				{
					indexStr=temptimeString+i.ToString("00");
					if (!File.Exists(Path.Combine(recordingPath,indexStr+".dat")))
					{
						strFilename=indexStr;
						break;
					}
				}
				if (strFilename!=null)
				{
					datFile.Name = strFilename + ".dat";
					cfgFile.Name = strFilename + ".cfg";
				}
			}
			else
			{
				datFile.Name = recordingName + ".dat";
				cfgFile.Name = recordingName + ".cfg";
			}
			//Also check to create directory if its not there already...
			try
			{
				if(!Directory.Exists(recordingPath))
					Directory.CreateDirectory(recordingPath); 
			}
			catch (Exception exception)
			{
				throw new PCMToolException(exception.Message);
			}

			datFile.Save(Path.Combine(recordingPath, datFile.Name));
			cfgFile.Save(Path.Combine(recordingPath, cfgFile.Name)); 
		}

		/// <summary>
		/// Posts the data ready event
		/// </summary>
		/// <param name="status"></param>
		protected void sendReadyEvent(DRJobStatus status)
		{
			if (PCMDRJobReadyEventHandler != null)
				PCMDRJobReadyEventHandler(status);
		}

		/// <summary>
		/// Posts the recooding status event
		/// </summary>
		protected void sendStatus(DRJobStatus status)
		{
			if (PCMDRJobStatusEventHandler != null)
				PCMDRJobStatusEventHandler(status);
		}

		/// <summary>
		/// Method to implement the event callback as dispatcher doesn't know
		/// existence of the object until the callback is received.
		/// This implementation is common for ReadParameter and ReadParameterList.
		/// </summary>
		protected void readReady(ParameterJobStatus status, PCMParameterDescription[] description)
		{
			// Only final results wake the waiting thread; progress reports go to readStatusReady.
			if (status != ParameterJobStatus.ParameterProgressStatus)
			{
				jobStatus = status;
				jobDesc = description;
				singleShotEvent.Set();
			}
		}

		/// <summary>
		/// Method to implement the event callback as dispatcher doesn't know
		/// existence of the object until the callback is received.
		/// This implementation is common for ReadParameter and ReadParameterList.
		/// </summary>
		protected void readStatusReady(ParameterJobStatus status, PCMParameterDescription[] description, int index, int totalCount)
		{
			if (status != ParameterJobStatus.ParameterProgressStatus)
			{
				jobStatus = status;
				jobDesc = description;
				singleShotEvent.Set();
			}
		}

		/// <summary>
		/// Decodes the sample into 16 bit digital bits
		/// stores in comtrade
		/// </summary>
		/// <param name="dSample"></param>
		protected virtual void decodeDigitalSample(int dSample)
		{
			// Bit i of the sample goes to digital channel i, low bit first; only the low 32
			// channels can get a 1.
			int bits = 1;
			for (int i = 0; i < comtrade.DigitalChannelCount; i++)
			{
				if (((dSample & bits) != 0))
				{
					comtrade.AddDigitalSample(i, 1);
				}
				else
				{
					comtrade.AddDigitalSample(i, 0);
				}

				//mask is increased one bit at a time
				bits <<= 1;
			}
		}

		/// <summary>
		/// Returns the Protocol type that this dispatcher 
		/// is designed for.
		/// </summary>
		public string Protocol
		{
			get
			{
				return "";
			}
		}

		#region TestCode

		public void Tester()
		{
		}
		#endregion
	}
}
