/*
 * Dialog window tied to an owner window that closes from its close button; failures in either step
 * are logged as warnings rather than thrown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using UIUtils;

namespace Zalrevia
{
    /// <summary>
    /// Interaction logic for QrCodeDisplay.xaml
    /// </summary>
    public partial class QrCodeDisplay : Window
    {
        public QrCodeDisplay(Window owner)
        {
            InitializeComponent();
            try
            {
                // WPF throws here if the owner has never been shown, which only leaves the dialog
                // without an owner.
                this.Owner = owner;
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendWarn("Exception: " + e.Message);
            }
        }

        private void Xout_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception ee)
            {
                StaticLogger.logger.SendWarn("Exception: " + ee.Message);
            }
        }
    }
}
