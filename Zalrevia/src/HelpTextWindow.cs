/*
 * Shows help text in a tabbed window owned by another window, choosing which tabs appear and which
 * one is selected from a tab code, and picking fonts and flow direction from the current culture.
 * Icon, background, thumb and glyph colors live in window resources. setHighContrast swaps them
 * between system colors and the window's own stored colors, once at construction and again
 * whenever the UIHelper raises its high-contrast event.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Globalization;
using Zalrevia;
using System.Windows.Controls;

namespace Zalrevia
{
	/// <summary>
	/// Interaction logic for HelpTextWindow.xaml
	/// </summary>
	public partial class HelpTextWindow : Window
	{
		/// <summary>
		/// Created and initialized in the constructor; its event keeps the window colors in step
		/// with the system high-contrast setting.
		/// </summary>
		private UIHelper _helper;
		private UsageHelper _usage;

		#region Constructors

		/// <summary>
		/// Constructor, opens the help text on the requested tab.
		/// </summary>
		/// <param name="owner"></param>
		/// <param name="enumTabActive"></param>
		/// <param name="isICM"></param>
		public HelpTextWindow(Window owner, int enumTabActive, bool isICM)
		{
			InitializeComponent();
			// When isICM is false the ICM tab is taken out of the tab control, not just collapsed.
			if (!isICM)
			{
				tabControl.Items.Remove(tabICM);
			}
			_helper = new UIHelper();
			_helper.Initialize();
			_helper.HighContrastChanged += new UIHelper.HighContrastHandler(_helper_HighContrastChanged);
			this.Owner = owner;
			this.FlowDirection = CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight ;
			// The comparison ignores case, so "zh-cn" also matches; both font keys then point at
			// the culture-specific font resource.
			if (string.Compare(CultureInfo.CurrentCulture.Name, "zh-CN", true) == 0)
			{
				Resources["MediumFontFamily"] = Resources["ZHCNFontFamily"];
				Resources["RegularFontFamily"] = Resources["ZHCNFontFamily"];
			}
			if (string.Compare(CultureInfo.CurrentCulture.Name, "zh-TW", true) == 0)
			{
				Resources["MediumFontFamily"] = Resources["ZHTWFontFamily"];
				Resources["RegularFontFamily"] = Resources["ZHTWFontFamily"];
			}
			setHighContrast(_helper.isHighContrast());

			// Tab codes: -1 selects ICM and collapses the other three tabs; 0, 1 and 2 select net
			// health, prioritization and ACM and collapse ICM. Any other value leaves the default
			// selection with no tab collapsed.
			if (enumTabActive == -1)
			{
				tabICM.IsSelected = true;
				tabNetHealth.Visibility = Visibility.Collapsed;
				tabPrioritization.Visibility = Visibility.Collapsed;
				tabACM.Visibility = Visibility.Collapsed;
			}
			else if (enumTabActive == 0)
			{
				tabNetHealth.IsSelected = true;
				tabICM.Visibility = Visibility.Collapsed;
			}
			else if (enumTabActive == 1)
			{
				tabPrioritization.IsSelected = true;
				tabICM.Visibility = Visibility.Collapsed;
			}
			else if (enumTabActive == 2)
			{
				tabACM.IsSelected = true;
				tabICM.Visibility = Visibility.Collapsed;
			}
		}

		#endregion

		public void setHighContrast(Boolean isHighContrast)
		{
			if (isHighContrast)
			{
				((SolidColorBrush)Resources["HTWLightGreyIconBrush"]).Color = SystemColors.ControlTextColor;
				Resources["HTWMouseOverBackgroundColor"] = SystemColors.HighlightColor;
				Resources["HTWStaticBackgroundColor"] = SystemColors.WindowColor;

				Resources["HTWMouseOverThumbColor"] = SystemColors.HighlightColor;
				Resources["HTWStaticThumbColor"] = SystemColors.WindowTextColor;
				Resources["HTWMouseOverGlyphColor"] = SystemColors.HighlightTextColor;
				Resources["HTWStaticGlyphColor"] = SystemColors.WindowTextColor;
				Resources["HTWPressedThumbColor"] = SystemColors.HighlightColor;
			}
			else
			{
				((SolidColorBrush)Resources["HTWLightGreyIconBrush"]).Color = (Color)Resources["HTWLightGrey"];
				Resources["HTWMouseOverBackgroundColor"] = (Color)Resources["HTWBackground"];
				Resources["HTWStaticBackgroundColor"] = (Color)Resources["HTWStatic"];

				Resources["HTWMouseOverThumbColor"] = (Color)Resources["HTWMouseOverThumbC"];
				Resources["HTWStaticThumbColor"] = (Color)Resources["HTWStaticThumbC"];
				Resources["HTWMouseOverGlyphColor"] = (Color)Resources["HTWMouseOverGlyphC"];
				Resources["HTWStaticGlyphColor"] = (Color)Resources["HTWStaticGlyphC"];
				Resources["HTWPressedThumbColor"] = (Color)Resources["HTWPressedThumbC"];
			}
		}

		/// <summary>
		/// Forwards the new state from the UIHelper event.
		/// </summary>
		private void _helper_HighContrastChanged(object sender, bool isHighContrast)
		{
			setHighContrast(isHighContrast);
		}
	}
}
