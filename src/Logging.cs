using System;
using System.Diagnostics;

namespace Simpler.Tenpin.Integration
{
    /// <summary>
    /// Writes to the Application event log under the source Simpler.Tenpin.Integration.
    /// </summary>
    public static class Logging
    {
        const string SOURCE = "Simpler.Tenpin.Integration";

        public static void Information(string message)
        {
            EventLog.WriteEntry(SOURCE, message, EventLogEntryType.Information);
        }

        public static void LogToEventLog(Exception ex, string context)
        {
            EventLog.WriteEntry(SOURCE, context + Environment.NewLine + ex, EventLogEntryType.Error);
        }
    }
}
