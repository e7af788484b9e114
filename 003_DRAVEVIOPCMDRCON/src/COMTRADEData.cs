/*
 * Collects channel definitions, sampling rates, samples and recording metadata, then renders them
 * as the text of a configuration file, the content of a data file (ASCII or binary) and an info
 * file. Callers add channels with AddChannel and rates with AddSamplingRate, then feed per-channel
 * samples by list index through AddAnalogSample and AddDigitalSample. The generator methods then
 * read these shared lists. Analog channel 0's sample count sets the number of rows, so the data
 * file needs at least one analog channel, and every channel needs at least that many samples.
 */
using System;
using System.Collections;
using DRAVEVIO.PCM.PCMInterfaces.Communication;

namespace DRAVEVIO.PCM.DRCON
{
	/// <summary>
	/// Summary description of COMTRADEData class
	/// </summary>
	public class COMTRADEData
	{
		protected string fileName;
		protected string directory;
		protected DataFileType dataFileType;
		protected string stationName;
		protected string deviceID;
		protected double lineFrequency;
		protected TimeStamp dataValueTimeStamp;
		protected TimeStamp triggerPointTimeStamp;
		protected double timeMultiplication;
		/// <summary>
		/// Holds AnalogChannel objects in the order they were added; that position is the channel
		/// argument of AddAnalogSample and the value of TriggeringChannelA.
		/// </summary>
		protected ArrayList analogChannels;
		protected ArrayList digitalChannels;
		/// <summary>
		/// sampleRates holds boxed doubles and endSamples boxed ints; the two-argument
		/// AddSamplingRate fills both at once, while the one-argument overload adds only a rate.
		/// </summary>
		protected ArrayList sampleRates;
		protected ArrayList endSamples;
		/// <summary>
		/// -1 means no triggering channel; any other value is an index into the matching channel
		/// list, read by GetInfoFile.
		/// </summary>
		protected int triggeringChannelA;
		protected int triggeringChannelD;
		protected string softwareName;
		protected string softwareVersion;

		/// <summary>
		/// The StationName and DeviceID setters truncate to these lengths, so a 70-character
		/// station name keeps its first 64 characters.
		/// </summary>
		public static int STATION_NAME_MAX_LENGTH = 64;   
		public static int DEVICE_ID_MAX_LENGTH = 64;   
		public static string COMTRADE_STD = "1999";
		public static int MAX_ANALOG_CHANNEL_COUNT = 999999;
		public static int MAX_DIGITAL_CHANNEL_COUNT = 999999;
		public static int MAX_CHANNEL_COUNT = 999999;
		public static int MIN_ANALOG_CHANNEL_COUNT = 0;
		public static int MIN_DIGITAL_CHANNEL_COUNT = 0;
		public static int MIN_CHANNEL_COUNT = 1;


		public COMTRADEData() : this(null)
		{
		}
	
		public COMTRADEData(string name)
		{
			fileName = name;
			sampleRates = new ArrayList();
			endSamples = new ArrayList();
			analogChannels = new ArrayList();
			digitalChannels = new ArrayList();
			// Time multiplication 1.0 is written as the last config line, and "Unknown" name and
			// version appear in the info file's Source line until they are set.
			timeMultiplication = 1.0;
			triggeringChannelA = -1;
			triggeringChannelD = -1;
			softwareName = "Unknown";
			softwareVersion = "Unknown";
		}
		
		public DataFileType COMTRADEDataFileType
		{
			get
			{
				return dataFileType;
			}
			set
			{
				dataFileType = value;
			}
		}

		public string StationName
		{
			get
			{
				return stationName;
			}
			set
			{
				// The value must not be null, since Length is read before any check.
				if(value.Length > STATION_NAME_MAX_LENGTH)
					stationName = value.Substring(0, STATION_NAME_MAX_LENGTH);
				else
					stationName = value;
			}
		}

		public string DeviceID
		{
			get
			{
				return deviceID;
			}
			set
			{
				if(value.Length > DEVICE_ID_MAX_LENGTH)
					deviceID = value.Substring(0, DEVICE_ID_MAX_LENGTH);
				else
					deviceID = value;
			}
		}

		public int SampleCount
		{
			get
			{
				// Reads analog channel 0 only, so it throws ArgumentOutOfRangeException when no
				// analog channel has been added.
				return ((AnalogChannel)analogChannels[0]).Samples.Count;
			}
		}

		public int AnalogChannelCount
		{
			get
			{
				return analogChannels.Count;
			}	
		}

		public int DigitalChannelCount
		{
			get
			{
				return digitalChannels.Count;	
			}
		}

		/// <summary>
		/// Returns how many rates were added, the same count written to the config file.
		/// </summary>
		public int SamplingRates
		{
			get
			{
				return sampleRates.Count;
			}
		}

		public TimeStamp DataValueTimeStamp
		{
			set
			{
				dataValueTimeStamp = value;
			}
			get
			{
				return dataValueTimeStamp;
			}
		}

		public TimeStamp TriggerPointTimeStamp
		{
			set
			{
				triggerPointTimeStamp = value;
			}
			get
			{
				return triggerPointTimeStamp;
			}
		}

		public double TimeMultiplication
		{
			set
			{
				timeMultiplication = value;
			}
			get
			{
				return timeMultiplication;
			}
		}

		public double LineFrequency
		{
			set
			{
				lineFrequency = value;
			}
			get
			{
				return lineFrequency;
			}
		}

		public int TriggeringChannelA
		{
			set
			{
				triggeringChannelA = value;
			}
			get
			{
				return triggeringChannelA;
			}
		}

		public int TriggeringChannelD
		{
			set
			{
				triggeringChannelD = value;
			}
			get
			{
				return triggeringChannelD;
			}
		}

		/// <summary>
		/// Write-only; the value ends up in the info file's Source line.
		/// </summary>
		public string SoftwareVersion
		{
			set
			{
				softwareVersion = value;
			}
		}

		public string SoftwareName
		{
			set
			{
				softwareName = value;
			}
		}

		/// <summary>
		/// Returns PCM Configuration file object for the instance
		/// </summary>
		public PCMFileDescription getConfigFile()
		{
			string strTemp;
			int channelsCount;
			int index;

			// Numbers are joined into each line with the current thread culture, so the decimal
			// separator of doubles follows that culture.
			PCMFileDescription configFile = new PCMFileDescription (FileType.Text);

			//First line STATION_NAME, DEVICE_ID, COMTRADE_STD
			strTemp = stationName + "," + deviceID + "," +
				COMTRADE_STD + "\r\n";
			configFile.Append(strTemp);

			//Line 2 TOTAL_CHANNEL,	ANALOG_COUNT, DIGITAL_COUNT
			channelsCount = analogChannels.Count + digitalChannels.Count;
			if (channelsCount > MAX_CHANNEL_COUNT)
                channelsCount = MAX_CHANNEL_COUNT; 

			// For example, 3 analog and 8 digital channels give "11,3A,8D".
			strTemp = channelsCount + "," +
				analogChannels.Count + "A," + digitalChannels.Count + "D\r\n"; 
			configFile.Append(strTemp);

			//Analog channel entries
			if (analogChannels.Count > 0)
			{
				for (index = 0; index < analogChannels.Count; index++)
				{
					// Each channel's ToString yields its complete line, including the trailing
					// "\r\n".
					strTemp = analogChannels[index].ToString();
					configFile.Append(strTemp);
				}
			}

			//Digital channel entries
			if (digitalChannels.Count > 0)
			{
				for (index = 0; index < digitalChannels.Count; index++)
				{
					strTemp = digitalChannels[index].ToString();
					configFile.Append(strTemp);
				}
			}

			//System Frequency
			strTemp = lineFrequency + "\r\n";
			configFile.Append(strTemp);

			//Sampling rates count
			strTemp = sampleRates.Count + "\r\n";
			configFile.Append(strTemp);

			// With end samples, each rate is paired with the end sample added alongside it;
			// without them, one line pairs the first rate with analog channel 0's sample count, so
			// 1000 and 2000 samples give "1000,2000".
			if (endSamples.Count > 0)
			{
				for (index = 0; index < sampleRates.Count; index++)
				{
					strTemp = sampleRates[index].ToString() + "," +
						endSamples[index].ToString() + "\r\n";
					configFile.Append(strTemp);
				}
			}
			else
			{
				strTemp = sampleRates[0].ToString() + "," +
					((AnalogChannel)analogChannels[0]).Samples.Count + "\r\n";
				configFile.Append(strTemp);
			}

			//Timestamps
			strTemp = dataValueTimeStamp.ToString();
			configFile.Append(strTemp);
			strTemp = triggerPointTimeStamp.ToString();
			configFile.Append(strTemp);

			//Data file type (ASCII or BINARY)
			switch (dataFileType)
			{
				case DataFileType.ASCIIFile:
					strTemp = "ASCII\r\n";
					configFile.Append(strTemp);
					break;
		
				case DataFileType.BinaryFile:
					strTemp = "BINARY\r\n";
					configFile.Append(strTemp);
					break;

				// No file type line is written here, so the time multiplication line follows the
				// time stamps directly.
				case DataFileType.Unknown:
					break;
			}

			//Time multiplication
			strTemp = timeMultiplication + "\r\n";
			configFile.Append(strTemp);

			return configFile;
		}

		/// <summary>
		/// Returns Dat file binary object for this instance
		/// </summary>
		public PCMFileDescription getDataFile()
		{			
			PCMFileDescription dataFile = null;
			int index;		
			int index2;
            int digitalBits;
			string strTemp;
			double deltaTime = 0;						
			int sampleCount;
			double timeStamp;

			// Microseconds per sample from the first rate: 1000 Hz gives 1000.0, so the stamps run
			// 0, 1000, 2000 and so on.
			if ((int)endSamples.Count == 0)
			{
				deltaTime= 1000000.0 / (double)sampleRates[0];				
			}

			switch (dataFileType)
			{
				case DataFileType.ASCIIFile:
				{
					int digitalSample;
					// Each other channel must hold at least this many samples, or the per-row
					// index throws.
					sampleCount = ((AnalogChannel)analogChannels[0]).Samples.Count; // NOTE: Using analogSample count to index.
					timeStamp = 0.0;

					dataFile = new PCMFileDescription (FileType.Text, sampleCount);
					System.Text.StringBuilder builder;
					for (index = 0; index < sampleCount; index++)
					{
						builder = new System.Text.StringBuilder(256);
						int sampleNo = index + 1;
						// Right-aligned to width 10, with analog values at width 6 and digital
						// values unpadded; one analog sample 123 and one digital 1 give "
						// 1,         0,   123,1".
						strTemp = string.Format("{0,10:G}", sampleNo);  //sample no
						builder.Append(strTemp);
						builder.Append(',');											
						// Adding 0.5 before the int cast rounds non-negative stamps to the nearest
						// value, so 1666.67 becomes 1667.
						strTemp = string.Format("{0,10:G}", (int)(timeStamp + 0.5)); //sample time stamp
						builder.Append(strTemp);
						timeStamp += deltaTime;
						for (index2 = 0; index2 < analogChannels.Count; index2++)
						{
							builder.Append(',');
							AnalogChannel analogChannel = ((AnalogChannel)analogChannels[index2]);
							strTemp = string.Format("{0,6:G}", analogChannel.Samples[index]);
							builder.Append(strTemp);
						}
						for (index2 = 0; index2 < digitalChannels.Count; index2++)
						{
							builder.Append(',');
							digitalSample = (int) ((DigitalChannel)digitalChannels[index2]).Samples[index];
							builder.Append(digitalSample); //digital sample values
						}	
						builder.Append("\r\n");
						strTemp = builder.ToString();
						dataFile.Append(strTemp);
					}
					break;
				}

				case DataFileType.BinaryFile:
				{

					sampleCount = ((AnalogChannel)analogChannels[0]).Samples.Count; // NOTE: Using analogSample count to index.
					timeStamp = 0.0;

					dataFile = new PCMFileDescription (FileType.Binary);					
					//16bit digital channel
					digitalBits = digitalChannels.Count / 16;
					// Counts 16-bit words for the digital channels: 20 channels give 1 word plus 1
					// for the remainder, 2 in total.
					if (digitalChannels.Count % 16 != 0)
						digitalBits ++;						
					//Beware of this calculation of file size....
					int fileSize = ((AnalogChannel)analogChannels[0]).Samples.Count * 
						(analogChannels.Count * 2  + digitalBits * 2 + 8); 
					timeStamp = 0.0;
					// Each record takes 4 bytes of sample number, 4 of stamp, 2 per analog channel
					// and 2 per digital word; 3 analog and 20 digital channels give 18 bytes. A
					// MemoryStream over a fixed array cannot grow, so writing past this size
					// throws NotSupportedException.
					byte[] oldBytes = new byte[fileSize];
					System.IO.MemoryStream ms = new System.IO.MemoryStream(oldBytes, 0, oldBytes.Length);

					// BinaryWriter writes the ints, shorts and ushorts in little-endian order.
					System.IO.BinaryWriter bw = new System.IO.BinaryWriter(ms);					

					for (index = 0; index < sampleCount; index++)
					{												
						// As in the ASCII branch, sample numbers start at 1 and the first time
						// stamp is 0 before it is advanced.
						bw.Write(index + 1); //sample no

						bw.Write((int)(timeStamp + 0.5));
						timeStamp += deltaTime;
						for (index2 = 0; index2 < analogChannels.Count; index2++)
						{
							AnalogChannel analogChannel = ((AnalogChannel)analogChannels[index2]);
							// Samples are boxed ints, so they must be unboxed to int before
							// narrowing to short; in the default unchecked context only the low 16
							// bits remain.
							bw.Write((short)(int)analogChannel.Samples[index]); //analog sample values
						}

						int bitCount = 0;
						ushort bits = 1;
						ushort binSample = 0;

						// Digital channel i sets bit i % 16 of the current word, lowest bit first;
						// each full word of 16 channels is written and then reset.
						for (index2 = 0; index2 < digitalChannels.Count; index2++)
						{
							if ((int)((DigitalChannel)digitalChannels[index2]).Samples[index] != 0)
							{
								binSample = (ushort) (binSample | bits);
							}

							bitCount++;
							if (bitCount > 15)
							{
								bw.Write(binSample);
								bits = 1;
								bitCount = 0;
								binSample = 0;
							}
							else
							{
								bits = (ushort) (bits << 1);
							}
						}
						// Writes the partial last word: with 20 channels, 4 bits go into a second
						// word whose upper bits stay 0, while exactly 16 channels leave bitCount
						// at 0 and add nothing.
						if (bitCount > 0)
							bw.Write(binSample);
					}
					// The whole preallocated array becomes the file content.
					dataFile.Bytes = oldBytes;
					break;
				}

				case DataFileType.Unknown:
				default:
				{
					// An unset or unknown file type yields null rather than a file.
					return null;
				}
			}

			return dataFile;
		}

		/// <summary>
		/// Returns Info file a text object for this instance
		/// </summary>
		public PCMFileDescription GetInfoFile()
		{            
			string triggerSource;
			// The 3 matches the three lines appended below.
			PCMFileDescription infoFile = new PCMFileDescription(FileType.Text, 3);
			infoFile.Append("[Public Record_Information]\r\n");

			infoFile.Append("Source="+softwareName + "," + softwareVersion + "\r\n");
			// The analog trigger wins when both indices are set, and the chosen index must be
			// within its list.
			if ((triggeringChannelA > -1) || (triggeringChannelD > -1))
			{
				if (triggeringChannelA > -1)
				{
					triggerSource = ((AnalogChannel)analogChannels[triggeringChannelA]).ChannelID;
				}
				else
				{
					triggerSource = ((DigitalChannel)digitalChannels[triggeringChannelD]).ChannelID;
				}
				infoFile.Append("Record_Information=Unknown,,"+triggerSource+",\r\n");
			}
			else
			{
				infoFile.Append("Record_Information=Unknown,,Manual/External,\r\n");
			}
			return infoFile;
		}

		/// <summary>
		/// Channels of any other type, and channels beyond the per-type maximum, are ignored
		/// without any signal.
		/// </summary>
		public void AddChannel(ChannelDescription ch)
		{
			if(ch is AnalogChannel)
			{
				if(analogChannels.Count < MAX_ANALOG_CHANNEL_COUNT)
					analogChannels.Add((AnalogChannel)ch);
			}
			else if(ch is DigitalChannel)
			{
				if(digitalChannels.Count < MAX_DIGITAL_CHANNEL_COUNT)
					digitalChannels.Add((DigitalChannel)ch);
			}
		}


		/// <summary>
		/// Adds a sampling rate to the COMTRADE
		/// </summary>
		// Allows specification of total sample count used in sampling rate
		public void AddSamplingRate(double sampleRate, int endSample)
		{
			// Adding both in one call keeps sampleRates and endSamples aligned by index, which the
			// config writer's paired loop relies on.
			sampleRates.Add(sampleRate);
			endSamples.Add(endSample);
		}

		// Maintain old interface
		public void AddSamplingRate(double sampleRate)
		{
			sampleRates.Add(sampleRate);
		}

		/// <summary>
		///  Adds analog channel data sample to local ArrayList
		/// </summary>
		public void AddAnalogSample(int channel, int sample)
		{
			// A channel index at or above the count is ignored, while a negative index makes the
			// ArrayList throw.
			if (channel < (int)analogChannels.Count)
				((AnalogChannel)analogChannels[channel]).AddSample(sample);
		}

		/// <summary>
		///  Adds digital channel data sample to local ArrayList
		/// </summary>
		public void AddDigitalSample(int channel, int sample)
		{
			if (channel < (int)digitalChannels.Count)
				((DigitalChannel)digitalChannels[channel]).AddSample(sample);
		}
	}
}
