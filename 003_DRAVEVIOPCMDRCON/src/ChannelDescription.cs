using System.Collections;

namespace DRAVEVIO.PCM.DRCON
{
	/// <summary>
	/// Summary description for ChannelDescription.
	/// </summary>
	public class ChannelDescription
	{
		protected int channelNumber;
		protected string channelID;
		protected string phaseIdentification;
		protected string circuitComponent;
		protected ArrayList samples;

		/// <summary>
		/// Constructor 
		/// </summary>
		public ChannelDescription()
		{
			phaseIdentification = null;
			circuitComponent    = null;
			// Preallocated for 10000 samples to limit regrowth during upload.
			samples = new ArrayList(10000); 
		}

		/// <summary>
		/// Get/Set  Channel number
		/// </summary>
		public int ChannelNumber
		{
			get
			{
				return channelNumber;
			}
			set
			{
				channelNumber = value;
			}
		}

		/// <summary>
		/// Get/Set Channel ID
		/// </summary>
		public string ChannelID
		{
			get
			{
				return channelID;
			}
			set
			{
				channelID = value;
			}
		}

		/// <summary>
		/// Get/Set Phase identification
		/// </summary>
		public string PhaseIdentification
		{
			get
			{
				return phaseIdentification;
			}
			set
			{
				phaseIdentification = value;
			}
		}
		 
		/// <summary>
		/// Get/Set Circuit component
		/// </summary>
		public string CircuitComponent
		{
			get
			{
				return circuitComponent;
			}
			set
			{
				circuitComponent = value;
			}
		}

		/// <summary>
		/// Returns readonly channel samples
		/// </summary>
		public ArrayList Samples
		{
			get
			{
				return samples;
			}
		}

		/// <summary>
		/// Adds channel data sample to local ArrayList
		/// </summary>
		public virtual void AddSample(int sample)
		{
			samples.Add(sample);
		}

		/// <summary>
		/// All inherited subclasses should implement this ToString method
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// Produces the common part of a configuration line; subclasses append their fields and
			// the line break.
			return channelNumber + "," + channelID + 
				"," + phaseIdentification + "," + circuitComponent;
		}

	}
}
