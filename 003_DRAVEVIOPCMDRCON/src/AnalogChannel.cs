namespace DRAVEVIO.PCM.DRCON
{
	/// <summary>
	/// Summary description for AnalogChannel.
	/// </summary>
	public class AnalogChannel : ChannelDescription
	{
		protected string unit;
		protected double channelMultiplier;
		protected double channelOffset; 
		protected double timeSkew;  
		protected int minValue;	
		protected int maxValue;
		protected double primaryFactor;
		protected double secondaryFactor;
		/// <summary>
		/// Only p, P, s or S are accepted; any other value is ignored and the default 'P' is kept.
		/// </summary>
		protected char scalingIdentifier;
		protected bool minValueSet;
		protected bool maxValueSet;

		/// <summary>
		/// Constructor 
		/// </summary>
		public AnalogChannel() : base()
		{
			// Defaults give an unscaled channel: multiplier 1, offset 0, primary and secondary
			// factor 1.
			unit = "";
			channelMultiplier = 1;
			channelOffset = 0;
			timeSkew = 0;
			minValue = 0;
			maxValue = 0;
			primaryFactor = 1;
			secondaryFactor = 1;
			scalingIdentifier = 'P';
			minValueSet = false;
			maxValueSet = false;
		}

		/// <summary>
		/// Get/Set Unit
		/// </summary>
		public string Unit
		{
			get
			{
				return unit;
			}
			set
			{
				unit = value;
			}
		}

		/// <summary>
		/// Get/Set Channel multiplier
		/// </summary>
		public double ChannelMultiplier
		{
			get
			{
				return channelMultiplier;
			}
			set
			{
				channelMultiplier = value;
			}
		}

		/// <summary>
		/// Get/Set Channel offset
		/// </summary>
		public double ChannelOffset
		{
			get
			{
				return channelOffset;
			}
			set
			{
				channelOffset = value;
			}
		}

		/// <summary>
		/// Get/Set Time skew
		/// </summary>
		public double TimeSkew
		{
			get
			{
				return timeSkew;
			}
			set
			{
				timeSkew = value;
			}
		}

		/// <summary>
		/// Get/Set Minimum value
		/// </summary>
		public int MinValue
		{
			get
			{
				return minValue;
			}
			set
			{
				// An explicit minimum or maximum stops AddSample from tracking that bound.
				minValue = value;
				minValueSet = true;
			}
		}

		/// <summary>
		/// Get/Set Maximum value
		/// </summary>
		public int MaxValue
		{
			get
			{
				return maxValue;
			}
			set
			{
				maxValue = value;
				maxValueSet = true;
			}
		}
		
		/// <summary>
		/// Get/Set Primary factor
		/// </summary>
		public double PrimaryFactor
		{
			get
			{
				return primaryFactor;
			}
			set
			{
				primaryFactor = value;

			}
		}

		/// <summary>
		/// Get/Set Secondary factor
		/// </summary>
		public double SecondaryFactor
		{
			get
			{
				return secondaryFactor;

			}
			set
			{
				secondaryFactor = value;
			}
		}

		/// <summary>
		/// Get/Set Scaling identifier
		/// </summary>
		public char ScalingIdentifier
		{
			get
			{
				return scalingIdentifier;

			}
			set
			{
				if(value == 'p' || value == 'P' || value == 's' || value == 'S')
					scalingIdentifier = value;
			}
		}

		/// <summary>
		/// Adds channel data sample to local ArrayList
		/// </summary>
		public override void AddSample(int sample)
		{
			base.AddSample(sample);
			// While not set explicitly, the bounds track the samples but start from 0, so
			// all-positive data keeps a minimum of 0.
			if(minValueSet == false && sample < minValue)
				minValue = sample;                                                              
			if(maxValueSet == false && sample > maxValue)
				maxValue = sample; 
		}

		/// <summary>
		/// Returns appropriate string which is to be in .CFG file
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// Field order here is the order written to the configuration line.
			return base.ToString() + "," + unit + "," + 
				channelMultiplier + "," + channelOffset + "," +
				timeSkew + "," + minValue + "," + maxValue + "," +
				primaryFactor + "," + secondaryFactor + "," +
				scalingIdentifier + "\r\n";
		}
	}
}
