// Stand-in for the host's communication layer (DRAVEVIO.PCM.PCMInterfaces.Communication and
// DRAVEVIO.PCM.Communication's PCMCommunicationWrapper): parameter and file jobs against the
// simulated SPA bus of SpaBus.cs. Job results come back on pool threads.
using System;
using System.IO;
using System.Text;
using System.Threading;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Communication;

namespace DRAVEVIO.PCM.PCMInterfaces.Communication
{
    /// <summary>
    /// Outcome of a parameter job, or of one parameter in it.
    /// </summary>
    public enum ParameterJobStatus
    {
        Done,
        Failed,
        ParameterProgressStatus,
        CommunicationError,
        Timeout
    }

    /// <summary>
    /// How a parameter job is carried out; the stand-in has one way.
    /// </summary>
    public enum ParameterJobControl
    {
        Direct
    }

    /// <summary>
    /// One SPA variable to read or write, with its value and status.
    /// </summary>
    public class PCMParameterDescription
    {
        public PCMParameterDescription(string name) : this(name, null)
        {
        }

        public PCMParameterDescription(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public PCMParameterDescription(string name, string value, ParameterJobStatus status) : this(name, value)
        {
            Status = status;
        }

        public string Name { get; private set; }
        public object Value { get; set; }
        public ParameterJobStatus Status { get; set; }
        public string Description { get; set; }
        public string StatusText { get; set; }
    }

    public enum FileType
    {
        Text,
        Binary
    }

    public enum FileJobStatus
    {
        Ready,
        FileClosed,
        Failed
    }

    /// <summary>
    /// A file built in memory and saved, or read from a relay.
    /// </summary>
    public class PCMFileDescription
    {
        private MemoryStream m_content = new MemoryStream();

        public PCMFileDescription(FileType type) : this(type, 0)
        {
        }

        public PCMFileDescription(FileType type, int capacity)
        {
            Type = type;
            m_content.Capacity = capacity;
        }

        public PCMFileDescription(FileType type, string name) : this(type, 0)
        {
            Name = name;
        }

        public FileType Type { get; private set; }
        public string Name { get; set; }

        public byte[] Bytes
        {
            get { return m_content.ToArray(); }
            set { m_content = new MemoryStream(); m_content.Write(value, 0, value.Length); }
        }

        /// <summary>Appends text as it stands (no line end is added).</summary>
        public void Append(string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            m_content.Write(bytes, 0, bytes.Length);
        }

        public void Save(string path)
        {
            File.WriteAllBytes(path, Bytes);
        }
    }

    public enum ReservationStatus
    {
        OK,
        Refused
    }

    public class PCMReservationInfo
    {
        public PCMReservationInfo(ReservationStatus status)
        {
            Status = status;
        }

        public ReservationStatus Status { get; private set; }
    }

    public enum FileTransferType
    {
        HTTP,
        FTP
    }

    public enum ParameterAccessType
    {
        HTTP,
        FTP
    }

    /// <summary>
    /// A protocol an object type talks.
    /// </summary>
    public class PCMProtocolDefinition
    {
        public PCMProtocolDefinition(string name, int id, string version, FileTransferType fileTransfer, ParameterAccessType parameterAccess)
        {
            Name = name;
            Id = id;
            Version = version;
            FileTransfer = fileTransfer;
            ParameterAccess = parameterAccess;
        }

        public string Name { get; private set; }
        public int Id { get; private set; }
        public string Version { get; private set; }
        public FileTransferType FileTransfer { get; private set; }
        public ParameterAccessType ParameterAccess { get; private set; }
    }

    public interface IPCMCommunicationMode
    {
        PCMProtocolDefinition[] SupportedProtocols { get; }
    }
}

namespace DRAVEVIO.PCM.Communication
{
    public delegate void PCMParameterJobReadyEvent(ParameterJobStatus status, PCMParameterDescription[] description);
    public delegate void PCMParameterJobStatusEvent(ParameterJobStatus status, PCMParameterDescription[] description, int count, int totalCount);
    public delegate void PCMFileJobReadyEvent(FileJobStatus status, PCMFileDescription file);
    public delegate void PCMFileJobStatusEvent(FileJobStatus status);

    /// <summary>
    /// Talks to the relay of a node over the simulated SPA bus. The relay is the one at the
    /// node's "StationAddress" (the node's own or its nearest ancestor's).
    /// </summary>
    public class PCMCommunicationWrapper
    {
        private int m_address = -1;

        public PCMParameterJobReadyEvent PCMParameterJobReadyEventHandler { get; set; }
        public PCMParameterJobStatusEvent PCMParameterJobStatusEventHandler { get; set; }
        public PCMFileJobReadyEvent PCMFileJobReadyEventHandler { get; set; }
        public PCMFileJobStatusEvent PCMFileJobStatusEventHandler { get; set; }
        public int RetryCount { get; set; }
        public int RetryDelay { get; set; }

        public PCMReservationInfo BeginSession(IPCMNavigatorStructureObject nso, string host, string toolName, string user)
        {
            m_address = SpaBus.AddressOf(nso);
            return new PCMReservationInfo(m_address < 0 ? ReservationStatus.Refused : ReservationStatus.OK);
        }

        public void EndSession()
        {
        }

        private SimulatedRelay Relay()
        {
            // The relay is looked up for each job, so one that is switched off or on is seen.
            SimulatedRelay relay = SpaBus.Relay(m_address);
            return relay != null && relay.Online ? relay : null;
        }

        public void StartParameterReadJob(PCMParameterDescription[] descriptions, ParameterJobControl control)
        {
            RunJob(descriptions, false);
        }

        public void StartParameterWriteJob(PCMParameterDescription[] descriptions, ParameterJobControl control)
        {
            RunJob(descriptions, true);
        }

        public void StopParameterJob()
        {
        }

        public void SkipParameterJob()
        {
        }

        public void RetryParameterJob()
        {
        }

        private void RunJob(PCMParameterDescription[] descriptions, bool write)
        {
            PCMParameterJobReadyEvent ready = PCMParameterJobReadyEventHandler;
            PCMParameterJobStatusEvent status = PCMParameterJobStatusEventHandler;
            ThreadPool.QueueUserWorkItem(delegate
            {
                SimulatedRelay relay = Relay();
                bool ok = relay != null;
                for (int i = 0; ok && i < descriptions.Length; i++)
                {
                    PCMParameterDescription d = descriptions[i];
                    string answer = write ? (relay.Write(d.Name, d.Value == null ? null : d.Value.ToString()) ? "" : null) : relay.Read(d.Name);
                    ok = answer != null;
                    if (ok && !write)
                    {
                        d.Value = answer;
                    }
                    d.Status = ok ? ParameterJobStatus.Done : ParameterJobStatus.Failed;
                    if (status != null)
                    {
                        status(ok ? ParameterJobStatus.ParameterProgressStatus : ParameterJobStatus.Failed, descriptions, i, descriptions.Length);
                    }
                }
                if (relay == null && status != null)
                {
                    status(ParameterJobStatus.Failed, descriptions, 0, descriptions.Length);
                }
                if (ready != null)
                {
                    ready(ok ? ParameterJobStatus.Done : ParameterJobStatus.Failed, descriptions);
                }
            });
        }

        /// <summary>Reads a file held by the relay.</summary>
        public void StartFileReadJob(PCMFileDescription file, int timeout)
        {
            PCMFileJobReadyEvent ready = PCMFileJobReadyEventHandler;
            ThreadPool.QueueUserWorkItem(delegate
            {
                SimulatedRelay relay = Relay();
                byte[] content = relay == null ? null : relay.ReadFile(file.Name);
                if (content != null)
                {
                    file.Bytes = content;
                }
                if (ready != null)
                {
                    ready(content == null ? FileJobStatus.Failed : FileJobStatus.Ready, file);
                }
            });
        }
    }
}
