/*
 * Receives clicks on notification buttons and selection input, created through COM with the GUID
 * below. OnActivated moves onto the application's UI thread. An empty argument string opens the
 * main UI. Otherwise the argument string is split into an action and a BSSID, and the selected
 * "options" value decides the follow-up calls into ToastHelper.
 */
using Microsoft.Toolkit.Uwp.Notifications; // Notifications library
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;

namespace Zalrevia
{
    /// <summary>
    /// One instance of this type will be created by COM when a notification  background  action is triggered.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(NotificationActivator.INotificationActivationCallback))]
    [Guid("A5E7BCAF-12E3-4593-BE7F-B7E39815DCFE"), ComVisible(true)]
    class ToastActivator : NotificationActivator
    {
        public override void OnActivated(string invokedArgs, NotificationUserInput userInput, string appUserModelId)
        {
            UIUtils.StaticLogger.logger.SendVerbose("[ToastActivator] OnActivated! " + invokedArgs + " appUserModelId " + appUserModelId);
            // Invoke blocks until the body has run on the application dispatcher's thread, where
            // the ToastHelper calls happen.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // A click on the toast body itself carries empty arguments, and it only starts the
                // UI.
                if (invokedArgs.Length == 0)
                {
                    UIUtils.SharedUIHelper.StartUIFromToast();
                    return;
                }

                // Button arguments have the form "action&BSSID". For example, "connect&X" gives
                // action "connect" and BSSID "X". A string with no '&' leaves BSSID null.
                string[] args = invokedArgs.Split('&');
                string BSSID = null;
                string action = args[0];
                if(args.Count() > 1)
                {
                    BSSID = args[1];
                }

                // Only "connect" has a branch. "dismiss" falls through, yet the selection box
                // checks below still run for it.
                if (action == "connect")
                {
                    ToastHelper.connectOnce(BSSID);
                }

                foreach (string value in userInput.Values)
                {
                    UIUtils.StaticLogger.logger.SendVerbose("userinputvalue = " + value);
                }

                // Values holds the chosen item id of the selection box. So choosing "dontshow" and
                // then pressing Dismiss still hides the BSSID sent with that button.
                if (userInput.Values.Contains("connect"))
                {
                    ToastHelper.connectAlways();
                }
                if (userInput.Values.Contains("dontshow"))
                {
                    ToastHelper.dontShow(BSSID);
                }
            });

        }
    }
}
