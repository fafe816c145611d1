/*
 * Exposes one shared instance, Default, which hands the helper base class a nested EventSource and
 * this assembly's version string.
 */
using MibeDor;
using System;
using System.Diagnostics.Tracing;

namespace ICPSUX
{
    public class ETW_EventSourceUserExperienceData : ETW_EventSourceUserExperienceDataHelper
    {
        private ETW_EventSourceUserExperienceData() : base(_App_ETW_EventSourceUserExperienceData, typeof(ETW_EventSourceUserExperienceData).Assembly.GetName().Version.ToString())
        {
        }

        public static ETW_EventSourceUserExperienceData Default
        {
            get
            {
                // Created on first read. The EventSource itself is made earlier, when the class's
                // static fields are initialized.
                if (_this == null)
                    _this = new ETW_EventSourceUserExperienceData();

                return _this;
            }
        }

        /// <summary>
        /// Name sets the ETW provider name that trace sessions subscribe to, and the Guid is fixed
        /// here in the attribute.
        /// </summary>
        [
            EventSource(
            Name = "APP_ETW_EventSourceUserExperienceData",
            Guid = "{7FC64D08-7CD1-4F78-9D5D-8D9D8F2C01C1}")
        ]
        class APP_ETW_EventSourceUserExperienceData : EventSource
        {
            public APP_ETW_EventSourceUserExperienceData() : base() { }
        }

        private static APP_ETW_EventSourceUserExperienceData _App_ETW_EventSourceUserExperienceData = new APP_ETW_EventSourceUserExperienceData();
        private static ETW_EventSourceUserExperienceData _this = null;
    }
}
