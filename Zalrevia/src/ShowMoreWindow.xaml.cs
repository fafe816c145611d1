/*
 * Shows a caller-supplied list of AppItem entries in a simple closable window. It uses the same
 * Chinese-font and text-direction setup as the settings dialog.
 */
using System;
using System.Windows;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Controls;
using Microsoft.Toolkit.Uwp.Notifications;

namespace Zalrevia {
    public partial class ShowMoreWindow : Window {

        /// <summary>
        /// The collection is bound as ItemsSource directly, so items added to or removed from it
        /// later show up in the list. The high-contrast subscription goes to an empty handler.
        /// </summary>
        public ShowMoreWindow(ObservableCollection<AppItem> top15, UIHelper helper)
        {
            InitializeComponent();

            if (String.Compare(CultureInfo.CurrentUICulture.Name, "zh-CN", true) == 0)
            {
                Resources["MediumFontFamily"] = Resources["ZHCNFontFamily"];
                Resources["RegularFontFamily"] = Resources["ZHCNFontFamily"];
            }
            if (String.Compare(CultureInfo.CurrentUICulture.Name, "zh-TW", true) == 0)
            {
                Resources["MediumFontFamily"] = Resources["ZHTWFontFamily"];
                Resources["RegularFontFamily"] = Resources["ZHTWFontFamily"];
            }

            FlowDirection = CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
            helper.HighContrastChanged += new UIHelper.HighContrastHandler(Helper_HighContrastChanged);
            moreList.ItemsSource = top15;
        }

        private void Helper_HighContrastChanged(object sender, bool bOn)
        {
        }

        private void Xout_Click(object sender, RoutedEventArgs e)
        {
            // Any exception from Close is swallowed.
            try { Close(); } catch { }
        }
    }
}
