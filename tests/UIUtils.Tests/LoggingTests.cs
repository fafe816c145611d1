using System.Collections.Generic;
using System.Diagnostics.Tracing;
using System.Linq;
using Xunit;

namespace UIUtils.Tests
{
    public class LoggingTests
    {
        private class Listener : EventListener
        {
            public readonly List<string> Messages = new List<string>();

            protected override void OnEventSourceCreated(EventSource eventSource)
            {
                EnableEvents(eventSource, EventLevel.Verbose);
            }

            protected override void OnEventWritten(EventWrittenEventArgs eventData)
            {
                lock (Messages)
                {
                    Messages.AddRange(eventData.Payload?.OfType<string>() ?? Enumerable.Empty<string>());
                }
            }
        }

        /// <summary>
        /// MibeDor's log source comes first, as in the app; UIUtils' own source must still work.
        /// </summary>
        [Fact]
        public void UIUtilsLogReachesAListenerBesideTheMibeDorLog()
        {
            using (Listener listener = new Listener())
            {
                MibeDor.StaticLogger.logger.SendInfo("from MibeDor");
                StaticLogger.logger.SendInfo("from UIUtils");
                Assert.Contains("from UIUtils", listener.Messages);
            }
        }
    }
}
