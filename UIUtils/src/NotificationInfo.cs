/*
 * Holds one notification passed through KAPSEvent: its type plus an optional AP, message text,
 * context object and occurrence count. Constructors set every field, and any field not given
 * defaults to null or 0.
 */
using EvlaVan;
using System;

namespace UIUtils
{
    public class NotificationInfo
    {
        public NotificationType type;
        public APInfo apinfo;
        public string notificationStr;
        public Object context_obj;
        public int numOccurances;

        public NotificationInfo(NotificationType intype)
        {
            type = intype;
            notificationStr = null;
            context_obj = null;
            apinfo = null;
            numOccurances = 0;
        }

        public NotificationInfo(NotificationType intype, string message)
        {
            type = intype;
            notificationStr = message;
            context_obj = null;
            apinfo = null;
            numOccurances = 0;
        }

        public NotificationInfo(NotificationType intype, string message, Object context, APInfo apInfo, int occurances = 0)
        {
            type = intype;
            notificationStr = message;
            context_obj = context;
            apinfo = apInfo;
            numOccurances = occurances;
        }

        /// <summary>
        /// Compares only the type and ignores AP, message and count. Two notices of the same type
        /// for different APs count as the same, and a null on either side gives false.
        /// </summary>
        public static bool isSameAs(NotificationInfo ni1, NotificationInfo ni2)
        {
            if (ni1 != null && ni2 != null && ni1.type == ni2.type)
            {
                return true;
            }
            return false;
        }
    }
}
