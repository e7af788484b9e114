using System;
using System.IO;

namespace SPACOM.Tests
{
    /// <summary>
    /// What the host's log (the console) printed while an action ran, on any thread.
    /// </summary>
    public static class HostLog
    {
        public static string During(Action action)
        {
            StringWriter log = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(TextWriter.Synchronized(log));
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            return log.ToString();
        }
    }
}
