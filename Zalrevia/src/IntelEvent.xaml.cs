using System.Windows;
using System.Windows.Controls;
using UIUtils;

namespace Zalrevia
{
    /// <summary>
    /// One row of the intelligent-events list that RecTable keeps in ieColl: the event text and
    /// how many times it occurred.
    /// </summary>
    public partial class IntelEvent : UserControl
    {
        public NotificationInfo info;

        public IntelEvent(NotificationInfo ni, bool isHighContrast)
        {
            InitializeComponent();
            if (isHighContrast)
            {
                txtMsg.Foreground = SystemColors.WindowTextBrush;
                txtCount.Foreground = SystemColors.WindowTextBrush;
            }
            Update(ni);
        }

        public void Update(NotificationInfo ni)
        {
            info = ni;
            txtMsg.Text = info.notificationStr;
            // Placeholders and one-off events carry no count.
            txtCount.Text = info.numOccurances > 0 ? info.numOccurances.ToString() : "";
        }
    }
}
