// Host program stand-in: the disturbance-recording tool window ("DRHToolPCM600"). It drives the
// DR dispatcher the module's broker hands out: connect, count, list, upload to a chosen folder,
// delete, and shows the dispatcher's events. "Trigger" makes the simulated relay record anew.
using System;
using System.Threading;
using System.Windows.Forms;
using DRAVEVIO.PCM.Communication;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.DRInterfaces;

namespace PCM
{
    /// <summary>
    /// The disturbance-recording tool for one module.
    /// </summary>
    public class DRToolWindow : ToolWindow
    {
        private IPCMNavigatorStructureObject m_nso;
        private IPCMDRDispatcher m_dispatcher;
        private DataGridView m_recordings = new DataGridView();

        public DRToolWindow(IPCMNavigatorStructureObject nso)
            : base("Disturbance recordings - " + nso.Caption)
        {
            m_nso = nso;
            SetView(m_recordings);
            m_recordings.ReadOnly = true;
            m_dispatcher = ((IPCMDRDispatcherBroker)nso.PCMObjectType).GetDRDispatcher();
            AddButton("Connect", delegate { Run("Connect", () => { m_dispatcher.InitializeDRConn(m_nso); Log("Count available: " + m_dispatcher.IsNumberOfRecordingsAvailable(m_nso)); }); });
            AddButton("Count", delegate { Run("Count", () => { bool more = false; Log("Recordings: " + m_dispatcher.GetNumberOfRecordings(m_nso, ref more)); }); });
            AddButton("List", delegate { Run("List", () => { var table = m_dispatcher.GetAvailableRecordingsData(m_nso); Post((MethodInvoker)delegate { m_recordings.DataSource = table; }); }); });
            AddButton("Upload...", delegate
            {
                FolderBrowserDialog dialog = new FolderBrowserDialog();
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    string folder = dialog.SelectedPath;
                    Run("Upload", () => m_dispatcher.UploadIEDRecordings(m_nso, folder));
                }
            });
            AddButton("Delete", delegate { Run("Delete", () => m_dispatcher.DeleteRecordings(m_nso)); });
            AddButton("Trigger", delegate { Log("Trigger: " + DisturbanceRecorder.Trigger(SpaBus.Relay(SpaBus.AddressOf(m_nso)))); });
            m_dispatcher.onUploadIEDRecording += (n, id) => Log("Upload event: recording " + (id ?? "(no more)"));
            m_dispatcher.onDeleteRecording += n => Log("Delete event");
            m_dispatcher.OnExecuteManualTrig += n => Log("Manual trigger event");
            m_dispatcher.onClearLEDs += n => Log("Clear LEDs event");
            FormClosed += delegate { IDisposable disposable = m_dispatcher as IDisposable; if (disposable != null) disposable.Dispose(); };
        }

        /// <summary>Runs a dispatcher call off the window's thread, as the calls block.</summary>
        private void Run(string name, Action call)
        {
            Log(name + "...");
            ThreadPool.QueueUserWorkItem(delegate
            {
                try
                {
                    call();
                    Log(name + " done");
                }
                catch (Exception e)
                {
                    Log(name + " failed: " + e.Message);
                }
            });
        }
    }
}
