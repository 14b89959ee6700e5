// Stand-in for the host framework's Sage.Diagnostics namespace: the event log, written to standard
// error.
using System;

namespace Sage.Diagnostics
{
    public enum MessageType
    {
        Error
    }

    public static class EventLogger
    {
        public static void WriteMessage(string source, string message, MessageType type)
        {
            Console.Error.WriteLine("{0} {1}: {2}", type, source, message);
        }
    }
}
