// Host program stand-in: a plain signal-monitoring tool window ("Signal Monitoring") for a
// module. It drives the monitoring dispatcher the module hands out and shows its pages, signals
// and values as a table that refreshes, with the dispatcher's events.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces;

namespace PCM
{
    /// <summary>
    /// The signal-monitoring tool for one module.
    /// </summary>
    public class MonitoringToolWindow : ToolWindow
    {
        private IPCMNavigatorStructureObject m_nso;
        private IPCMSignalMonitoringDispatcher m_dispatcher;
        private Page[] m_pages = new Page[0];
        private DataGridView m_signals = new DataGridView();
        private TextBox m_rate = new TextBox();
        private Label m_state = new Label();

        public MonitoringToolWindow(IPCMNavigatorStructureObject nso)
            : base("Signal Monitoring - " + nso.Caption)
        {
            m_nso = nso;
            SetView(m_signals);
            AddButton("Start", delegate { m_dispatcher.SetValuesToBeMonitored(Modules()); Log("Monitoring started"); });
            AddButton("Stop", delegate { m_dispatcher.SetValuesToBeMonitored(new Module[0]); Log("Monitoring stopped"); });
            m_rate.Width = 80;
            AddToBar(m_rate);
            AddButton("Set rate (ms)", delegate
            {
                double rate;
                if (double.TryParse(m_rate.Text, out rate))
                {
                    Log("Rate " + rate + (m_dispatcher.SetRefreshingRate(ref rate) ? " taken" : " refused"));
                }
            });
            m_state.AutoSize = true;
            AddToBar(m_state);
            m_signals.ReadOnly = true;
            m_signals.AllowUserToAddRows = false;
            foreach (string column in new string[] { "Page", "Signal", "Value", "Unit", "Valid" })
            {
                m_signals.Columns.Add(column, column);
            }
            Load += delegate { Open(); };
            FormClosing += delegate { Close(m_dispatcher); };
        }

        /// <summary>Gets the dispatcher on this window's thread, reads the pages and the bounds.</summary>
        private void Open()
        {
            m_dispatcher = ((IPCMSignalMonitoringDispatcherBroker)m_nso.PCMObjectType).GetSignalMonitoringDispatcher();
            m_dispatcher.OnDeviceOnline += delegate { State("on line"); };
            m_dispatcher.OnDeviceOffline += delegate { State("off line"); };
            m_dispatcher.OnNewValuesAvailable += OnNewValues;
            m_dispatcher.OnCriticalErrorReport += e => Log("Critical error: " + e.Message);
            m_dispatcher.InitSignalMonitoringHandling(m_nso);
            ValueMode mode = ValueMode.Secondary;
            int capability = 0;
            bool online = false;
            m_dispatcher.GetPagesAndDefaultConfiguration(m_nso, ref m_pages, ref mode, ref capability, ref online);
            State(online ? "on line" : "off line");
            double min = 0, max = 0;
            m_dispatcher.GetRefreshingRateBoundaries(ref min, ref max);
            Log("Refresh rate between " + min + " and " + max + " ms");
            Module[] modules = Modules();
            m_dispatcher.GetSignalValues(ref modules);
            ShowValues();
        }

        private Module[] Modules()
        {
            return m_pages.Where(p => p.Modules != null).SelectMany(p => p.Modules).ToArray();
        }

        private void OnNewValues(UpdatedValuesEventArgs e)
        {
            if (InvokeRequired)
            {
                Post((Action)ShowValues);
                return;
            }
            ShowValues();
        }

        /// <summary>Shows every signal of every page with its current value.</summary>
        private void ShowValues()
        {
            m_signals.Rows.Clear();
            foreach (Page page in m_pages)
            {
                foreach (Module module in page.Modules ?? new Module[0])
                {
                    foreach (Channel channel in module.Channels ?? new Channel[0])
                    {
                        foreach (Signal signal in channel.Signals ?? new Signal[0])
                        {
                            m_signals.Rows.Add(page.Name, signal.Name, signal.Value, signal.Unit, signal.IsValid);
                        }
                    }
                }
            }
        }

        private void Close(IPCMSignalMonitoringDispatcher dispatcher)
        {
            dispatcher.OnNewValuesAvailable -= OnNewValues;
            dispatcher.StopSignalMonitoringHandling(m_nso);
            IDisposable disposable = dispatcher as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }

        private void State(string state)
        {
            if (InvokeRequired)
            {
                Post((Action<string>)State, state);
                return;
            }
            m_state.Text = "Device " + state;
        }
    }
}
