/*
 * Carries one arrived event to subscribers: its id, property bag, timestamp and provider id, or an
 * exception raised in place of an event.
 */
using System;

namespace MibeDor.ETW
{
    public sealed class EventArrivedEventArgs : EventArgs
    {
        private readonly ushort eventId;
        private readonly PropertyBag properties;
        private readonly Exception error;
        private readonly Guid _guidProviderId;
        private readonly ulong _ulTimeStamp;

        /// <summary>
        /// On the error path, the id is 0, the timestamp is 0, the provider is Guid.Empty and the
        /// property bag is empty. Properties is therefore still non-null when Error is set.
        /// </summary>
        internal EventArrivedEventArgs(Exception error)
            : this(0, new PropertyBag(), 0, Guid.Empty)
        {
            this.error = error;
        }

        /// <summary>
        /// This constructor leaves Error null, so a null Error marks a real event.
        /// </summary>
        public EventArrivedEventArgs(ushort eventId, PropertyBag properties, ulong ulTimeStamp, Guid guidProviderId)
        {
            this.eventId = eventId;
            this.properties = properties;
            _ulTimeStamp = ulTimeStamp;
            _guidProviderId = guidProviderId;
        }

        public ushort EventId
        {
            get
            {
                return this.eventId;
            }
        }

        public PropertyBag Properties
        {
            get
            {
                return this.properties;
            }
        }

        public ulong TimeStamp => _ulTimeStamp;

        public Guid ProviderId => _guidProviderId;

        public Exception Error
        {
            get
            {
                return this.error;
            }
        }
    }
}
