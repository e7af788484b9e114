namespace DRAVEVIO.PCM.DRCON
{
	/// <summary>
	/// Summary description for DigitalChannel.
	/// </summary>
	public class DigitalChannel : ChannelDescription
	{
		protected int normalState;

		/// <summary>
		/// Constructor.
		/// </summary>
		public DigitalChannel()  : base ()
		{
			normalState = 0;
		}


		/// <summary>
		/// Get/Set Normal state
		/// </summary>
		public int NormalState
		{
			get
			{
				return normalState;
			}
			set
			{
				normalState = value;
			}
		}

		/// <summary>
		/// Returns a string representation of COMTRADE format
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// Appends the normal state and ends the configuration line.
			return base.ToString() + "," + normalState + "\r\n";
		}

	}
}
