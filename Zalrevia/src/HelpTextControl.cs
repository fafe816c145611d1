/*
 * Hosts the tabbed help page and keeps its tab icon colors, fonts and accessibility numbering in
 * line with the current state. setupControl must run first: it stores the helper, subscribes to
 * its high-contrast event, swaps fonts for Chinese cultures, applies the contrast colors and sets
 * the tab visibility. A contrast change rewrites application-wide color resources and then
 * recolors the icon brushes through the selection handler, which copies the selected or unselected
 * color into each brush. Every change to tab visibility ends in UpdateHelpTabsAutomationSet, which
 * numbers only the visible tabs for UI Automation.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace Zalrevia
{
    public partial class HelpTextControl : UserControl
    {
        /// <summary>
        /// Names of the tabs last numbered for automation, joined by "|". It starts null, so the
        /// first update always runs.
        /// </summary>
        private string _helpTabsSignature;
        /// <summary>
        /// Set through setIsICM; when true, three tabs are hidden.
        /// </summary>
        private bool _isICM;
        /// <summary>
        /// Resource keys of the icon brushes. The list position is read as the tab index, so the
        /// order must follow the order of the tabs in mainTabControl.
        /// </summary>
        private List<String> _listTabIndexToIconResource;

      
        public HelpTextControl()
        {
            // Filled before InitializeComponent so that it is already set whenever the selection
            // handler runs, since that handler would throw on a null list.
            _listTabIndexToIconResource = new List<string>() {"HTNetworksIconBrush",
                                                              "HTPrioIconBrush",
                                                              "HTUsageIconBrush",
                                                              "HTNotificationsIconBrush",
                                                              "HTACMIconBrush",
                                                              "HTBluetoothIconBrush",
                                                              "HTSettingsIconBrush"
                                                             };
            InitializeComponent();

            // Mirrors the layout when the UI culture reads right to left.
            FlowDirection = CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
        }

        public void setupControl(UIHelper helper)
        {
            // Later steps here, such as SetupBtTab, read _helper, so it is assigned before
            // anything else.
            _helper = helper;
            _helper.HighContrastChanged += new UIHelper.HighContrastHandler(_helper_HighContrastChanged);

            // Culture names are compared ignoring case. For zh-CN or zh-TW, both font keys point
            // at the matching Chinese font entry, and any other culture keeps the fonts as
            // defined.
            if (String.Compare(CultureInfo.CurrentUICulture.Name, "zh-CN", true) == 0)
            {
                this.Resources["MediumFontFamily"] = this.Resources["ZHCNFontFamily"];
                this.Resources["RegularFontFamily"] = this.Resources["ZHCNFontFamily"];
            }
            if (String.Compare(CultureInfo.CurrentUICulture.Name, "zh-TW", true) == 0)
            {
                this.Resources["MediumFontFamily"] = this.Resources["ZHTWFontFamily"];
                this.Resources["RegularFontFamily"] = this.Resources["ZHTWFontFamily"];
            }

            // Applies the current contrast state once, because the event only reports later
            // changes.
            setHighContrast(_helper.isHighContrast());
            SetupBtTab();
            UpdateHelpTabsAutomationSet();
        }
        public void setIsICM(bool isICM)
        {
            _isICM = isICM;


            // Passing false changes no tab visibility here, but the automation numbering is still
            // refreshed.
            if (_isICM)
            {
                tabNetHealth.Visibility = Visibility.Hidden;
                tabACM.Visibility = Visibility.Hidden;
                tabBT.Visibility = Visibility.Hidden;
            }

            UpdateHelpTabsAutomationSet();
        }
        public void setHighContrast(Boolean isHighContrast)
        {
            // High contrast maps the shared keys to system colors, and the else branch copies them
            // back from the matching backup keys. These are Application resources, so the change
            // reaches every element using these keys, not only this control.
            if (isHighContrast)
            {
                ((SolidColorBrush)(Resources["HTWLightGreyIconBrush"])).Color = SystemColors.ControlTextColor;
                System.Windows.Application.Current.Resources["HTWMouseOverBackgroundColor"] = SystemColors.HighlightColor;
                System.Windows.Application.Current.Resources["HTWStaticBackgroundColor"] = SystemColors.WindowColor;
                System.Windows.Application.Current.Resources["HTWMouseOverThumbColor"] = SystemColors.HighlightColor;
                System.Windows.Application.Current.Resources["HTWStaticThumbColor"] = SystemColors.WindowTextColor;
                System.Windows.Application.Current.Resources["HTWMouseOverGlyphColor"] = SystemColors.HighlightTextColor;
                System.Windows.Application.Current.Resources["HTWStaticGlyphColor"] = SystemColors.WindowTextColor;
                System.Windows.Application.Current.Resources["HTWPressedThumbColor"] = SystemColors.HighlightColor;
                System.Windows.Application.Current.Resources["HTTabBkgrd"] = SystemColors.ControlColor;
                System.Windows.Application.Current.Resources["HTTabSelected"] = SystemColors.ControlTextColor;
                System.Windows.Application.Current.Resources["HTTabUnselected"] = SystemColors.ControlTextColor;
                System.Windows.Application.Current.Resources["HTGradient_1"] = SystemColors.HighlightColor;
                System.Windows.Application.Current.Resources["HTGradient_2"] = SystemColors.HighlightColor;
                System.Windows.Application.Current.Resources["HTBackground_Selected"] = SystemColors.HighlightColor;
                System.Windows.Application.Current.Resources["HTForeground_Selected"] = SystemColors.HighlightTextColor;
                System.Windows.Application.Current.Resources["HTForeground_UnSelected"] = SystemColors.ControlTextColor;
            }
            else
            {
                ((SolidColorBrush)(Resources["HTWLightGreyIconBrush"])).Color = (Color)(System.Windows.Application.Current.Resources["HTWLightGrey"]);
                System.Windows.Application.Current.Resources["HTWMouseOverBackgroundColor"] = (Color)(System.Windows.Application.Current.Resources["HTWBackground"]);
                System.Windows.Application.Current.Resources["HTWStaticBackgroundColor"] = (Color)(System.Windows.Application.Current.Resources["HTWStatic"]);
                System.Windows.Application.Current.Resources["HTWMouseOverThumbColor"] = (Color)(System.Windows.Application.Current.Resources["HTWMouseOverThumbC"]);
                System.Windows.Application.Current.Resources["HTWStaticThumbColor"] = (Color)(System.Windows.Application.Current.Resources["HTWStaticThumbC"]);
                System.Windows.Application.Current.Resources["HTWMouseOverGlyphColor"] = (Color)(System.Windows.Application.Current.Resources["HTWMouseOverGlyphC"]);
                System.Windows.Application.Current.Resources["HTWStaticGlyphColor"] = (Color)(System.Windows.Application.Current.Resources["HTWStaticGlyphC"]);
                System.Windows.Application.Current.Resources["HTWPressedThumbColor"] = (Color)(System.Windows.Application.Current.Resources["HTWPressedThumbC"]);
                System.Windows.Application.Current.Resources["HTTabBkgrd"] = (Color)(System.Windows.Application.Current.Resources["HTTabBkgrd_bkup"]);
                System.Windows.Application.Current.Resources["HTTabSelected"] = (Color)(System.Windows.Application.Current.Resources["HTTabSelected_bkup"]);
                System.Windows.Application.Current.Resources["HTTabUnselected"] = (Color)(System.Windows.Application.Current.Resources["HTTabUnselected_bkup"]);
                System.Windows.Application.Current.Resources["HTGradient_1"] = (Color)(System.Windows.Application.Current.Resources["HTGradient_1_bckp"]);
                System.Windows.Application.Current.Resources["HTGradient_2"] = (Color)(System.Windows.Application.Current.Resources["HTGradient_2_bckp"]);
                System.Windows.Application.Current.Resources["HTBackground_Selected"] = (Color)(System.Windows.Application.Current.Resources["HTBackground_Selected_bkup"]);
                System.Windows.Application.Current.Resources["HTForeground_Selected"] = (Color)(System.Windows.Application.Current.Resources["HTForeground_Selected_bkup"]);
                System.Windows.Application.Current.Resources["HTForeground_UnSelected"] = (Color)(System.Windows.Application.Current.Resources["HTForeground_UnSelected_bkup"]);
            }

            // Brush colors were copied by value from the old HTTabSelected and HTTabUnselected
            // entries, so the icons are recolored here. The null event argument is never read.
            TabControl_SelectionChanged(this, null);
        }

        // event handlers --------------------------------------------
        private void _helper_HighContrastChanged(object sender, bool isHighContrast)
        {
            setHighContrast(isHighContrast);
        }
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // For example, with SelectedIndex 2, HTUsageIconBrush gets the HTTabSelected color and
            // the other six brushes get the unselected one. With SelectedIndex -1, all seven get
            // the unselected color.
            for (int index = 0; index < _listTabIndexToIconResource.Count; index++)
            {
                if (index == mainTabControl.SelectedIndex)
                {
                    ((SolidColorBrush)(Resources[_listTabIndexToIconResource[index]])).Color = (Color)(System.Windows.Application.Current.Resources["HTTabSelected"]);
                }
                else
                {
                    ((SolidColorBrush)(Resources[_listTabIndexToIconResource[index]])).Color = (Color)(System.Windows.Application.Current.Resources["HTTabUnselected"]);
                }
            }
        }
        private void SetupBtTab()
        {
            // The helper decides whether tabBT is shown. Hidden keeps its layout space, and a
            // hidden tab is left out of the automation numbering.
            if (_helper.get_BT_visibility())
            {
                tabBT.Visibility = Visibility.Visible;
            }
            else
            {
                tabBT.Visibility = Visibility.Hidden;
            }

            UpdateHelpTabsAutomationSet();
        }

        private void UpdateHelpTabsAutomationSet()
        {
            // This method reads tab visibility and sets properties on UI elements. Calls from
            // other threads therefore run synchronously on the dispatcher thread, and the original
            // call then returns.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(UpdateHelpTabsAutomationSet);
                return;
            }

            var visibleTabs = mainTabControl.Items
                                             .OfType<TabItem>()
                                             .Where(t => t.Visibility == Visibility.Visible)
                                             .ToList();

            // The signature captures which tabs are visible and in what order. When it is
            // unchanged, the rewrite below is skipped.
            string signature = string.Join("|",
                                           visibleTabs.Select(t => t.Name));

            if (signature == _helpTabsSignature)
                return;

            int total = visibleTabs.Count;

            // Positions are 1-based and count only visible tabs. With three of seven hidden, the
            // other four get positions 1 to 4 and a set size of 4.
            for (int i = 0; i < total; i++)
            {
                AutomationProperties.SetSizeOfSet(visibleTabs[i], total);
                AutomationProperties.SetPositionInSet(visibleTabs[i], i + 1);
            }

            // Stored only after the numbering is written, so a later call with the same visible
            // tabs does nothing.
            _helpTabsSignature = signature;
        }
    }
}
