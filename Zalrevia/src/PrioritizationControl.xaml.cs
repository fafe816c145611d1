/*
 * A WPF user control that lets the user choose one of five prioritization modes with toggle
 * buttons, marks the chosen one with an icon, and refreshes a usage panel for the current mode.
 * Calls must run in order: construct, then setupControl to supply the helpers and apply high
 * contrast, then setInitDone, which opens the _initdone gate that the mode and usage handlers
 * check. Checking a mode button leads to activateMode, which syncs all five buttons while
 * _modeupdate is raised, raises PrioModeChanged and marks usage stale for dataUpdate. The day and
 * week toggles store their choice in config and trigger the same refresh.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using UIUtils;

namespace Zalrevia
{
	/// <summary>
	/// Interaction logic for PrioritizationControl.xaml
	/// </summary>
	public partial class PrioritizationControl : UserControl
	{
		public PrioritizationControl()
		{
			InitializeComponent();

			// The UI culture name is compared case-insensitively, and only zh-CN and zh-TW swap
			// both font resources to a Chinese family; every other culture keeps the fonts set in
			// XAML.
			if (String.Compare(CultureInfo.CurrentUICulture.Name, ("zh-CN"), true) == 0)
			{
				Resources["MediumFontFamily"] = Resources["ZHCNFontFamily"];
				Resources["RegularFontFamily"] = Resources["ZHCNFontFamily"];
			}

			if (String.Compare(CultureInfo.CurrentUICulture.Name, ("zh-TW"), true) == 0)
			{
				Resources["MediumFontFamily"] = Resources["ZHTWFontFamily"];
				Resources["RegularFontFamily"] = Resources["ZHTWFontFamily"];

			}

		}

		/// <summary>
		/// Must run before setInitDone, because dataUpdate and the mode handlers read _helper and
		/// _usage. The high contrast state is applied at once so the colors match from the start,
		/// and not only after the first change event.
		/// </summary>
		internal void setupControl(UIHelper helper, UsageHelper usage)
		{
			_helper = helper;
			_usage = usage;

			_helper.HighContrastChanged += _helper_HighContrastChanged;
			setHighContrast(_helper.isHighContrast());
		}

		/// <summary>
		/// Until this runs, clicking a mode button only toggles its checked state, with no mode
		/// change or telemetry. It then performs the first usage refresh and sets the accessibility
		/// set information for the mode buttons.
		/// </summary>
		public void setInitDone()
		{
			_initdone = true;
			dataUpdate();
			UpdateModeButtonSet();
		}

		/// <summary>
		/// mode carries the day button's checked state: true for the day view, false for the week
		/// view.
		/// </summary>
		public delegate void PrioUsageWeekChangeHandler(object sender, bool mode);

		public event PrioModeChangedHandler PrioModeChanged;
		public event PrioUsageWeekChangeHandler PrioUsageWeekChanged;

		private bool _initdone = false;

		/// <summary>
		/// Dirty flag set by mode changes, day/week changes and the periodic counter in dataUpdate,
		/// and cleared after each refresh attempt.
		/// </summary>
		public bool usageNeedsUpdate = true;
		/// <summary>
		/// True only while activateMode rewrites the five IsChecked values, so that the Unchecked
		/// handlers can tell a programmatic uncheck from a user's uncheck.
		/// </summary>
		private bool _modeupdate = false;

		/// <summary>
		/// Counts dataUpdate calls, so the usage lists get refreshed periodically even when nothing
		/// marked them stale.
		/// </summary>
		private int _usageUpdateCount;
		private UsageHelper _usage;

		public void dataUpdate()
		{
			if (!_initdone || _helper == null) { return;  }
			// Example: starting from 0, calls one through ten raise the count to 10, and the
			// eleventh call sees 10, sets the flag and resets to 0. An unprompted refresh
			// therefore happens on every eleventh call.
			if(_usageUpdateCount >= 10)
			{
				usageNeedsUpdate = true;
				_usageUpdateCount = 0;
			}
			else
			{
				_usageUpdateCount++;
			}

			// Invoke runs the body synchronously on the grid's dispatcher thread, so dataUpdate
			// can be called from a background thread and returns only after the UI work is done.
			UsageGrid.Dispatcher.Invoke(() =>
			{
				if (usageNeedsUpdate)
				{
					// The config value defaults to true when the attribute is absent. The lists
					// refresh only when both config and helper allow it. If config alone is off,
					// the disabled overlay appears; if only the helper refuses, neither the lists
					// nor the overlay change.
					bool enabled = ServiceHelper.GetConfigAttributeBool("DataUsageEnabled", true);
					bool allowed = _helper.isBWCEnabled();

					if (enabled && allowed)
					{
						// In DEFAULT mode the grid is hidden, but the lists below are still
						// refreshed.
						if (_helper.getCurrentCatMode() == ServiceHelper.ModeID.DEFAULT)
						{
							UsageGrid.Visibility = Visibility.Hidden;
						}
						else
						{
							UsageGrid.Visibility = Visibility.Visible;
						}

						// Passes the day button's state: true asks for the day view, false for the
						// week view.
						_usage.UpdateAppLists(_helper.getCurrentCatMode(), btnUsageDay.IsChecked.GetValueOrDefault());
						listTopBoosted.UpdateLayout();
					}

					gridUsageDisabled.Visibility = enabled ? Visibility.Collapsed : Visibility.Visible;


					// Cleared even when the refresh was skipped, so nothing retries until the flag
					// is set again.
					usageNeedsUpdate = false;
				}
			});
		}

		/// <summary>
		/// Shows the icon only for the first checked button, in the order voice, gaming,
		/// productivity, streaming, AI. It never hides any icon; hiding is done by the Unchecked
		/// handlers and by icons_change.
		/// </summary>
		public void selected_icon_check()
		{


			if (btnVoiceVideo.IsChecked.GetValueOrDefault())
			{
				icoVoiceSelected.Visibility = Visibility.Visible;
			}
			else
			{
				if (btnGaming.IsChecked.GetValueOrDefault())
				{
					icoGamingSelected.Visibility = Visibility.Visible;
				}
				else
				{
					if (btnProductivity.IsChecked.GetValueOrDefault())
					{
						icoProdSelected.Visibility = Visibility.Visible;
					}
					else
					{
						if (btnStreaming.IsChecked.GetValueOrDefault())
						{
							icoStreamingSelected.Visibility = Visibility.Visible;
						}
						else
						{
							if (btnAI.IsChecked.GetValueOrDefault())
								icoAISelected.Visibility = Visibility.Visible;
						}
					}
				}
			}
		}

		/// <summary>
		/// When enabled is false, every button is disabled and every icon hidden, whatever the
		/// config says. When it is true, the buttons are enabled only if EnableUserChanges allows
		/// it (default true). Checked states are never changed here, so icons can be restored
		/// afterwards.
		/// </summary>
		public void icons_change(bool enabled)
		{
			bool settings = ServiceHelper.GetConfigAttributeBool("EnableUserChanges", true);
			bool newenabled = enabled && settings;

			if (enabled == true)
			{
				btnVoiceVideo.IsEnabled = newenabled;
				btnGaming.IsEnabled = newenabled;
				btnProductivity.IsEnabled = newenabled;
				btnStreaming.IsEnabled = newenabled;
				btnAI.IsEnabled = newenabled;
				UsageGrid.Visibility = Visibility.Visible;
				selected_icon_check();
			}
			else
			{
				btnVoiceVideo.IsEnabled = false;
				btnGaming.IsEnabled = false;
				btnProductivity.IsEnabled = false;
				btnStreaming.IsEnabled = false;
				btnAI.IsEnabled = false;
				UsageGrid.Visibility = Visibility.Hidden;

				icoVoiceSelected.Visibility = Visibility.Hidden;
				icoGamingSelected.Visibility = Visibility.Hidden;
				icoStreamingSelected.Visibility = Visibility.Hidden;
				icoProdSelected.Visibility = Visibility.Hidden;
				icoAISelected.Visibility = Visibility.Hidden;
			}
		}

		/// <summary>
		/// Performs the same refresh as the body of dataUpdate, but on the calling thread, with no
		/// init or null checks and without touching the counter. It needs the UI thread and a prior
		/// setupControl.
		/// </summary>
		private void db()
		{
			if (usageNeedsUpdate)
			{
				bool enabled = ServiceHelper.GetConfigAttributeBool("DataUsageEnabled", true);
				bool allowed = _helper.isBWCEnabled();
				if (enabled && allowed) {
					if (_helper.getCurrentCatMode() == ServiceHelper.ModeID.DEFAULT)
					{
						UsageGrid.Visibility = Visibility.Hidden;
					}
					else
					{
						UsageGrid.Visibility = Visibility.Visible;
					}

					_usage.UpdateAppLists(_helper.getCurrentCatMode(), btnUsageDay.IsChecked.GetValueOrDefault());
					listTopBoosted.UpdateLayout();
				}
				gridUsageDisabled.Visibility = enabled?Visibility.Collapsed:Visibility.Visible;

				usageNeedsUpdate = false;
			}
		}

		/// <summary>
		/// Before init, neither config nor the event is touched, but dataUpdate is still called and
		/// returns early on its own gate.
		/// </summary>
		private void BtnUsageDay_Checked(object sender, System.Windows.RoutedEventArgs e)
		{

			if (_initdone)
			{
				usageNeedsUpdate = true;
				ServiceHelper.SetConfigAttribute(@"DataUsageWeek", false);
				PrioUsageWeekChanged?.Invoke(this, btnUsageDay.IsChecked.GetValueOrDefault());
			}

			dataUpdate();
		}

		/// <summary>
		/// Stores week as true and passes the day button's current checked state to listeners, not
		/// a constant.
		/// </summary>
		private void BtnUsageWeek_Checked(object sender, System.Windows.RoutedEventArgs e)
		{

			if (_initdone)
			{
				usageNeedsUpdate = true;
				ServiceHelper.SetConfigAttribute(@"DataUsageWeek", true);
				PrioUsageWeekChanged?.Invoke(this, btnUsageDay.IsChecked.GetValueOrDefault());
			}

			dataUpdate();
		}

		/// <summary>
		/// Unlike dataUpdate, this toggles gridTopBoosted rather than UsageGrid, skips the config
		/// and helper checks and runs on the calling thread.
		/// </summary>
		public void fakeDataUpdate()
		{
			if (usageNeedsUpdate)
			{
				if (_helper.getCurrentCatMode() == ServiceHelper.ModeID.DEFAULT)
				{
					gridTopBoosted.Visibility = Visibility.Hidden;
				}
				else
				{
					gridTopBoosted.Visibility = Visibility.Visible;

				}

				_usage.UpdateAppLists(_helper.getCurrentCatMode(), btnUsageDay.IsChecked.GetValueOrDefault());
				usageNeedsUpdate = false;
			}
		}

		/// <summary>
		/// Exactly the button matching mode ends up checked, or none for DEFAULT. Example: with
		/// gaming checked, clicking streaming reaches here with STREAM. btnGaming becomes
		/// unchecked, and its handler sees _modeupdate true, so it skips falling back to DEFAULT
		/// and only hides its icon. Before init the whole method does nothing.
		/// </summary>
		public void activateMode(ServiceHelper.ModeID mode)
		{
			if (_initdone)
			{
				_modeupdate = true;

				btnVoiceVideo.IsChecked = mode == ServiceHelper.ModeID.VOICE;
				btnGaming.IsChecked = mode == ServiceHelper.ModeID.GAME;
				btnProductivity.IsChecked = mode == ServiceHelper.ModeID.PROD;
				btnStreaming.IsChecked = mode == ServiceHelper.ModeID.STREAM;
				btnAI.IsChecked = mode == ServiceHelper.ModeID.AI;

				_currentMode = mode;

				// Lowered before the event is raised, so button changes made by PrioModeChanged
				// listeners behave like user changes.
				_modeupdate = false;

				PrioModeChanged?.Invoke(this, mode);
				// dataUpdate reads the mode from _helper, not from mode, so the lists show
				// whatever the helper reports at that moment.
				usageNeedsUpdate = true;

				dataUpdate();
			}
		}

		/// <summary>
		/// Each Checked handler shows its icon before activating the mode and then records
		/// telemetry. Before init none of this happens, so setting IsChecked during load raises no
		/// mode change.
		/// </summary>
		private void BtnProductivity_Checked(object sender, System.Windows.RoutedEventArgs e)
		{
			if (_initdone)
			{
				this.icoProdSelected.Visibility = Visibility.Visible;

				activateMode(ServiceHelper.ModeID.PROD);
				// track the user experience data
				ICPSUX.ETW_EventSourceUserExperienceData.Default.TrackUserExperienceData(1, 3, 21);
			}
		}

		/// <summary>
		/// Same pattern as productivity, for the streaming mode.
		/// </summary>
		private void BtnStreaming_Checked(object sender, System.Windows.RoutedEventArgs e)
		{

			if (_initdone)
			{
				this.icoStreamingSelected.Visibility = Visibility.Visible;

				activateMode(ServiceHelper.ModeID.STREAM);
				// track the user experience data
				ICPSUX.ETW_EventSourceUserExperienceData.Default.TrackUserExperienceData(1, 5, 2);
			}
		}

		/// <summary>
		/// Same pattern, for the gaming mode.
		/// </summary>
		private void BtnGaming_Checked(object sender, System.Windows.RoutedEventArgs e)
		{
			if (_initdone)
			{
				this.icoGamingSelected.Visibility = Visibility.Visible;
				activateMode(ServiceHelper.ModeID.GAME);
				// track the user experience data
				ICPSUX.ETW_EventSourceUserExperienceData.Default.TrackUserExperienceData(1, 5, 3);
			}
		}

		/// <summary>
		/// Same pattern, for the voice/video mode.
		/// </summary>
		private void BtnVoiceVideo_Checked(object sender, System.Windows.RoutedEventArgs e)
		{

			if (_initdone)
			{
				this.icoVoiceSelected.Visibility = Visibility.Visible;
				activateMode(ServiceHelper.ModeID.VOICE);
				// track the user experience data
				ICPSUX.ETW_EventSourceUserExperienceData.Default.TrackUserExperienceData(1, 5, 4);
			}

		}

		/// <summary>
		/// Same pattern, for the AI mode.
		/// </summary>
		private void BtnAI_Checked(object sender, System.Windows.RoutedEventArgs e)
		{

			if (_initdone)
			{
				this.icoAISelected.Visibility = Visibility.Visible;

				activateMode(ServiceHelper.ModeID.AI);
				// track the user experience data
				ICPSUX.ETW_EventSourceUserExperienceData.Default.TrackUserExperienceData(1, 5, 54);
			}
		}

		/// <summary>
		/// A user unchecking the active button leaves no mode selected, so the control falls back
		/// to DEFAULT; activateMode itself still does nothing before init. Hiding the icon and the
		/// telemetry call happen on every uncheck, including the programmatic ones made inside
		/// activateMode.
		/// </summary>
		private void BtnVoiceVideo_Unchecked(object sender, System.Windows.RoutedEventArgs e)
		{
			if (!_modeupdate)
				activateMode(ServiceHelper.ModeID.DEFAULT);

			this.icoVoiceSelected.Visibility = Visibility.Hidden;

			// track the user experience data
			ICPSUX.ETW_EventSourceUserExperienceData.Default.TrackUserExperienceData(1, 6, 4);
		}

		/// <summary>
		/// Same fallback and icon hiding, for gaming.
		/// </summary>
		private void BtnGaming_Unchecked(object sender, System.Windows.RoutedEventArgs e)
		{
			if (!_modeupdate)
				activateMode(ServiceHelper.ModeID.DEFAULT);
			this.icoGamingSelected.Visibility = Visibility.Hidden;
			// track the user experience data
			ICPSUX.ETW_EventSourceUserExperienceData.Default.TrackUserExperienceData(1, 6, 3);
		}

		/// <summary>
		/// Same fallback and icon hiding, for streaming.
		/// </summary>
		private void BtnStreaming_Unchecked(object sender, System.Windows.RoutedEventArgs e)
		{
			if (!_modeupdate)
				activateMode(ServiceHelper.ModeID.DEFAULT);
			this.icoStreamingSelected.Visibility = Visibility.Hidden;
			// track the user experience data
			ICPSUX.ETW_EventSourceUserExperienceData.Default.TrackUserExperienceData(1, 6, 2);
		}

		/// <summary>
		/// Same fallback and icon hiding, for productivity.
		/// </summary>
		private void BtnProductivity_Unchecked(object sender, System.Windows.RoutedEventArgs e)
		{
			if (!_modeupdate)
				activateMode(ServiceHelper.ModeID.DEFAULT);
			this.icoProdSelected.Visibility = Visibility.Hidden;
			// track the user experience data
			ICPSUX.ETW_EventSourceUserExperienceData.Default.TrackUserExperienceData(1, 6, 1);
		}

		/// <summary>
		/// Same fallback and icon hiding, for AI.
		/// </summary>
		private void BtnAI_Unchecked(object sender, System.Windows.RoutedEventArgs e)
		{
			if (!_modeupdate)
				activateMode(ServiceHelper.ModeID.DEFAULT);
			this.icoAISelected.Visibility = Visibility.Hidden;
			// track the user experience data
			ICPSUX.ETW_EventSourceUserExperienceData.Default.TrackUserExperienceData(1, 6, 54);
		}

		private void _helper_HighContrastChanged(object sender, bool bOn)
		{
			setHighContrast(bOn);

		}

		/// <summary>
		/// Sets the Color of this control's brushes in place, so every element using those brush
		/// instances repaints without resource lookup. In high contrast they take system colors;
		/// otherwise they take palette colors read from application resources. A missing key or a
		/// value that isn't a Color throws, and the exception is logged, so brushes set before the
		/// failure keep their new color.
		/// </summary>
		private void setHighContrast(bool isHighContrast)
		{
			try
			{
				if (isHighContrast)
				{
					((SolidColorBrush)Resources["MWGreyBackgroundBrush"]).Color = System.Windows.SystemColors.WindowColor;
					((SolidColorBrush)Resources["MWWhiteIconBrush"]).Color = System.Windows.SystemColors.ControlTextColor;
					((SolidColorBrush)Resources["MWBlueSignalBrush"]).Color = System.Windows.SystemColors.WindowTextColor;
					((SolidColorBrush)Resources["MWAll9sGreyIconBrush"]).Color = System.Windows.SystemColors.WindowTextColor;
					((SolidColorBrush)Resources["MWAll94sGreyIconBrush"]).Color = System.Windows.SystemColors.WindowTextColor;
					((SolidColorBrush)Resources["MWWifiBlueBrush"]).Color = System.Windows.SystemColors.WindowTextColor;
					((SolidColorBrush)Resources["MWLightBlueIconBrush"]).Color = System.Windows.SystemColors.WindowTextColor;
					((SolidColorBrush)Resources["MWLightGreyIconBrush"]).Color = System.Windows.SystemColors.WindowTextColor;
					((SolidColorBrush)Resources["MWDarkGreenBrush"]).Color = System.Windows.SystemColors.WindowTextColor;
					((SolidColorBrush)Resources["MWDarkGreenBrush_voice"]).Color = System.Windows.SystemColors.WindowTextColor;
					((SolidColorBrush)Resources["MWDarkGreenBrush_gaming"]).Color = System.Windows.SystemColors.WindowTextColor;
					((SolidColorBrush)Resources["MWDarkGreenBrush_streaming"]).Color = System.Windows.SystemColors.WindowTextColor;
					((SolidColorBrush)Resources["MWDarkGreenBrush_productivity"]).Color = System.Windows.SystemColors.WindowTextColor;
					((SolidColorBrush)Resources["MWDisabledGreyBrush"]).Color = System.Windows.SystemColors.GrayTextColor;
					((SolidColorBrush)Resources["MWButtonBlueBrush"]).Color = System.Windows.SystemColors.ControlColor;
					((SolidColorBrush)Resources["MWButtonTextBrush"]).Color = System.Windows.SystemColors.ControlTextColor;
					((SolidColorBrush)Resources["MWGreenBrush"]).Color = System.Windows.SystemColors.ControlTextColor;
					((SolidColorBrush)Resources["MWYellowBrush"]).Color = System.Windows.SystemColors.ControlTextColor;
					((SolidColorBrush)Resources["MWRedBrush"]).Color = System.Windows.SystemColors.ControlTextColor;
					((SolidColorBrush)Resources["MWDLBlueBrush"]).Color = System.Windows.SystemColors.ControlTextColor;
					((SolidColorBrush)Resources["MWPurpleBrush"]).Color = System.Windows.SystemColors.ControlTextColor;
					((SolidColorBrush)Resources["MWBlackEthernetBrush"]).Color = System.Windows.SystemColors.ControlTextColor;
					((SolidColorBrush)Resources["MWWindowBlueArrowKey"]).Color = System.Windows.SystemColors.ControlTextColor;
					((SolidColorBrush)Resources["MWWindowBlueArrowKey"]).Color = System.Windows.SystemColors.ControlTextColor;

					// These lines replace application-wide resource entries with Color values, so
					// they affect elements throughout the application that look these keys up
					// dynamically, not just this control.
					Application.Current.Resources["MWMouseOverBackgroundColor"] = System.Windows.SystemColors.HighlightColor;
					Application.Current.Resources["MWHilightedTextBrushColor"] = System.Windows.SystemColors.HighlightTextColor;
					Application.Current.Resources["MWBlackTextBrushColor"] = System.Windows.SystemColors.ControlTextColor;
					Application.Current.Resources["MWTabBkgrd"] = System.Windows.SystemColors.ControlColor;
					Application.Current.Resources["MWTabFrgrd"] = System.Windows.SystemColors.ControlTextColor;
					Application.Current.Resources["MWTabLine"] = System.Windows.SystemColors.ControlTextColor;
					Application.Current.Resources["MWBlack"] = System.Windows.SystemColors.ControlTextColor;
					Application.Current.Resources["MWPrioText"] = System.Windows.SystemColors.ControlTextColor;

					((SolidColorBrush)Resources["VoiceGreenBrush"]).Color = (Color)Application.Current.Resources["VoiceGreenOrg"];
					((SolidColorBrush)Resources["GamingRedBrush"]).Color = (Color)Application.Current.Resources["GamingRedOrg"];
					((SolidColorBrush)Resources["SteamingYellowBrush"]).Color = (Color)Application.Current.Resources["SteamingYellowOrg"];
					((SolidColorBrush)Resources["ProdPurpleBrush"]).Color = (Color)Application.Current.Resources["ProdPurpleOrg"];
				}
				else
				{
					((SolidColorBrush)Resources["MWGreyBackgroundBrush"]).Color = (Color)Application.Current.Resources["MWGrayBackground"];
					((SolidColorBrush)Resources["MWWhiteIconBrush"]).Color = (Color)Application.Current.Resources["MWWhite"];
					((SolidColorBrush)Resources["MWBlueSignalBrush"]).Color = (Color)Application.Current.Resources["MWBlue"];
					((SolidColorBrush)Resources["MWAll9sGreyIconBrush"]).Color = (Color)Application.Current.Resources["MWAll9sGrey"];
					((SolidColorBrush)Resources["MWAll94sGreyIconBrush"]).Color = (Color)Application.Current.Resources["MWAll94sGrey"];
					((SolidColorBrush)Resources["MWWifiBlueBrush"]).Color = (Color)Application.Current.Resources["MWWifiBlue"];
					((SolidColorBrush)Resources["MWLightBlueIconBrush"]).Color = (Color)Application.Current.Resources["MWLightBlue"];
					((SolidColorBrush)Resources["MWLightGreyIconBrush"]).Color = (Color)Application.Current.Resources["MWLightGrey"];
					((SolidColorBrush)Resources["MWDarkGreenBrush"]).Color = (Color)Application.Current.Resources["MWDark_Green"];
					((SolidColorBrush)Resources["MWDarkGreenBrush_voice"]).Color = (Color)Application.Current.Resources["MWDark_Green_Voice"];
					((SolidColorBrush)Resources["MWDarkGreenBrush_gaming"]).Color = (Color)Application.Current.Resources["MWDark_Green_Gaming"];
					((SolidColorBrush)Resources["MWDarkGreenBrush_streaming"]).Color = (Color)Application.Current.Resources["MWDark_Green_Streaming"];
					((SolidColorBrush)Resources["MWDarkGreenBrush_productivity"]).Color = (Color)Application.Current.Resources["MWDark_Green_Productivity"];
					((SolidColorBrush)Resources["MWDisabledGreyBrush"]).Color = (Color)Application.Current.Resources["MWDisabledGrey"];
					((SolidColorBrush)Resources["MWButtonBlueBrush"]).Color = (Color)Application.Current.Resources["MWIntelBlue"];
					((SolidColorBrush)Resources["MWButtonTextBrush"]).Color = (Color)Application.Current.Resources["MWWhite"];
					((SolidColorBrush)Resources["MWGreenBrush"]).Color = (Color)Application.Current.Resources["MWGreen"];
					((SolidColorBrush)Resources["MWYellowBrush"]).Color = (Color)Application.Current.Resources["MWYellow"];
					((SolidColorBrush)Resources["MWRedBrush"]).Color = (Color)Application.Current.Resources["MWRed"];
					((SolidColorBrush)Resources["MWDLBlueBrush"]).Color = (Color)Application.Current.Resources["MWDLBlue"];
					((SolidColorBrush)Resources["MWPurpleBrush"]).Color = (Color)Application.Current.Resources["MWPurple"];
					((SolidColorBrush)Resources["MWBlackEthernetBrush"]).Color = (Color)Application.Current.Resources["MWAlmostBlack"];
					((SolidColorBrush)Resources["MWWindowBlueArrowKey"]).Color = (Color)Application.Current.Resources["MWBlue"];

					// Restores the application entries from keys such as the _bckp and MWBlackHold
					// values, which must hold the normal colors for this to work.
					Application.Current.Resources["MWMouseOverBackgroundColor"] = (Color)Application.Current.Resources["MWBackground"];
					Application.Current.Resources["MWBlackTextBrushColor"] = (Color)Application.Current.Resources["MWBlackTextBrushColor_bckp"];
					Application.Current.Resources["MWTabBkgrd"] = (Color)Application.Current.Resources["MWDarkGrey"];
					Application.Current.Resources["MWTabFrgrd"] = (Color)Application.Current.Resources["MWWhite"];
					Application.Current.Resources["MWTabLine"] = (Color)Application.Current.Resources["MWBlue"];
					Application.Current.Resources["MWBlack"] = (Color)Application.Current.Resources["MWBlackHold"];
					Application.Current.Resources["MWHilightedTextBrushColor"] = (Color)Application.Current.Resources["MWBlackHold"];
					Application.Current.Resources["MWPrioText"] = (Color)Application.Current.Resources["MWPrioText_bckp"];

					((SolidColorBrush)Resources["VoiceGreenBrush"]).Color = (Color)Application.Current.Resources["VoiceGreen"];
					((SolidColorBrush)Resources["GamingRedBrush"]).Color = (Color)Application.Current.Resources["GamingRed"];
					((SolidColorBrush)Resources["SteamingYellowBrush"]).Color = (Color)Application.Current.Resources["SteamingYellow"];
					((SolidColorBrush)Resources["ProdPurpleBrush"]).Color = (Color)Application.Current.Resources["ProdPurple"];

				}
			}
			catch (Exception xep)
			{
				StaticLogger.logger.SendError("PrioControl - exception changing colors for high contrast " + xep.Message);
			}
		}

		/// <summary>
		/// Returns before the control is loaded. Only visible buttons are numbered, in the order
		/// voice, gaming, streaming, productivity, AI. Example: with AI hidden, each of the other
		/// four gets set size 4 and positions 1 to 4.
		/// </summary>
		public void UpdateModeButtonSet()
		{
			if (!IsLoaded) { return; }

			List<System.Windows.Controls.Primitives.ToggleButton> buttons = new List<System.Windows.Controls.Primitives.ToggleButton> { btnVoiceVideo, btnGaming, btnStreaming, btnProductivity, btnAI }.Where(b => b.Visibility == Visibility.Visible).ToList();
			int buttonCount = buttons.Count;

			for (int i = 0; i < buttons.Count; i++)
			{
				AutomationProperties.SetSizeOfSet(buttons[i], buttonCount);
				AutomationProperties.SetPositionInSet(buttons[i], i + 1);
			}
		}
	}
}
