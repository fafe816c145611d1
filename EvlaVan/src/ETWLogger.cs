using System;
using System.Diagnostics.Tracing;

namespace EvlaVan
{
    /// <summary>
    /// Event source for the library's debug messages; without a listener the calls cost nothing.
    /// </summary>
    [EventSource(Name = "EvlaVan")]
    internal sealed class ETWLogger : EventSource
    {
        internal static ETWLogger Log { get; } = new ETWLogger();

        private ETWLogger() { }

        [Event(1, Level = EventLevel.Informational)]
        internal void Message(String message)
        {
            if (IsEnabled())
            {
                WriteEvent(1, message);
            }
        }
    }
}
