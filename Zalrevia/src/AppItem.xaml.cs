/*
 * Builds one row of the per-category app list. The constructor takes an AppData record, picks a
 * display name, shows the icon for its category, stores a category label and gives the row an odd
 * or even background. Under zh-CN or zh-TW UI cultures, both font-family resources are replaced
 * first. The time label stays empty until UpdateLabels is called with the day or week choice.
 * ToString then fills the StringDB.AppItemAccessStr template from the current labels, so its text
 * follows the latest UpdateLabels call. setHighContrast switches the row's brush colors between
 * system colors and the application palette.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Net;
using System.Globalization;
using Zalrevia.Strings;

namespace Zalrevia
{
	/// <summary>
	/// AppItem
    /// A content control to host the app data on apps in a given category, i.e., the list item within a given category on the performance page
	/// </summary>
	public partial class AppItem : UserControl
	{
        /// <summary>
        /// The record shown by this row; it is null for a placeholder row, and UpdateLabels then
        /// leaves the time label untouched.
        /// </summary>
        public AppData data;

        //Used by ToString
        private string _CatName = "";

		/// <summary>
		/// Chains to the main constructor with null data and every flag false, so no name text or
		/// icon is set and the row gets the even background.
		/// </summary>
		public AppItem() : this(null, false, false, false)
		{
		}

		/// <summary>
		/// nodata only matters when app is null, where it turns the row into a centered "no data"
		/// placeholder; isOdd selects the alternating background either way.
		/// </summary>
		public AppItem(AppData app, bool isOdd = false, bool nodata = false, bool isHighContrast = false)
		{
			this.data = app;
			this.InitializeComponent();
            // The culture comparison ignores case, so "zh-cn" and "ZH-CN" both select the
            // simplified Chinese font.
            if (string.Compare(CultureInfo.CurrentUICulture.Name, "zh-CN", ignoreCase: true) == 0)
            {
                this.Resources["MediumFontFamily"] = this.Resources["ZHCNFontFamily"];
                this.Resources["RegularFontFamily"] = this.Resources["ZHCNFontFamily"];
            }
            else if (string.Compare(CultureInfo.CurrentUICulture.Name, "zh-TW", ignoreCase: true) == 0)
            {
                this.Resources["MediumFontFamily"] = this.Resources["ZHTWFontFamily"];
                this.Resources["RegularFontFamily"] = this.Resources["ZHTWFontFamily"];
            }

            // Only the true case is applied here, so a normal-contrast row keeps the brush colors
            // its XAML defines.
            if (isHighContrast)
            {
                setHighContrast(isHighContrast);
            }

			if (this.data != null)
			{
                // friendlyname wins whenever it has non-whitespace text; otherwise Name is used.
                string name = (!string.IsNullOrWhiteSpace(app.friendlyname)) ? app.friendlyname : app.Name;
                // For a path-like name only the text after the last backslash is kept, e.g.
                // "C:\Games\run.exe" becomes "run.exe".
                if (!string.IsNullOrWhiteSpace(name) && name.Contains('\\'))
				{
                    // Names may arrive HTML-encoded, so entities such as &amp; are decoded before
                    // display.
                    this.lblName.Text = WebUtility.HtmlDecode(name.Substring(name.LastIndexOf('\\') + 1));
				}
                else if (!string.IsNullOrWhiteSpace(name))
                {
                    this.lblName.Text = WebUtility.HtmlDecode(name);
                }
                else
                {
                    // Both names blank or whitespace, so the row shows the "no data" text while
                    // keeping its icon and time.
                    this.lblName.Text = StringDB.nodata;
                }

                // Hidden still reserves the label's layout space, unlike the Collapsed used in the
                // placeholder branch below.
                this.lblMode.Visibility = Visibility.Hidden;
				// A category not listed here shows no icon and leaves _CatName empty, so the %2
				// slot in ToString becomes empty text.
				switch (app.categoryID)
				{
                    case UIUtils.ServiceHelper.CategoryID.GAMES:
                        {
                            this.icoGame.Visibility = Visibility.Visible;
                            _CatName = StringDB.Gaming;
                            break;
                        }
                    // WEBDOWNLOAD and DOWNLOAD share the same icon and category name.
                    case UIUtils.ServiceHelper.CategoryID.WEBDOWNLOAD:
                        {
                            this.icoDownload.Visibility = Visibility.Visible;
                            _CatName = StringDB.Downloads;
                            break;
                        }
                    case UIUtils.ServiceHelper.CategoryID.DEFAULT:
                        {
                            this.icoProd.Visibility = Visibility.Visible;
                            _CatName = StringDB.Productivity;
                            break;
                        }
                    case UIUtils.ServiceHelper.CategoryID.REALTIME:
                        {
                            this.icoVoice.Visibility = Visibility.Visible;
                            _CatName = StringDB.VoiceVideo;
                            break;
                        }
                    case UIUtils.ServiceHelper.CategoryID.STREAMING:
                        {
                            this.icoStream.Visibility = Visibility.Visible;
                            _CatName = StringDB.Streaming;
                            break;
                        }
                    case UIUtils.ServiceHelper.CategoryID.DOWNLOAD:
                        {
                            this.icoDownload.Visibility = Visibility.Visible;
                            _CatName = StringDB.Downloads;
                            break;
                        }
                    case UIUtils.ServiceHelper.CategoryID.USERDEFINED:
                        {
                            this.icoUserDefined.Visibility = Visibility.Visible;
                            _CatName = StringDB.userDefined;
                            break;
                        }
                    case UIUtils.ServiceHelper.CategoryID.AI:
                        {
                            this.icoAI.Visibility = Visibility.Visible;
                            _CatName = StringDB.AIApps;
                            break;
                        }
                    default:
                        break;
                }
			}
			else if (nodata)
			{
                // Placeholder row: centered text, and the mode and time labels take no space at
                // all.
                this.lblName.Text = StringDB.nodata;
                this.lblName.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
				this.lblMode.Visibility = Visibility.Collapsed;
				this.lblTime.Visibility = Visibility.Collapsed;
			}
			
			if (isOdd)
			{
                this.Background = Resources["AppOddBrush"] as SolidColorBrush;
			}
			else
			{
                this.Background = Resources["AppEvenBrush"] as SolidColorBrush;
			}
		}

        public override string ToString() 
        {
            // Each placeholder is replaced in turn. If the template is "%1, %2, %3", an item named
            // Editor in the productivity category with time "2 hrs 5 mins" yields "Editor, " +
            // StringDB.Productivity + ", 2 hrs 5 mins". Before UpdateLabels runs, the time part is
            // empty.
            return StringDB.AppItemAccessStr.Replace("%1", lblName.Text.ToString()).Replace("%2", _CatName).Replace("%3", lblTime.Text);
        }

		public void UpdateLabels(bool isDaySelected)
		{
			if (this.data != null)
			{
				if (isDaySelected)
				{
                    // Hours come from whole TotalHours, so they do not wrap at 24. A span of 1 day
                    // 6 h 5 min shows "30 hrs 5 mins". Seconds are dropped, and Minutes is the
                    // 0–59 remainder.
                    lblTime.Text = (int)this.data.TotalTimeDay.TotalHours + " " + StringDB.hrs + " " + this.data.TotalTimeDay.Minutes + " " + StringDB.mins;
				}
				else
				{
                    lblTime.Text = (int)this.data.TotalTimeWeek.TotalHours + " " + StringDB.hrs + " " + this.data.TotalTimeWeek.Minutes + " " + StringDB.mins;
				}
			}
		}

		public string getDebugString()
		{
			// Unlike the label, this uses the Hours component, so a 30-hour week prints "6 hrs".
			// The category text is looked up in categoryStrs by the enum's integer value.
			return this.lblName.Text + " [" + this.data.friendlyname + "] " + UIUtils.ServiceHelper.categoryStrs[(int)this.data.categoryID] + " DAY " + this.data.TotalTimeDay.Hours + " hrs " + this.data.TotalTimeDay.Minutes + " mins " + this.data.TotalTimeDay.Seconds + " secs WEEK " + this.data.TotalTimeWeek.Hours + " hrs " + this.data.TotalTimeWeek.Minutes + " mins " + this.data.TotalTimeWeek.Seconds + " secs";
		}

        /// <summary>
        /// Changes the Color of the brush objects already in this control's resources rather than
        /// replacing them, so elements using those brushes pick up the change. High contrast gives
        /// every accent brush the window text color and both row backgrounds the window color.
        /// Otherwise each color is read back from application resources under the brush key minus
        /// "Brush".
        /// </summary>
        public void setHighContrast(bool isHighContrast)
        {
            if (isHighContrast)
            {
                ((SolidColorBrush)Resources["AppGreenBrush"]).Color = System.Windows.SystemColors.WindowTextColor;
                ((SolidColorBrush)Resources["AppYellowBrush"]).Color = System.Windows.SystemColors.WindowTextColor;
                ((SolidColorBrush)Resources["AppRedBrush"]).Color = System.Windows.SystemColors.WindowTextColor;
                ((SolidColorBrush)Resources["AppBlueBrush"]).Color = System.Windows.SystemColors.WindowTextColor;
                ((SolidColorBrush)Resources["AppPurpleBrush"]).Color = System.Windows.SystemColors.WindowTextColor;
                ((SolidColorBrush)Resources["AppDarkBlueBrush"]).Color = System.Windows.SystemColors.WindowTextColor;
                ((SolidColorBrush)Resources["AppDarkBlueBrush2"]).Color = System.Windows.SystemColors.WindowTextColor;
                ((SolidColorBrush)Resources["AppOddBrush"]).Color = System.Windows.SystemColors.WindowColor;
                ((SolidColorBrush)Resources["AppEvenBrush"]).Color = System.Windows.SystemColors.WindowColor;
            }
            else
            {
                ((SolidColorBrush)Resources["AppGreenBrush"]).Color = (System.Windows.Media.Color)Application.Current.Resources["AppGreen"];
                ((SolidColorBrush)Resources["AppYellowBrush"]).Color = (System.Windows.Media.Color)Application.Current.Resources["AppYellow"];
                ((SolidColorBrush)Resources["AppRedBrush"]).Color = (System.Windows.Media.Color)Application.Current.Resources["AppRed"];
                ((SolidColorBrush)Resources["AppBlueBrush"]).Color = (System.Windows.Media.Color)Application.Current.Resources["AppBlue"];
                ((SolidColorBrush)Resources["AppPurpleBrush"]).Color = (System.Windows.Media.Color)Application.Current.Resources["AppPurple"];
                ((SolidColorBrush)Resources["AppDarkBlueBrush"]).Color = (System.Windows.Media.Color)Application.Current.Resources["AppDarkBlue"];
                ((SolidColorBrush)Resources["AppDarkBlueBrush2"]).Color = (System.Windows.Media.Color)Application.Current.Resources["AppDarkBlue2"];
                ((SolidColorBrush)Resources["AppOddBrush"]).Color = (System.Windows.Media.Color)Application.Current.Resources["AppOdd"];
                ((SolidColorBrush)Resources["AppEvenBrush"]).Color = (System.Windows.Media.Color)Application.Current.Resources["AppEven"];
            }
        }
	}
}
