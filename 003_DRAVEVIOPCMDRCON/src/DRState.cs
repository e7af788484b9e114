/*
 * Holds the communication wrapper and navigator structure object that the dispatcher's operations
 * receive as their DRState argument; both start as null.
 */
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.Communication;
namespace DRAVEVIO.PCM.DRCON
{
	/// <summary>
	/// Summary description for DRState
	/// </summary>
	public class DRState
	{
		private PCMCommunicationWrapper cw = null;
		private IPCMNavigatorStructureObject nso = null;

		public DRState()
		{
		}
		
		public PCMCommunicationWrapper CommunicationWrapper
		{
			get
			{
				return cw;
			}
			set
			{
				cw = value;
			}
		}

		public IPCMNavigatorStructureObject NavigatorStructureObject
		{
			get
			{
				return nso;
			}
			set
			{
				nso = value;
			}
		}
	}
}
