/*
 * Drives the usage panel: it refreshes the app usage lists through a UsageHelper, redraws the
 * per-category traffic graph, and keeps colors in step with high contrast mode. setupControl must
 * run first to hand over the UIHelper and UsageHelper. Then setInitDone enables dataUpdate, which
 * skips any earlier calls. The day and week buttons save the choice, raise UsageWeekChanged and
 * mark the lists stale. usageNeedsUpdate and a call counter decide when the lists are rebuilt,
 * while the graph is redrawn on every call.
 */
using System;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using UIUtils;
using static UIUtils.StaticLogger;

namespace Zalrevia
{
	/// <summary>
	/// Interaction logic for UsageDetails.xaml
	/// </summary>
	public partial class UsageDetails : System.Windows.Controls.UserControl
	{
		#region Definitions
		/// <summary>
		/// mode carries the day button's checked state, whichever of the day or week buttons raised
		/// the event.
		/// </summary>
		public delegate void UsageWeekChangeHandler(object sender, bool mode);
		public event UsageWeekChangeHandler UsageWeekChanged;
		#endregion

		#region Member Vars
		private bool _initdone = false;
		/// <summary>
		/// Public, so other code can force a list rebuild on the next dataUpdate; it is cleared
		/// inside the dispatcher callback.
		/// </summary>
		public bool usageNeedsUpdate = true;
		private int _usageUpdateCount = 0;
		private UsageHelper _usage;
		#endregion

		#region functions
		public UsageDetails()
		{
			InitializeComponent();

			// When current UI culture is zh-CN use ZHCNFontFamily
			if (String.Compare(System.Globalization.CultureInfo.CurrentUICulture.Name, "zh-CN", true) == 0)
			{
				Resources["MediumFontFamily"] = Resources["ZHCNFontFamily"];
				Resources["RegularFontFamily"] = Resources["ZHCNFontFamily"];
			}

			// When current UI culture is zh-TW use ZHTWFontFamily
			if (String.Compare(System.Globalization.CultureInfo.CurrentUICulture.Name, "zh-TW", true) == 0)
			{
				Resources["MediumFontFamily"] = Resources["ZHTWFontFamily"];
				Resources["RegularFontFamily"] = Resources["ZHTWFontFamily"];
			}
		}

		internal void setupControl(UIHelper helper, UsageHelper usage)
		{
			_helper = helper;
			_usage = usage;
			// The handler is subscribed and then the current state is applied once, so the colors
			// are right without waiting for a change.
			_helper.HighContrastChanged += _helper_HighContrastChanged;
			setHighContrast(_helper.isHighContrast());

			// Setup Vert bar, the UI style is not aligned
			TrafficByCat.vertVoiceVideo.setupControl(_helper);
			TrafficByCat.vertGaming.setupControl(_helper);
			TrafficByCat.vertDownloads.setupControl(_helper);
			TrafficByCat.vertProductivity.setupControl(_helper);
			TrafficByCat.vertStreaming.setupControl(_helper);
			TrafficByCat.vertAI.setupControl(_helper);
		}

		public void setInitDone()
		{
			_initdone = true;
			dataUpdate();
		}

		public void dataUpdate()
		{
			if (_initdone == false)
				return;

			// Forces a list rebuild periodically: the counter climbs from 0 to 10 over ten calls,
			// and the eleventh call sees 10, sets usageNeedsUpdate and restarts the count.
			if (_usageUpdateCount >= 10)
			{
				usageNeedsUpdate = true;
				_usageUpdateCount = 0;
			}
			else
				_usageUpdateCount++;


			bool isDataUsageEnabled = ServiceHelper.GetConfigAttributeBool("DataUsageEnabled", true);

			if (usageNeedsUpdate == true)
			{
				if (isDataUsageEnabled == true)
				{
					_usage.UpdateAppLists(_helper.getCurrentCatMode(), (bool)btnUsageDay.IsChecked);

					listTopAll.UpdateLayout();
				}

				// UI Update
				gridTopAll.Dispatcher.Invoke(() => {
					if (isDataUsageEnabled == true)
					{
						txtblkNoData.Visibility = Visibility.Hidden;
						gridTopAll.Visibility = Visibility.Visible;
						gridUsageGraph.Visibility = Visibility.Visible;
						gridIntelEvents.Visibility = Visibility.Visible;
						stckUsage.Visibility = Visibility.Visible;
					}
					gridUsageDisabled.Visibility = isDataUsageEnabled ? Visibility.Collapsed : Visibility.Visible;
					usageNeedsUpdate = false;
				});
			}
			
			try
			{
				// Runs on every call, not just when the lists are rebuilt; any exception from the
				// graph update is caught and ignored.
				TrafficByCat.UpdateControl(_usage.trafficByCat);
			}
			catch { }
		}

		private void BtnUsageDay_Checked(object sender, RoutedEventArgs e)
		{
			// Before init, only dataUpdate runs, and it returns at once, so Checked events during
			// loading save nothing and raise no event.
			if (_initdone == true)
			{
				// Set in registry to retain across upgrades
				usageNeedsUpdate = true;
				ServiceHelper.SetConfigAttribute("DataUsageWeek", false);

				UsageWeekChanged?.Invoke(this, (bool)btnUsageDay.IsChecked);
			}
			dataUpdate();
		}

		private void BtnUsageWeek_Checked(object sender, RoutedEventArgs e)
		{
			if (_initdone == true)
			{
				// Set in registry to retain across upgrades
				usageNeedsUpdate = true;
				ServiceHelper.SetConfigAttribute("DataUsageWeek", true);

				UsageWeekChanged?.Invoke(this, (bool)btnUsageDay.IsChecked);
			}
			dataUpdate();
		}
	

		private void BtnShowMore_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				_usage.GetMore((bool)(btnUsageDay.IsChecked));

				//Open a window that shows 15 instead of 9.
				ShowMoreWindow smw = new ShowMoreWindow(_usage.top15Coll,_helper);
				// The dialog is owned by the main window and shown modally, so the tracking call
				// below runs only after the dialog closes.
				smw.Owner = Application.Current.MainWindow;
				smw.ShowDialog();

				// ETW_Notice_Evaluate
				ICPSUX.ETW_EventSourceUserExperienceData.Default.TrackUserExperienceData((int)ICPSUX.ETW_Notice_Evaluate.Usage, 3, 21);
			}
			catch (Exception ex)
			{
				logger.SendWarn("Exception: " + ex.Message);
			}
		}

		private void _helper_HighContrastChanged(object sender, bool bOn)
		{
			setHighContrast(bOn);
		}

		private void setHighContrast(bool isHighContrast)
		{
			try
			{
				// These writes go to Application.Current.Resources, so they change colors across
				// the whole app, not only in this control. The other branch restores them from the
				// MWBlackHold and _bckp keys.
				if (isHighContrast == true)
				{
					((SolidColorBrush)Resources["MWButtonBlueBrush"]).Color = SystemColors.ControlColor;
					((SolidColorBrush)Resources["MWButtonTextBrush"]).Color = SystemColors.ControlTextColor;
					Application.Current.Resources["MWBlack"] = SystemColors.ControlTextColor;
					Application.Current.Resources["MWBlackBlueText"] = SystemColors.ControlTextColor;
					Application.Current.Resources["MWRectangleBrush"] = SystemColors.ControlTextColor;
				}
				else
				{
					((SolidColorBrush)Resources["MWButtonBlueBrush"]).Color = (System.Windows.Media.Color)Application.Current.Resources["MWIntelBlueButton"];
					((SolidColorBrush)Resources["MWButtonTextBrush"]).Color = (System.Windows.Media.Color)Application.Current.Resources["MWWhite"];
					Application.Current.Resources["MWBlack"] = (System.Windows.Media.Color)Application.Current.Resources["MWBlackHold"];
					Application.Current.Resources["MWBlackBlueText"] = (System.Windows.Media.Color)Application.Current.Resources["MWBlackBlueText_bckp"];
					Application.Current.Resources["MWRectangleBrush"] = (System.Windows.Media.Color)Application.Current.Resources["MWRectangleBrush_bckp"];
				}
			}
			catch (Exception e)
			{
				logger.SendError("UsageDetailsControl - exception changing colors for high contrast " + e.Message);
			}
		}
		#endregion
	}
}
