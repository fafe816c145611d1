using Microsoft.Toolkit.Uwp.Notifications;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using UIUtils;

namespace Zalrevia
{
    /// <summary>
    /// Interaction logic for DisabledServicesWindow.xaml
    /// </summary>
    public partial class DisabledServicesWindow : Window
    {
        /// <summary>
        /// Read by the owner after the window closes. It stays true unless the helper process
        /// reported success.
        /// </summary>
        public bool AppShouldExit = true;
        int MS_TIMEOUT = 60000; //60 seconds timeout for running the process.

        public DisabledServicesWindow(Window owner, bool showError = false)
        {
            InitializeComponent();
            Owner = owner;
            if (showError)
            {
                // Lets the owner open the window directly in the error state.
                ShowError();
            }
        }

        /// <summary>
        /// Call the process EnableStartService.exe from the app's driver folder.
        /// Should be called with elevation.
        /// </summary>
        /// <returns> The error code - 0 for success</returns>
        private int CallProcess()
        {
            // The catch block always replaces this value with -2, so callers see either the
            // helper's exit code or -2.
            int returnCode = -1;

            //Locate the process by pointing into the folder of the app at windir\\System32\\Drivers\\Intel\\ICPS           
            string toololsPath = Path.Combine(Environment.GetEnvironmentVariable("windir"), "System32", "Drivers", "Intel","ICPS");
            StaticLogger.logger.SendInfo("CallProcess - using path of " + toololsPath);
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.FileName = "EnableStartService.exe";
            startInfo.WorkingDirectory = toololsPath;
            startInfo.Verb = "runas"; //Elevated permmisions
            // The runas verb takes effect only through the shell, so UseShellExecute must stay
            // true.
            startInfo.UseShellExecute = true;


            //Set the waiting window
            GridWaiting.Dispatcher.Invoke(() =>
            {
                GridQuestion.Visibility = Visibility.Hidden;
                GridWaiting.Visibility = Visibility.Visible;
                GridError.Visibility = Visibility.Hidden;
            });

            //Run the process and if failed return -1 - unable to start the process.
            try
            {
                // If the user declines the elevation prompt, Process.Start throws and the result
                // becomes -2.
                Process process = Process.Start(startInfo);
                // If the helper is still running after the timeout, reading ExitCode throws, and
                // that case also ends as -2.
                process.WaitForExit(MS_TIMEOUT); //Arbitrary number of timeout - a 60 seconds
                returnCode = process.ExitCode;
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError("EnableStartService process failed with exception: " + e.Message);
                returnCode = -2;
            }
            return returnCode;
        }

        /// <summary>
        /// Shows only the error panel. The only action it offers is exit.
        /// </summary>
        private void ShowError()
        {
            //Set the Error Window
            GridWaiting.Dispatcher.Invoke(() =>
            {
                GridQuestion.Visibility = Visibility.Hidden;
                GridWaiting.Visibility = Visibility.Hidden;
                GridError.Visibility = Visibility.Visible;
            });
        }


        private async void BtnEnableYes_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any nonzero result, including -2 for a start failure or timeout, switches the
                // window to the error panel.
                if (await Task.Run(() => CallProcess()) != 0)
                {
                    ShowError();
                }
                else
                {
                    // Only a zero exit code clears the exit flag, so the owner can re-check for
                    // disabled services instead of quitting.
                    AppShouldExit = false; //Restart the app
                    this.Close(); //Closing the current windows and recheck the warning in the app. If no warning the windows will not show .
                }
            }
            catch (Exception ex)
            {
                StaticLogger.logger.SendWarn("Exception: " + ex.Message);
            }
        }

        private void BtnEnableNo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                AppShouldExit = true;  //Exit the app if the user chose not to repair
                StaticLogger.logger.SendError("DisabledServiceWindow - user clicked NO");
                this.Close();
            }
            catch (Exception ex)
            {
                StaticLogger.logger.SendWarn("Exception: " + ex.Message);
            }
        }

        private void BtnErrorExit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // After a failed repair, the app exits rather than continuing while the services
                // remain disabled.
                AppShouldExit = true; //If we had an error along the way - the only option is to exit the app. We don't want it on state of enabled=no
                StaticLogger.logger.SendError("DisabledServiceWindow - user clicked YES but error occured");
                this.Close();
            }
            catch (Exception ex)
            {
                StaticLogger.logger.SendWarn("Exception: " + ex.Message);
            }
        }
    }
}
