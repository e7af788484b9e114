// Stand-in for the host's signal-monitoring tool contract
// (DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces): the dispatcher interface the host's
// monitoring window drives, its events, the page/module/channel/signal data model it shows, and
// the broker through which an object type hands out a dispatcher.
using System;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces
{
    public delegate void DeviceOnlineHandler();
    public delegate void DeviceOfflineHandler();
    public delegate void NewValuesAvailableHandler(UpdatedValuesEventArgs e);
    public delegate void CriticalErrorReportHandler(CriticalErrorReportEventArgs e);

    /// <summary>
    /// The monitored modules whose signal values were (re)read.
    /// </summary>
    public class UpdatedValuesEventArgs : EventArgs
    {
        public UpdatedValuesEventArgs(Module[] modules)
        {
            Modules = modules;
        }

        public Module[] Modules { get; private set; }
    }

    /// <summary>
    /// A message the monitoring window shows to the user.
    /// </summary>
    public class CriticalErrorReportEventArgs : EventArgs
    {
        public CriticalErrorReportEventArgs(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }

    public enum ChannelType
    {
        AI,
        BO,
        BI,
        NONE,
        Unknown
    }

    public enum ValueMode
    {
        Secondary
    }

    /// <summary>
    /// One page of the monitoring window: its modules.
    /// </summary>
    public class Page
    {
        public Page()
        {
        }

        public Page(string name, int number)
        {
            Name = name;
            Number = number;
        }

        public string Name { get; set; }
        public int Number { get; set; }
        public Module[] Modules { get; set; }
    }

    public class Module
    {
        public Module()
        {
        }

        public Module(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
        public string Type { get; set; }
        public string Slot { get; set; }
        public Channel[] Channels { get; set; }
    }

    public class Channel
    {
        public Channel()
        {
        }

        public Channel(Module parent, int number, ChannelType type, bool isReferenceChannel, string name)
        {
            Parent = parent;
            Number = number;
            Type = type;
            IsReferenceChannel = isReferenceChannel;
            Name = name;
        }

        public string Name { get; set; }
        public ChannelType Type { get; set; }
        public Module Parent { get; set; }
        public int Number { get; set; }
        public bool IsReferenceChannel { get; set; }
        public Signal[] Signals { get; set; }
    }

    public class Signal
    {
        public Signal()
        {
            IsValid = true;
        }

        public Signal(string name, Channel parent, string description) : this()
        {
            Name = name;
            Parent = parent;
            Description = description;
        }

        public string Name { get; set; }
        public string Description { get; set; }
        public Channel Parent { get; private set; }
        public object Value { get; set; }
        public bool IsValid { get; set; }
        public object ConfigReference { get; set; }
        public string Unit { get; set; }
        public int NumberOfDigits { get; set; }
        public int NumberOfDigitsAfterComma { get; set; }
        public string Type { get; set; }
        public int Number { get; set; }
    }

    /// <summary>
    /// The contract between the host's monitoring window and a device's dispatcher.
    /// </summary>
    public interface IPCMSignalMonitoringDispatcher
    {
        bool InitSignalMonitoringHandling(IPCMNavigatorStructureObject nso);
        bool StopSignalMonitoringHandling(IPCMNavigatorStructureObject nso);
        bool ChangeReferenceChannel(ref Channel channel);
        bool ChangeValueMode(ValueMode valueMode);
        bool ForceSignalValue(ref Signal signal);
        bool GetCurrentReferenceChannel(ref Channel channel);
        bool GetCurrentValueMode(ref ValueMode valueMode);
        bool GetPagesAndDefaultConfiguration(IPCMNavigatorStructureObject nso, ref Page[] pages, ref ValueMode defaultValueMode, ref int monitoringCapability, ref bool isDeviceOnline);
        bool GetRefreshingRateBoundaries(ref double minRateInMilliSecond, ref double maxRateInMilliSecond);
        bool GetSignalValues(ref Module[] allSignalSupervised);
        bool SetRefreshingRate(ref double milliseconds);
        bool SetValuesToBeMonitored(Module[] valuesToBeMonitored);
        bool UnforceAll(ref Module[] fullSpectrum);
        bool UnForceSignalValue(ref Signal signal);

        event CriticalErrorReportHandler OnCriticalErrorReport;
        event DeviceOfflineHandler OnDeviceOffline;
        event DeviceOnlineHandler OnDeviceOnline;
        event NewValuesAvailableHandler OnNewValuesAvailable;
    }

    /// <summary>
    /// An object type that hands out a monitoring dispatcher for its nodes.
    /// </summary>
    public interface IPCMSignalMonitoringDispatcherBroker
    {
        IPCMSignalMonitoringDispatcher GetSignalMonitoringDispatcher();
    }
}
