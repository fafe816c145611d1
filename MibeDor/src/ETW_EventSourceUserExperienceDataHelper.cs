/*
 * Writes user-experience records as self-describing events through a supplied EventSource. Each
 * record carries the fixed id 30, a version string, and the caller's location, event, qualifier,
 * old and new values, and two extra fields. The shorter overloads pad the missing fields with int
 * zeros and all funnel into the generic seven-argument overload. There is no public constructor,
 * so a subclass has to supply the EventSource through a protected constructor. If that source is
 * null, every call is a no-op.
 */
using System;
using System.Diagnostics.Tracing;
using System.Reflection;

namespace MibeDor
{
    public class ETW_EventSourceUserExperienceDataHelper
    {
        private const int EVENT_ID_APPLICATION = 202;
        private const int EVENT_ID_USEREXPERIENCEDATA = 30;

        private EventSource _eventSource;
        private string _strAssemblyVersion = "";

        /// <summary>
        /// Being private, this parameterless constructor stops creation without an EventSource,
        /// even by subclasses.
        /// </summary>
        private ETW_EventSourceUserExperienceDataHelper()
        {

        }

        protected ETW_EventSourceUserExperienceDataHelper(EventSource eventSource, string strAssemblyVersion)
        {
            _eventSource = eventSource;
            _strAssemblyVersion = strAssemblyVersion;
        }

        /// <summary>
        /// The version defaults to the assembly containing this helper class, not the assembly of
        /// the subclass or the caller.
        /// </summary>
        protected ETW_EventSourceUserExperienceDataHelper(EventSource eventSource) : this(eventSource, typeof(ETW_EventSourceUserExperienceDataHelper).Assembly.GetName().Version.ToString())
        {
            

        }

        public void TrackUserExperienceData(int iSourceLocation, int iEvent)
        {
            // The unused fields are logged as 0, so a real value of 0 cannot be told apart from
            // "not given".
            TrackUserExperienceData(iSourceLocation, iEvent, 0, 0, 0, 0, 0);
        }

        public void TrackUserExperienceData(int iSourceLocation, int iEvent, int iEventQualifier)
        {
            TrackUserExperienceData(iSourceLocation, iEvent, iEventQualifier, 0, 0, 0, 0);
        }

        /// <summary>
        /// Old and new values share the type T. The extra fields are padded with int zeros.
        /// </summary>
        public void TrackUserExperienceData<T>(int iSourceLocation, int iEvent, int iEventQualifier, T tOldValue, T tNewValue)
        {
            TrackUserExperienceData(iSourceLocation, iEvent, iEventQualifier, tOldValue, tNewValue, 0, 0);
        }

        public void TrackUserExperienceData<T,Y>(int iSourceLocation, int iEvent, int iEventQualifier, T tOldValue, T tNewValue, Y yEventSpecific1, Y yEventSpecific2)
        {
            if (_eventSource != null)
            {
                // Instantiate EventSourceOption
                EventSourceOptions L_oEsOption = new EventSourceOptions();

                // The opcode is the raw number 202 cast to EventOpcode, not one of the named
                // opcodes.
                L_oEsOption.Opcode = (EventOpcode)EVENT_ID_APPLICATION;
                L_oEsOption.Level = EventLevel.Informational;

                // The anonymous object's property names become the payload field names, so
                // renaming a property changes the logged schema.
                _eventSource.Write("TrackUserExperienceData", L_oEsOption, new
                {
                    EVENT_ID = EVENT_ID_USEREXPERIENCEDATA,
                    VERSION = _strAssemblyVersion,
                    SOURCE_LOCATION = iSourceLocation,
                    EVENT = iEvent,
                    EVENT_QUALIFIER = iEventQualifier,
                    OLD_VALUE = tOldValue,
                    NEW_VALUE = tNewValue,
                    EVENT_SPECIFIC_1 = yEventSpecific1,
                    EVENT_SPECIFIC_2 = yEventSpecific2
                });
            }
        }
    }
}
