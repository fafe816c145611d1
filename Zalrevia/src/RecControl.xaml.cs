/*
 * Binds two lists to a RecTable's recommendation and notification collections and refreshes that
 * table on the list's dispatcher thread from notifications fetched through the helper. initControl
 * must run first, since every other method uses the helper and table it stores. The control also
 * swaps two brush colors for high contrast and can force pending item deletes to finish.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using UIUtils;


namespace Zalrevia
{
    /// <summary>
    /// Interaction logic for RecControl.xaml
    /// </summary>
    public partial class RecControl : UserControl
    {
        private RecTable _recTable;

        public RecControl()
        {
            InitializeComponent();
        }

        internal void initControl(UIHelper helper, RecTable recTable)
        {
            this._helper = helper;
            _helper.HighContrastChanged += _helper_HighContrastChanged;
            setHighContrast(_helper.isHighContrast());
            _recTable = recTable;

            // Binding the collections themselves lets later table changes appear without
            // rebinding.
            this.recList.ItemsSource = _recTable.recColl;

            this.NotifList.ItemsSource = _recTable.notifColl;
        }

        public void dataUpdate()
        {
            // Fetched on the calling thread; only the table change and the layout pass run through
            // the blocking Dispatcher.Invoke.
            List<NotificationInfo> notifications = _helper.GetNotifications();
            recList.Dispatcher.Invoke(() =>
            {

                _recTable.UpdateTable(notifications);
                this.recList.UpdateLayout();

                this.NotifList.UpdateLayout();
            });
        }

        private void _helper_HighContrastChanged(object sender, bool bOn)
        {
            setHighContrast(bOn);
        }

        private void setHighContrast(bool isHighContrast)
        {
            if (isHighContrast)
            {
                ((SolidColorBrush)Resources["MWGreyBackgroundBrush"]).Color = SystemColors.WindowColor;
                ((SolidColorBrush)Resources["MWWindowBlueArrowKey"]).Color = SystemColors.WindowTextColor;
                

            }
            else
            {
                ((SolidColorBrush)Resources["MWGreyBackgroundBrush"]).Color = (Color)Application.Current.Resources["MWGrayBackground"];
                ((SolidColorBrush)Resources["MWWindowBlueArrowKey"]).Color = (Color)Application.Current.Resources["MWBlue"];
            }
        }

        public void resetAndUpdate()
        {
            List<NotificationInfo> notifications = _helper.GetNotifications();
            recList.Dispatcher.Invoke(() =>
            {
                // Same as dataUpdate except the table is reset before the update, inside the same
                // dispatcher call.
                _recTable.ResetTable();
                _recTable.UpdateTable(notifications);
                this.recList.UpdateLayout();

                this.NotifList.UpdateLayout();
            });
        }

        public void CancelAllPendingDeletes()
        {
            // Each item with a running delete countdown commits its delete now instead of waiting;
            // see RecItem.CancelPendingDelete.
            recList.Dispatcher.Invoke(() =>
            {
                foreach (var recItem in _recTable.recColl)
                {
                    recItem.CancelPendingDelete();
                }
                foreach (var notifItem in _recTable.notifColl)
                {
                    notifItem.CancelPendingDelete();
                }
            });
        }
    }
}
