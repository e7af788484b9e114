/*
 * Drives a module's signal monitoring dispatcher the way the host's monitoring window does. It
 * checks the pages, first values, refresh timing, refresh-rate bounds, offline and online
 * transitions against the simulated SPA bus relays, and the reading of a signal file. WindowThread
 * keeps one STA thread with a message loop for the whole class, and every dispatcher call goes
 * through its Run so that it executes on that thread. Seen subscribes to the dispatcher's events
 * and records them under a lock, pulsing waiters so that WaitFor can block until enough events
 * have arrived or six seconds pass. A typical test builds a module node, gets the dispatcher,
 * attaches Seen, opens the pages, starts monitoring and stops it at the end.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using DRAVEVIO.PCM.Communication;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces;
using SPACOMSignalMonitoringDispatcher;
using Xunit;

namespace SPACOM.Tests
{
    /// <summary>
    /// Tests that switch the simulated relays off or give them another type run alone.
    /// </summary>
    [CollectionDefinition("SPA bus relays", DisableParallelization = true)]
    public class SpaBusRelaysCollection
    {
    }

    /// <summary>
    /// The signal monitoring of a module as the host's monitoring window drives it: the module's
    /// object type hands out the dispatcher; the window's thread runs a message loop (the
    /// dispatcher polls with a WinForms timer) and every call is made on it; the events are
    /// recorded as they come.
    /// </summary>
    [Collection("SPA bus relays")]
    public class SignalMonitoringTests : IClassFixture<SignalMonitoringTests.WindowThread>
    {
        /// <summary>
        /// xUnit creates this fixture once for the class and passes it to every test instance, so
        /// all tests here use the same window thread.
        /// </summary>
        private readonly WindowThread m_window;

        public SignalMonitoringTests(WindowThread window)
        {
            m_window = window;
        }

        /// <summary>
        /// The monitoring window's thread with its message loop, one for all the tests (under
        /// Mono a later loop's thread does not end its loop when told to).
        /// </summary>
        public sealed class WindowThread : IDisposable
        {
            private Form m_form;
            private Thread m_thread;

            public WindowThread()
            {
                // The constructor waits on this until the form's handle exists, because Invoke on
                // a form without a handle throws.
                ManualResetEvent ready = new ManualResetEvent(false);
                m_thread = new Thread(delegate()
                {
                    m_form = new Form();
                    // Reading Handle creates the window handle on this thread, which ties the
                    // form, and every Invoke through it, to this thread.
                    IntPtr handle = m_form.Handle;
                    ready.Set();
                    // Application.Run without a form pumps messages until ExitThread runs on this
                    // thread, which Dispose arranges; the form is then disposed on its own thread.
                    Application.Run();
                    m_form.Dispose();
                });
                // WinForms windows and message loops need a single-threaded apartment.
                m_thread.SetApartmentState(ApartmentState.STA);
                // A background thread, so a loop still running at the end does not keep the test
                // process alive.
                m_thread.IsBackground = true;
                m_thread.Start();
                ready.WaitOne();
            }

            /// <summary>
            /// Seen compares against this id to tell events raised on the read thread from those
            /// raised on the window thread.
            /// </summary>
            public int ThreadId { get { return m_thread.ManagedThreadId; } }

            public T Run<T>(Func<T> call)
            {
                // Invoke blocks until the call has run on the window thread and returns its result
                // as object, hence the cast. An exception thrown inside the call surfaces here on
                // the caller.
                return (T)m_form.Invoke(call);
            }

            public void Dispose()
            {
                // ExitThread has to run on the loop's own thread, so it is invoked through the
                // form rather than called directly.
                m_form.Invoke(new MethodInvoker(Application.ExitThread));
            }
        }

        /// <summary>What the window saw: events in order, with the values as they were then.</summary>
        private sealed class Seen
        {
            /// <summary>
            /// Event names in arrival order ("online", "offline", "values"); WaitFor scans this
            /// list.
            /// </summary>
            public readonly List<string> Events = new List<string>();
            /// <summary>
            /// Parallel to Reads: entry i is the time read i arrived, used to measure the refresh
            /// period.
            /// </summary>
            public readonly List<DateTime> ReadTimes = new List<DateTime>();
            public readonly List<Dictionary<string, Signal>> Reads = new List<Dictionary<string, Signal>>();
            /// <summary>
            /// Critical error reports are kept apart from Events, so WaitFor never counts them.
            /// </summary>
            public readonly List<string> Reports = new List<string>();

            public Seen(IPCMSignalMonitoringDispatcher dispatcher, int windowThread)
            {
                dispatcher.OnDeviceOnline += delegate { Add("online"); };
                dispatcher.OnDeviceOffline += delegate { Add("offline"); };
                // Locks like the other handlers but does not pulse, since nothing waits on
                // reports.
                dispatcher.OnCriticalErrorReport += delegate(CriticalErrorReportEventArgs e) { lock (this) { Reports.Add(e.Message); } };
                dispatcher.OnNewValuesAvailable += delegate(UpdatedValuesEventArgs e)
                {
                    // The read thread reports the values it has just read.
                    if (Thread.CurrentThread.ManagedThreadId != windowThread && e.Modules != null)
                    {
                        // The copy is taken outside the lock, before the next read changes the
                        // live signals, so later asserts compare values as they were at this
                        // event.
                        Dictionary<string, Signal> values = Snapshot(e.Modules);
                        lock (this)
                        {
                            Reads.Add(values);
                            ReadTimes.Add(DateTime.UtcNow);
                            Events.Add("values");
                            // Wakes any WaitFor blocked in Monitor.Wait so it rescans the list.
                            Monitor.PulseAll(this);
                        }
                    }
                };
            }

            private void Add(string name)
            {
                lock (this)
                {
                    Events.Add(name);
                    Monitor.PulseAll(this);
                }
            }

            /// <summary>Waits until the events since <paramref name="from"/> hold <paramref name="name"/> <paramref name="count"/> times.</summary>
            public int WaitFor(string name, int from, int count)
            {
                // The deadline is fixed once, so repeated wakeups without a match still end six
                // seconds after the call.
                DateTime end = DateTime.UtcNow.AddSeconds(6);
                lock (this)
                {
                    while (true)
                    {
                        int found = 0;
                        // Counts matches from index from onward and returns the index of the
                        // count-th one. For example, with from 0 and count 2 on online, values,
                        // values it returns 2.
                        for (int i = from; i < Events.Count; i++)
                        {
                            if (Events[i] == name && ++found == count)
                            {
                                return i;
                            }
                        }
                        TimeSpan left = end - DateTime.UtcNow;
                        // When time is up this throws inside the lock, which releases it and fails
                        // the test naming the missing event.
                        Assert.True(left > TimeSpan.Zero, "no " + name + " event");
                        // Wait releases the lock so handlers can add and pulse; after waking, the
                        // whole scan starts again at from.
                        Monitor.Wait(this, left);
                    }
                }
            }

            /// <summary>
            /// Read under the lock so a test can pass it as from to a later WaitFor and see only
            /// newer events.
            /// </summary>
            public int Count { get { lock (this) { return Events.Count; } } }
        }

        /// <summary>Copies each signal (by its shown name) with its value and validity at this moment.</summary>
        private static Dictionary<string, Signal> Snapshot(Module[] modules)
        {
            // Keyed by signal name, so a name repeated across channels or modules keeps only the
            // last copy.
            Dictionary<string, Signal> values = new Dictionary<string, Signal>();
            foreach (Module module in modules)
            {
                foreach (Channel channel in module.Channels)
                {
                    foreach (Signal signal in channel.Signals)
                    {
                        // A fresh Signal with the same name and channel, into which the live
                        // value, validity and unit are copied, so later reads do not change it.
                        Signal copy = new Signal(signal.Name, channel, null);
                        copy.Value = signal.Value;
                        copy.IsValid = signal.IsValid;
                        copy.Unit = signal.Unit;
                        values[signal.Name] = copy;
                    }
                }
            }
            return values;
        }

        /// <summary>A module of a new example project at an SPA address.</summary>
        private static IPCMNavigatorStructureObject ModuleNode(string moduleName, int address)
        {
            return ProjectModules.Module(address, moduleName);
        }

        /// <summary>The dispatcher the module's object type hands out, made on the window's thread.</summary>
        private IPCMSignalMonitoringDispatcher Dispatcher(IPCMNavigatorStructureObject nso)
        {
            // Checks that the tool is offered before casting to the broker interface; the cast
            // would throw InvalidCastException if the type did not implement it.
            Assert.Contains("Signal Monitoring", nso.PCMObjectType.ObjectTools);
            return m_window.Run(() => ((IPCMSignalMonitoringDispatcherBroker)nso.PCMObjectType).GetSignalMonitoringDispatcher());
        }

        /// <summary>Opens the monitoring of a module as the window does; returns its pages.</summary>
        private Page[] Open(IPCMSignalMonitoringDispatcher dispatcher, IPCMNavigatorStructureObject nso, out bool online)
        {
            // These locals are filled by ref inside the delegate on the window thread. Run returns
            // only after the delegate has finished, so they are set when read below.
            Page[] pages = null;
            bool isOnline = false;
            // Initialisation comes before the pages are requested and has to return true.
            Assert.True(m_window.Run(() => dispatcher.InitSignalMonitoringHandling(nso)));
            bool opened = m_window.Run(delegate
            {
                // Secondary mode and zero capability are only starting values for the ref
                // arguments; their results are not used here.
                ValueMode mode = ValueMode.Secondary;
                int capability = 0;
                return dispatcher.GetPagesAndDefaultConfiguration(nso, ref pages, ref mode, ref capability, ref isOnline);
            });
            // The return value has to equal the online flag, so opening reports false exactly when
            // the device is offline, which the no-protocol test relies on.
            Assert.Equal(isOnline, opened);
            online = isOnline;
            return pages;
        }

        private static Module[] ModulesOf(Page[] pages)
        {
            List<Module> modules = new List<Module>();
            foreach (Page page in pages)
            {
                modules.AddRange(page.Modules);
            }
            return modules.ToArray();
        }

        private static string Currents(Dictionary<string, Signal> read)
        {
            // Joins the three differential currents into one string so two reads can be compared
            // in one assert.
            return read["Differential current IL1"].Value + " " + read["Differential current IL2"].Value + " " + read["Differential current IL3"].Value;
        }

        private static double Number(object value)
        {
            // Values arrive as strings, so they are parsed with the invariant culture; a
            // comma-decimal culture would misread the decimal point.
            return double.Parse((string)value, CultureInfo.InvariantCulture);
        }

        [WindowsFact]
        public void OpenShowsPagesSignalsFirstValuesAndDeviceOnline()
        {
            // SPCJ4D28 at SPA address 2.
            IPCMNavigatorStructureObject nso = ModuleNode("SPCJ4D28", 2);
            IPCMSignalMonitoringDispatcher dispatcher = Dispatcher(nso);
            Seen seen = new Seen(dispatcher, m_window.ThreadId);
            bool online;
            Page[] pages = Open(dispatcher, nso, out online);
            // Monitoring is stopped right after opening; the online event stays in Events, so
            // waiting for it afterwards still finds it.
            m_window.Run(() => dispatcher.StopSignalMonitoringHandling(nso));

            Assert.True(online);
            seen.WaitFor("online", 0, 1);
            Assert.Equal(new[] { "Measured values", "Output signals" }, Array.ConvertAll(pages, p => p.Name));
            Assert.Equal(new[] { 1, 2 }, Array.ConvertAll(pages, p => p.Number));
            // The first values come with the pages themselves, before any values are set to be
            // monitored.
            Dictionary<string, Signal> first = Snapshot(ModulesOf(pages));
            Assert.Equal(new[] { "Phase current IL1", "Phase current IL2", "Phase current IL3", "Residual current I0",
                "Start of stage I>", "Trip of stage I>", "Start of stage I0>", "Trip of stage I0>" }, first.Keys);
            Assert.Equal(ChannelType.AI, pages[0].Modules[0].Channels[0].Type);
            Assert.Equal("1I1", pages[0].Modules[0].Channels[0].Signals[0].ConfigReference);
            Assert.Equal("xIn", first["Phase current IL1"].Unit);
            // Numbers are checked against ranges rather than exact values, since the simulated
            // values change between reads.
            Assert.InRange(Number(first["Phase current IL1"].Value), 0.6, 1.0);
            Assert.InRange(Number(first["Residual current I0"].Value), 0.5, 3.5);
            // Binary signals carry bool values, not strings.
            Assert.IsType<bool>(first["Start of stage I>"].Value);
        }

        [WindowsFact]
        public void MonitoringRefreshesAtFileRateUntilStopped()
        {
            IPCMNavigatorStructureObject nso = ModuleNode("SPCD3D53", 1);
            IPCMSignalMonitoringDispatcher dispatcher = Dispatcher(nso);
            Seen seen = new Seen(dispatcher, m_window.ThreadId);
            bool online;
            Page[] pages = Open(dispatcher, nso, out online);
            Assert.True(online);

            // Reads begin only once the values to monitor are set; two reads are awaited so that
            // the period can be measured.
            Assert.True(m_window.Run(() => dispatcher.SetValuesToBeMonitored(ModulesOf(pages))));
            seen.WaitFor("values", 0, 2);
            Assert.True(m_window.Run(() => dispatcher.StopSignalMonitoringHandling(nso)));
            // Taken after the stop call has returned; no event may follow it.
            int stoppedAt = seen.Count;

            // The file's RefRate is 1000 ms.
            Assert.InRange((seen.ReadTimes[1] - seen.ReadTimes[0]).TotalMilliseconds, 800, 1400);
            // The two reads differ, so each read fetches fresh data rather than repeating the
            // first.
            Assert.NotEqual(Currents(seen.Reads[0]), Currents(seen.Reads[1]));
            // 1300 ms exceeds one 1000 ms period, so a read still scheduled would have added an
            // event by now.
            Thread.Sleep(1300);
            Assert.Equal(stoppedAt, seen.Count);
        }

        [WindowsFact]
        public void RefreshRateInsideFileBoundsTakenOutsideRefused()
        {
            IPCMNavigatorStructureObject nso = ModuleNode("SPCD3D53", 1);
            IPCMSignalMonitoringDispatcher dispatcher = Dispatcher(nso);
            Seen seen = new Seen(dispatcher, m_window.ThreadId);
            bool online;
            Page[] pages = Open(dispatcher, nso, out online);

            double min = -1, max = -1;
            // The bounds are in milliseconds, 500 and 10000, which the error text shows as 0.5 and
            // 10 seconds.
            Assert.True(m_window.Run(() => dispatcher.GetRefreshingRateBoundaries(ref min, ref max)));
            Assert.Equal(500, min);
            Assert.Equal(10000, max);

            // 20000 ms is above the 10000 maximum, so the call returns false and raises exactly
            // one critical error report.
            double tooSlow = 20000;
            Assert.False(m_window.Run(() => dispatcher.SetRefreshingRate(ref tooSlow)));
            Assert.Single(seen.Reports);
            Assert.Contains("between 0.5 and 10 seconds", seen.Reports[0]);

            // 500 ms equals the minimum, so it is accepted and adds no report.
            double rate = 500;
            Assert.True(m_window.Run(() => dispatcher.SetRefreshingRate(ref rate)));
            Assert.Single(seen.Reports);
            m_window.Run(() => dispatcher.SetValuesToBeMonitored(ModulesOf(pages)));
            seen.WaitFor("values", 0, 2);
            m_window.Run(() => dispatcher.StopSignalMonitoringHandling(nso));
            // Reads now come about 500 ms apart, hence the 300 to 800 ms window.
            Assert.InRange((seen.ReadTimes[1] - seen.ReadTimes[0]).TotalMilliseconds, 300, 800);
        }

        [WindowsFact]
        public void OfflineRelayReportedAndMonitoringResumes()
        {
            // The simulated relay at the module's own address 1, so switching it changes what the
            // dispatcher sees.
            SimulatedRelay relay = SpaBus.Relay(1);
            IPCMNavigatorStructureObject nso = ModuleNode("SPCD3D53", 1);
            IPCMSignalMonitoringDispatcher dispatcher = Dispatcher(nso);
            Seen seen = new Seen(dispatcher, m_window.ThreadId);
            bool online;
            Module[] modules = ModulesOf(Open(dispatcher, nso, out online));
            m_window.Run(() => dispatcher.SetValuesToBeMonitored(modules));
            seen.WaitFor("values", 0, 1);
            try
            {
                // The address does not answer; the window asks for values meanwhile.
                relay.Online = false;
                seen.WaitFor("offline", seen.Count, 1);
                // Asking for values while offline must not throw, since Run would pass the
                // exception on.
                m_window.Run(() => dispatcher.GetSignalValues(ref modules));
                relay.Online = true;
                // Waits for online after the current count, then for a values event after that
                // online, and keeps the latter's index as the start for the next search.
                int back = seen.WaitFor("values", seen.WaitFor("online", seen.Count, 1), 1);

                // The address answers with another module type.
                relay.TypeDesignation = "SPCJ 4D28";
                // Searching past back keeps the earlier offline event from satisfying this wait; a
                // wrong type designation counts as offline.
                seen.WaitFor("offline", back + 1, 1);
                relay.TypeDesignation = "SPCD 3D53";
                seen.WaitFor("values", seen.WaitFor("online", seen.Count, 1), 1);
            }
            finally
            {
                // Restores the shared relay even when an assert fails, since other tests in the
                // collection use the same address.
                relay.Online = true;
                relay.TypeDesignation = "SPCD 3D53";
                m_window.Run(() => dispatcher.StopSignalMonitoringHandling(nso));
            }
            // After coming back, every signal of the last read has to be valid.
            Assert.All(seen.Reads[seen.Reads.Count - 1].Values, s => Assert.True(s.IsValid));
        }

        [WindowsFact]
        public void PagesReadAgainStillRefresh()
        {
            IPCMNavigatorStructureObject nso = ModuleNode("SPCD3D53", 1);
            IPCMSignalMonitoringDispatcher dispatcher = Dispatcher(nso);
            Seen seen = new Seen(dispatcher, m_window.ThreadId);
            bool online;
            // Opened twice on the same dispatcher; the pages from the second call still have to
            // receive reads.
            Open(dispatcher, nso, out online);
            Page[] pages = Open(dispatcher, nso, out online);

            m_window.Run(() => dispatcher.SetValuesToBeMonitored(ModulesOf(pages)));
            seen.WaitFor("values", 0, 1);
            m_window.Run(() => dispatcher.StopSignalMonitoringHandling(nso));
        }

        [WindowsFact]
        public void ModuleWithoutProtocolShowsPlaceholderAndStops()
        {
            IPCMNavigatorStructureObject nso = ModuleNode("SPCD3D53", 1);
            // Clears ProtocolName on the module's grandparent, so the module has no protocol to
            // reach the relay.
            nso.GetParent().GetParent().Dso.SetPropertyValue("ProtocolName", "");
            IPCMSignalMonitoringDispatcher dispatcher = Dispatcher(nso);
            bool online;
            Page[] pages = Open(dispatcher, nso, out online);

            Assert.False(online);
            // Without a protocol the window gets a single placeholder page named Default.
            Assert.Equal("Default", Assert.Single(pages).Name);
            // Setting values and stopping still succeed on the placeholder.
            Assert.True(m_window.Run(() => dispatcher.SetValuesToBeMonitored(ModulesOf(pages))));
            Assert.True(m_window.Run(() => dispatcher.StopSignalMonitoringHandling(nso)));
        }

        [WindowsFact]
        public void SignalFileTypeAfterOtherChildrenAndUnknownPage()
        {
            string path = Path.GetTempFileName();
            // The module's type is AnalogInput, but the signal's own Type child, which follows
            // ConfigReference, says BinaryOutput; the assert below expects the signal's type.
            File.WriteAllText(path, "<SignalMonitoring><Module name=\"Outputs\" slot=\"1\" type=\"AnalogInput\">"
                + "<Signal name=\"TRIP\"><ConfigReference>1O2</ConfigReference><Type>BinaryOutput</Type></Signal></Module></SignalMonitoring>");
            // The file is deleted right after construction, so XMLHandling has to read everything
            // it needs in its constructor.
            XMLHandling xml = new XMLHandling(path);
            File.Delete(path);

            Assert.Equal(ChannelType.BO, xml.GetChannelOfSignal("Outputs", "TRIP").Type);
            // An unknown page yields a channel object without a name rather than null.
            Assert.Null(xml.GetChannelOfSignal("Inputs", "TRIP").Name);
            Assert.Empty(xml.GetSignalsOfPage("Inputs"));
        }
    }
}
