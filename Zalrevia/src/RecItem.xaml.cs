/*
 * Shows one notification's text with optional connect and delete buttons and reports clicks to the
 * owner through two events carrying the NotificationInfo. Deleting is deferred: the item swaps to
 * a removed panel for seven seconds and then raises RecItemDeleteClicked, unless the countdown is
 * cancelled, in which case _commitDeleteOnCancel decides whether the delete still goes through or
 * the item is restored. Colors follow the helper's high-contrast events, which write
 * application-wide resources, and Cleanup must be called to unsubscribe and stop any countdown.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using UIUtils;
using System.Windows.Input;

namespace Zalrevia
{
    /// <summary>
    /// Interaction logic for RecItem.xaml
    /// </summary>
    public partial class RecItem : UserControl
    {
        public delegate void RecItemEventHandler(object sender, NotificationInfo ni);
        public event RecItemEventHandler RecItemConnectClicked;
        public event RecItemEventHandler RecItemDeleteClicked;
        /// <summary>
        /// Owns the current delete countdown; null before the first delete click and after
        /// CancelPendingDelete or Cleanup.
        /// </summary>
        private CancellationTokenSource _deleteCts;
        /// <summary>
        /// Read after the countdown is cancelled: true makes the delete proceed, false restores the
        /// item. Only CancelPendingDelete sets it true.
        /// </summary>
        private bool _commitDeleteOnCancel = false;

        public NotificationInfo info;
        public RecItem(UIHelper uihelper, NotificationInfo ni, bool isHighContrast = false)
        {
            InitializeComponent();
            // For zh-CN and zh-TW UI cultures, both font family resources of this control are
            // pointed at the matching Chinese font.
            if (string.Compare(CultureInfo.CurrentUICulture.Name, "zh-CN", ignoreCase: true) == 0)
            {
                // Update the resource
                Resources["MediumFontFamily"] = Resources["ZHCNFontFamily"];
                Resources["RegularFontFamily"] = Resources["ZHCNFontFamily"];
            }
            if (string.Compare(CultureInfo.CurrentUICulture.Name, "zh-TW", ignoreCase: true) == 0)
            {
                Resources["MediumFontFamily"] = Resources["ZHTWFontFamily"];
                Resources["RegularFontFamily"] = Resources["ZHTWFontFamily"];
            }

            _helper = uihelper;
            _helper.HighContrastChanged += _helper_HighContrastChanged;
            // Only high contrast is applied at construction; otherwise the control keeps the
            // colors its resources already hold.
            if (isHighContrast)
            {
                setHighContrast(isHighContrast);
            }
            info = ni;
            txtMsg.Text = info.notificationStr;

            // The connect button appears only for HIDDEN_WARRANTY_NOTIFICATION; for other types it
            // is collapsed and its column shrunk to zero width.
            if (info.type != NotificationType.HIDDEN_WARRANTY_NOTIFICATION)
            {
                this.btnConnect.Visibility = Visibility.Collapsed;

                // Set the colums to 0
                this.colButton.Width = new GridLength(0);
            }

            if ((info.type == NotificationType.MAN_UPGRADE_MESSAGE)
                || (info.type == NotificationType.ADVERTORIAL))
            {
                // Hidden, unlike Collapsed, keeps the button's layout space.
                this.btnDelete.Visibility = Visibility.Hidden;
            }
          
        }

        public override string ToString()
        {
            return info.notificationStr;
        }

        public void Update(NotificationInfo ni)
        {
            // Only the text is refreshed; the button visibility chosen from the earlier type in
            // the constructor is not recomputed.
            info = ni;
            txtMsg.Text = info.notificationStr;
        }

        public void hideDelButton()
        {
            this.btnDelete.Visibility = Visibility.Hidden;
        }

        public void Cleanup()
        {
            if (_helper != null)
            {
                _helper.HighContrastChanged -= _helper_HighContrastChanged;
            }
            
            // Cancelling here restores the item rather than deleting it, because
            // _commitDeleteOnCancel is false whenever _deleteCts is still set.
            if (_deleteCts != null)
            {
                _deleteCts.Cancel();
                _deleteCts.Dispose();
                _deleteCts = null;
            }
        }


        private async void BtnDelete_Click(object sender, RoutedEventArgs e)
        {
            this.gridrecItem.Visibility = Visibility.Collapsed;
            this.gridElementRemoved.Visibility = Visibility.Visible;
            this.txtElementRemoved.Focus(); // Promote accessibility

            // Cancel any existing delete operation
            _deleteCts?.Cancel();
            _deleteCts?.Dispose();
            // A fresh source per click; the token is captured locally because CancelPendingDelete
            // may null the field before the await resumes.
            _deleteCts = new CancellationTokenSource();
            _commitDeleteOnCancel = false;
            var token = _deleteCts.Token;

            try
            {
                // Example: clicking delete then waiting 7000 ms skips the catch and raises
                // RecItemDeleteClicked; calling CancelPendingDelete at 3000 ms throws here with
                // the flag true and also reaches the delete, only earlier.
                await Task.Delay(7000, token);
            }
            catch (TaskCanceledException)
            {
                if (!_commitDeleteOnCancel)
                {
                    this.gridrecItem.Visibility = Visibility.Visible;
                    this.gridElementRemoved.Visibility = Visibility.Collapsed;
                    return;
                }
                // If committed, continue with delete
            }

            this.gridrecItem.Visibility = Visibility.Visible;
            this.gridElementRemoved.Visibility = Visibility.Collapsed;
            // Logging and telemetry follow the event, so they record only deletes that went
            // through.
            RecItemDeleteClicked?.Invoke(this, this.info);
            StaticLogger.logger.SendInfo("BtnDelete clicked for " + this.info.type + " " + this.info.notificationStr);

            ICPSUX.ETW_EventSourceUserExperienceData.Default.TrackUserExperienceData(0, (byte)ICPSUX.UserAction.Click, (byte)ICPSUX.UserTarget.RecoDelete);
        }

        public void CancelPendingDelete()
        {
            // Acts only on a countdown that is still running; the field is nulled afterwards, so
            // repeat calls do nothing.
            if (_deleteCts != null && !_deleteCts.IsCancellationRequested)
            {
                _commitDeleteOnCancel = true;
                _deleteCts.Cancel();
                _deleteCts.Dispose();
                _deleteCts = null;
            }
        }

        private void BtnConnect_Click(object sender, RoutedEventArgs e)
        {
            RecItemConnectClicked?.Invoke(this, this.info);
            StaticLogger.logger.SendInfo("BtnConnect clicked for " + this.info.type + " " + this.info.notificationStr);
            ICPSUX.ETW_EventSourceUserExperienceData.Default.TrackUserExperienceData(0, (byte)ICPSUX.UserAction.Click, (byte)ICPSUX.UserTarget.RecoConnect);
        }

        /// <summary>
        /// Apart from one local brush, this writes Application.Current.Resources, so the change
        /// reaches every element using those keys; the non-high-contrast branch restores them from
        /// the matching backup keys. Any failure is logged as an error.
        /// </summary>
        public void setHighContrast(bool isHighContrast)
        {
            try
            {
                if (isHighContrast)
                {
                    ((SolidColorBrush)Resources["RecButtonBlueBrush"]).Color = (Color)SystemColors.ControlColor;
                    Application.Current.Resources["RecWhite"] = SystemColors.ControlTextColor;
                    Application.Current.Resources["RecButtonMouseOverBlue"] = SystemColors.HighlightColor;
                    Application.Current.Resources["RecDarkGrey"] = SystemColors.ControlTextColor;
                    Application.Current.Resources["RecButtonOver"] = SystemColors.HighlightTextColor;
                }
                else
                {
                    ((SolidColorBrush)Resources["RecButtonBlueBrush"]).Color = (Color)Application.Current.Resources["RecIntelBlue"];
                    Application.Current.Resources["RecWhite"] = (Color)Application.Current.Resources["RecWhite_bckp"];
                    Application.Current.Resources["RecButtonMouseOverBlue"] = (Color)Application.Current.Resources["RecButtonMouseOverBlue_bkup"];
                    Application.Current.Resources["RecDarkGrey"] = (Color)Application.Current.Resources["RecDarkGrey_bckp"];
                    Application.Current.Resources["RecButtonOver"] = (Color)Application.Current.Resources["RecButtonOverBckp"];
                }
            }
            catch (Exception ee)
            {
                StaticLogger.logger.SendError("RecItem - exception changing colors for high contrast " + ee.Message);
            }
        }

        //event handler for high contrast changes
        void _helper_HighContrastChanged(object sender, bool isHighContrast)
        {
            setHighContrast(isHighContrast);
        }

        private void btnDelete_MouseEnter(object sender, MouseEventArgs e)
        {
            // The hover icon is recolored with the system highlight text color in high contrast,
            // otherwise with the application RecBlackButton color.
            if (_helper.isHighContrast())
            {
                // The brush is cloned so recoloring its GeometryDrawing children does not alter
                // the shared trash_outlined resource; the cast assumes its Drawing is a
                // DrawingGroup.
                DrawingBrush trashCanIcon = ((DrawingBrush)FindResource("trash_outlined")).Clone();
                foreach (var drawing in ((DrawingGroup)trashCanIcon.Drawing).Children)
                {
                    if (drawing is GeometryDrawing geometryDrawing)
                    {
                        geometryDrawing.Brush = new SolidColorBrush(SystemColors.HighlightTextColor);
                    }
                }
                trashCanvas.Background = trashCanIcon;
            }
            else
            {
                DrawingBrush trashCanIcon = ((DrawingBrush)FindResource("trash_outlined")).Clone();
                foreach (var drawing in ((DrawingGroup)trashCanIcon.Drawing).Children)
                {
                    if (drawing is GeometryDrawing geometryDrawing)
                    {
                        geometryDrawing.Brush = new SolidColorBrush((Color)Application.Current.Resources["RecBlackButton"]);
                    }
                }
                trashCanvas.Background = trashCanIcon;
            }
            
        }

        private void btnDelete_MouseLeave(object sender, MouseEventArgs e)
        {
            // Goes back to the unmodified shared resource rather than a clone.
            DrawingBrush trashCanIcon = (DrawingBrush)FindResource("trash_outlined");
            trashCanvas.Background = trashCanIcon;
        }
    }
}
