/*
 * Builds and shows a background-activated notification that recommends a BSSID, with a three-way
 * selection box and Connect and Dismiss buttons. SetUpToastFramework must run first, because it
 * stores the app id that the notifier uses and registers ToastActivator to receive the clicks.
 * BSSIDs listed in the JSON string stored under "HiddenPopUps" are skipped, and dontShow appends
 * to that list. The connect methods forward to helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Toolkit.Uwp.Notifications;
using Windows.UI.Notifications;
using Windows.Data.Xml.Dom;
using Newtonsoft.Json;

namespace Zalrevia
{
    public static partial class ToastHelper
    {
        /// <summary>
        /// Assigned only in SetUpToastFramework, and read when each notification is shown.
        /// </summary>
        private static String app_id;
        public static void SetUpToastFramework(String strid)
        {
            app_id = strid;
            DesktopNotificationManagerCompat.RegisterAumidAndComServer<ToastActivator>(strid);
            DesktopNotificationManagerCompat.RegisterActivator<ToastActivator>();
        }

        public static void ShowAPToast(string strmsg, string BssidStr)
        {
            // A null result means no list is stored, so nothing is hidden.
            List<string> hiddenPopUps = JsonConvert.DeserializeObject<List<string>>(UIUtils.ServiceHelper.GetConfigAttributeString("HiddenPopUps", ""));
            if (hiddenPopUps != null)
            {
                if (hiddenPopUps.Contains(BssidStr))
                {
                    UIUtils.StaticLogger.logger.SendInfo("Not popping up recommendation for better AP -- " + BssidStr + " - is set to be hidden");
                    return;
                }
            }

            // The item ids "ask", "connect" and "dontshow" are the exact strings ToastActivator
            // looks for among the user input values.
            ToastSelectionBox selection = new ToastSelectionBox("options");
            selection.DefaultSelectionBoxItemId = "ask";
            selection.Items.Add(new ToastSelectionBoxItem("ask", Strings.StringDB.AlwaysAsk));
            selection.Items.Add(new ToastSelectionBoxItem("connect", Strings.StringDB.AlwaysConnect));
            selection.Items.Add(new ToastSelectionBoxItem("dontshow", Strings.StringDB.DontShow));

            // Each button's argument is "action&" plus the BSSID, matching the '&' split in
            // ToastActivator.OnActivated.
            var content = new ToastContentBuilder()
                    .AddText(Strings.StringDB.Title_NoTranslation)
                    .AddText(strmsg)
                    .AddToastInput(selection)
                    .AddButton(Strings.StringDB.Connect, ToastActivationType.Background, "connect&" + BssidStr)
                    .AddButton(Strings.StringDB.Dismiss, ToastActivationType.Background, "dismiss&" + BssidStr)
                    .GetToastContent();

            UIUtils.StaticLogger.logger.SendVerbose("Toast XML - " + content.GetContent());

            // Copies the toolkit's XML into a Windows.Data.Xml.Dom document, the form
            // ToastNotification takes.
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(content.GetContent());

            var notification = new ToastNotification(doc);

            ToastNotificationManager.CreateToastNotifier(app_id).Show(notification);
        }

        /// <summary>
        /// Reads the stored list, or starts a new one when none exists, and appends without
        /// checking for an existing entry. It then writes the whole list back as JSON.
        /// </summary>
        public static void dontShow(string BSSID)
        {
            List<string> hiddenPopUps = JsonConvert.DeserializeObject<List<string>>(UIUtils.ServiceHelper.GetConfigAttributeString("HiddenPopUps", ""));
            if (hiddenPopUps == null)
            {
                hiddenPopUps = new List<string>();
            }
            hiddenPopUps.Add(BSSID);
            UIUtils.ServiceHelper.SetConfigAttribute("HiddenPopUps", JsonConvert.SerializeObject(hiddenPopUps));
        }

        /// <summary>
        /// Does nothing when helper is null. The same holds for connectOnce below.
        /// </summary>
        public static void connectAlways()
        {
            helper?.connectAlways();
        }

        public static void connectOnce(string BSSID)
        {
            helper?.connectOnce(BSSID);
        }
    }
}
