using System;

namespace EvlaVan
{
    /// <summary>
    /// Hands the messages of the shared location-privacy code to this library's DEBUG_OUT.
    /// </summary>
    internal class SharedLogger : IntelConnectPrivacy.IPrivacyLogger
    {
        public void Log(String message)
        {
            DEBUG.DEBUG_OUT(200, message + "\n");
        }
    }
}
