// Stand-in for the host framework's logging and exception classes (DRAVEVIO.PCM.Utility.*,
// DRAVEVIO.PCM.LoggingUtilities): each message is printed to the console.
using System;
using DRAVEVIO.PCM.Utility.Logging;

namespace DRAVEVIO.PCM.Utility.Logging
{
    /// <summary>
    /// Categories of log messages; the package's parts name different ones.
    /// </summary>
    public enum Category
    {
        Error,
        Information,
        Warning,
        Alarm,
        Exception,
        PCMUtilityException,
        StandardException,
        ExternalModuleFailure,
        ExternalCommunicationFailure,
        Message,
        Debug,
        Success,
        errorToolWindow,
        errorToolError,
        ignoreErrorToolWindow,
        infoToolWindow,
        TechnicalError,
        BusinessError
    }

    /// <summary>
    /// A message for the host's output window: printed on construction.
    /// </summary>
    public class PCMToolMessage
    {
        public PCMToolMessage(string message, Category category)
        {
            Console.WriteLine("[" + category + "] " + message);
        }
    }

    /// <summary>
    /// A log entry written to the output window on request.
    /// </summary>
    public class LoggerObject
    {
        private string m_message;
        private string m_user;
        private string m_module;

        public LoggerObject(string message, Category category, string user, string module)
        {
            m_message = message;
            LogCategory = category;
            m_user = user;
            m_module = module;
        }

        public Category LogCategory { get; set; }

        public void LogToOutputWindow()
        {
            Console.WriteLine("[" + LogCategory + "] " + m_module + " (" + m_user + "): " + m_message);
        }
    }
}

namespace DRAVEVIO.PCM.Utility.Exceptions
{
    /// <summary>
    /// The host's tool exception: it logs itself when constructed, as the package relies on.
    /// </summary>
    public class PCMToolException : Exception
    {
        public PCMToolException(string message) : this(message, Category.Exception)
        {
        }

        public PCMToolException(string message, Category category) : base(message)
        {
            Console.WriteLine("[" + category + "] " + message);
        }

        public PCMToolException(Exception inner) : base(inner.Message, inner)
        {
            Console.WriteLine("[" + Category.Exception + "] " + inner.Message);
        }
    }

    /// <summary>
    /// Thrown by the communication layer when the user cancels a session.
    /// </summary>
    public class BeginSessionCancelledException : Exception
    {
        public BeginSessionCancelledException(string message) : base(message)
        {
        }
    }
}

namespace DRAVEVIO.PCM.Utility
{
    /// <summary>
    /// Log categories used by the monitoring dispatcher.
    /// </summary>
    public static class Constants
    {
        public const Category COMM_CAT = Category.ExternalCommunicationFailure;
        public const Category EXC_CAT = Category.Exception;
        public const Category EXCEPTION_CATEGORY = Category.Exception;
    }
}
