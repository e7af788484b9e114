// Stand-in for the host framework's disturbance-recording tool interfaces
// (DRAVEVIO.PCM.PCMInterfaces.Tools.DRInterfaces): the DR dispatcher a module's object type hands
// out, its event delegates, and the broker interface. Written from the package's callers.
using System.Collections;
using System.Data;

namespace DRAVEVIO.PCM.PCMInterfaces.Tools.DRInterfaces
{
    public delegate void ExecuteManualTrigHandler(IPCMNavigatorStructureObject nso);
    public delegate void ClearLEDsHandler(IPCMNavigatorStructureObject nso);
    public delegate void DeleteRecordingHandler(IPCMNavigatorStructureObject nso);
    public delegate void UploadIEDRecordingHandler(IPCMNavigatorStructureObject nso, string recordId);

    /// <summary>
    /// Connects to a relay's disturbance recorder: counts, lists, uploads and deletes recordings.
    /// </summary>
    public interface IPCMDRDispatcher
    {
        event ExecuteManualTrigHandler OnExecuteManualTrig;
        event ClearLEDsHandler onClearLEDs;
        event DeleteRecordingHandler onDeleteRecording;
        event UploadIEDRecordingHandler onUploadIEDRecording;

        void InitializeDRConn(IPCMNavigatorStructureObject nso);
        bool IsNumberOfRecordingsAvailable(IPCMNavigatorStructureObject nso);
        int GetNumberOfRecordings(IPCMNavigatorStructureObject nso, ref bool boolPossiblyMore);
        DataTable GetAvailableRecordingsData(IPCMNavigatorStructureObject nso);
        bool IsExecuteManualTrigPossible(IPCMNavigatorStructureObject nso);
        void ExecuteManualTrig(IPCMNavigatorStructureObject nso);
        bool IsClearLEDsPossible(IPCMNavigatorStructureObject nso);
        void ClearLEDs(IPCMNavigatorStructureObject nso);
        bool IsUploadIEDRecordingSubsetPossible(IPCMNavigatorStructureObject nso);
        void UploadIEDRecordings(IPCMNavigatorStructureObject nso, string strSavePath);
        void UploadIEDRecordings(IPCMNavigatorStructureObject nso, ArrayList alRecordingIds, string strSavePath);
        bool IsDeleteRecordingSubsetPossible(IPCMNavigatorStructureObject nso);
        void DeleteRecordings(IPCMNavigatorStructureObject nso);
        void DeleteRecordings(IPCMNavigatorStructureObject nso, ArrayList alRecordingIds);
        bool IsMapFileAvailable(IPCMNavigatorStructureObject nso);
        string GetMapFile(IPCMNavigatorStructureObject nso);
    }

    /// <summary>
    /// An object type that hands out the DR dispatcher for its selected node.
    /// </summary>
    public interface IPCMDRDispatcherBroker
    {
        IPCMDRDispatcher GetDRDispatcher();
    }
}
