/*
 * Checks that each of three EventSource-based loggers reaches an EventListener, which collects
 * every string payload written at any level.
 */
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

            /// <summary>
            /// Called for each source, including ones created before the listener; Verbose enables
            /// every level.
            /// </summary>
            protected override void OnEventSourceCreated(EventSource eventSource)
            {
                EnableEvents(eventSource, EventLevel.Verbose);
            }

            protected override void OnEventWritten(EventWrittenEventArgs eventData)
            {
                // Events may arrive on other threads, so additions are locked. A null payload adds
                // nothing, and only string items are kept.
                lock (Messages)
                {
                    Messages.AddRange(eventData.Payload?.OfType<string>() ?? Enumerable.Empty<string>());
                }
            }
        }

        /// <summary>
        /// The MibeDor, AnalyticsDataAccess and UIUtils logs live side by side in the app; each
        /// must reach a listener.
        /// </summary>
        [Fact]
        public void EachLogReachesAListener()
        {
            using (Listener listener = new Listener())
            {
                MibeDor.StaticLogger.logger.SendInfo("from MibeDor");
                AnalyticsDataAccess.ADAStaticLogger.logger.SendInfo("from AnalyticsDataAccess");
                StaticLogger.logger.SendInfo("from UIUtils");
                // EndsWith allows for text the logger puts before the message.
                Assert.Contains(listener.Messages, m => m.EndsWith("from MibeDor"));
                Assert.Contains(listener.Messages, m => m.EndsWith("from AnalyticsDataAccess"));
                Assert.Contains(listener.Messages, m => m.EndsWith("from UIUtils"));
            }
        }
    }
}
