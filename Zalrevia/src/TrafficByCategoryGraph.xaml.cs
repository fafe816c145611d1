/*
 * Draws a bar chart of network traffic per usage category. TrafficByCategoryData takes the
 * megabyte totals, picks a rounded top-of-axis value with NormalizeMB, and turns each total into a
 * whole percentage of that value. UpdateControl then copies those percentages to the bars, sets
 * each bar's accessibility name from the raw megabytes, and labels the Y axis in quarters of the
 * top value. The constructor swaps the font resources for Simplified and Traditional Chinese UI
 * cultures.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows.Automation;
using System.Windows.Controls;

namespace Zalrevia
{
	/// <summary>
	/// Interaction logic for TrafficByCategoryGraph.xaml
	/// </summary>
	public partial class TrafficByCategoryGraph : UserControl
	{
		public TrafficByCategoryGraph()
		{
			InitializeComponent();

			// When current UI culture is zh-CN use ZHCNFontFamily
			if (string.Compare(CultureInfo.CurrentUICulture.Name, "zh-CN", true) == 0)
			{
				Resources["MediumFontFamily"] = Resources["ZHCNFontFamily"];
				Resources["RegularFontFamily"] = Resources["ZHCNFontFamily"];
			}

			// When current UI culture is zh-TW use ZHTWFontFamily
			if (string.Compare(CultureInfo.CurrentUICulture.Name, "zh-TW", true) == 0)
			{
				Resources["MediumFontFamily"] = Resources["ZHTWFontFamily"];
				Resources["RegularFontFamily"] = Resources["ZHTWFontFamily"];
			}
		}

		// For the backend, this is a graph control that support percentage.

		public void UpdateControl(TrafficByCategoryData data)
		{
            // Bars receive percentages of MaxYAxis, not megabytes; the megabyte values only go
            // into the automation names below.
            vertVoiceVideo.bar.Value = data.VoiceVideoPercentage;
			vertGaming.bar.Value = data.GamingPercentage;
			vertStreaming.bar.Value = data.StreamingPercentage;
			vertProductivity.bar.Value = data.ProductivityPercentage;
			vertDownloads.bar.Value = data.DownloadsPercentage;
			vertAI.bar.Value = data.AIPercentage;

			// Update the label
			AutomationProperties.SetName(vertVoiceVideo.bar, "Voice and Video Calls" + data.VoiceVideoMbValue.ToString() + "MB");
			AutomationProperties.SetName(vertGaming.bar, "Gaming" + data.GamingMbValue.ToString() + "MB");
			AutomationProperties.SetName(vertStreaming.bar, "Streaming" + data.StreamingMbValue.ToString() + "MB");
			AutomationProperties.SetName(vertProductivity.bar, "Prodictivity" + data.ProductivityMbValue.ToString() + "MB");
			AutomationProperties.SetName(vertDownloads.bar, "Downloads" + data.DownloadsMbValue.ToString() + "MB");
			AutomationProperties.SetName(vertAI.bar, "AI" + data.AIMbValue.ToString() + "MB");


            // Set the Y-Axis labels
            double maxAxisValue4 = data.MaxYAxis / 4;
			double maxAxisValue2 = data.MaxYAxis / 2;

            // Show the value on Y
            TxtY1.Text = "0";
			TxtY2.Text = maxAxisValue4.ToString();
			TxtY3.Text = maxAxisValue2.ToString();
			TxtY4.Text = (maxAxisValue2 + maxAxisValue4).ToString();
			TxtY5.Text = data.MaxYAxis.ToString();
		}
	}

    public static class NormalizeMB
    {
        /// <summary>
        /// Rounds a value up to a tidy axis maximum. The unit grows by tens while ten units are
        /// still below the value, and then the value is rounded up to a multiple of the unit. For
        /// 347 the unit becomes 100 and the result is 400. For 1001 the result is 1100. 100 stays
        /// 100, because the loop stops when 100 is not below 100. 5 gives 10, and 0 gives 0.
        /// </summary>
        public static ulong NormalizeMBData(ulong value)
        {
            ulong unit = 10;

            while(unit * 10 < value)
            {
                unit *= 10;
            }

            // Adding unit - 1 before the integer division makes the division round up instead of
            // down.
            return ((value + unit - 1) / unit) * unit;
        }
    }

    public class TrafficByCategoryData
    {
        public double MaxYAxis { get; set; }


        // Computed value
        public double VoiceVideoPercentage { get; set; }
        public double GamingPercentage { get; set; }
        public double StreamingPercentage { get; set; }
        public double ProductivityPercentage { get; set; }
        public double DownloadsPercentage { get; set; }
        public double AIPercentage { get; set; }

        public double VoiceVideoMbValue { get; set; }
        public double GamingMbValue { get; set; }
        public double StreamingMbValue { get; set; }
        public double ProductivityMbValue { get; set; }
        public double DownloadsMbValue { get; set; }
        public double AIMbValue { get; set; }


        /// <summary>
        /// The largest of the six totals is truncated to a whole number before it is normalized. A
        /// largest total of 347.8 therefore gives MaxYAxis 400, and a largest total below 1 gives
        /// 0.
        /// </summary>
        public TrafficByCategoryData(double VoiceVideo, double Gaming, double Streaming, double Productivity, double Downloads, double AI)
        {
            var data = new System.Collections.Generic.List<double>() { VoiceVideo, Gaming, Streaming, Productivity, Downloads, AI };
            MaxYAxis = NormalizeMB.NormalizeMBData((ulong) System.Linq.Enumerable.Max(data));

            // The zero check covers inputs that are all small. Each percentage is rounded with
            // Math.Round's default to-even midpoint rule, so 250 of 400 (62.5) becomes 62, and it
            // is stored as a whole number.
            VoiceVideoPercentage = MaxYAxis != 0 ? (int)System.Math.Round(100 * VoiceVideo / MaxYAxis) : 0;
            GamingPercentage = MaxYAxis != 0 ? (int)System.Math.Round(100 * Gaming / MaxYAxis) : 0;
            StreamingPercentage = MaxYAxis != 0 ? (int)System.Math.Round(100 * Streaming / MaxYAxis) : 0;
            ProductivityPercentage = MaxYAxis != 0 ? (int)System.Math.Round(100 * Productivity / MaxYAxis) : 0;
            DownloadsPercentage = MaxYAxis != 0 ? (int)System.Math.Round(100 * Downloads / MaxYAxis) : 0;
            AIPercentage = MaxYAxis != 0 ? (int)System.Math.Round(100 * AI / MaxYAxis) : 0;

            VoiceVideoMbValue = VoiceVideo;
            GamingMbValue = Gaming;
            StreamingMbValue = Streaming;
            ProductivityMbValue = Productivity;
            DownloadsMbValue = Downloads;
            AIMbValue = AI;
        }

        /// <summary>
        /// Same calculation without the AI category. AIPercentage and AIMbValue keep their default
        /// of 0, so UpdateControl shows an empty AI bar.
        /// </summary>
        public TrafficByCategoryData(double VoiceVideo, double Gaming, double Streaming, double Productivity, double Downloads)
        {
            var data = new System.Collections.Generic.List<double>() { VoiceVideo, Gaming, Streaming, Productivity, Downloads };

            // 1. Calculate the maximum value of VoiceVideo, Gaming, Streaming, Productivity, Downloads
            MaxYAxis = NormalizeMB.NormalizeMBData((ulong) System.Linq.Enumerable.Max(data));

            // 2. Calculate the Percentage of each and the MaxYAxis.
            VoiceVideoPercentage = MaxYAxis != 0 ? (int)System.Math.Round(100 * VoiceVideo / MaxYAxis) : 0;
            GamingPercentage = MaxYAxis != 0 ? (int)System.Math.Round(100 * Gaming / MaxYAxis) : 0;
            StreamingPercentage = MaxYAxis != 0 ? (int)System.Math.Round(100 * Streaming / MaxYAxis) : 0;
            ProductivityPercentage = MaxYAxis != 0 ? (int)System.Math.Round(100 * Productivity / MaxYAxis) : 0;
            DownloadsPercentage = MaxYAxis != 0 ? (int)System.Math.Round(100 * Downloads / MaxYAxis) : 0;


            VoiceVideoMbValue = VoiceVideo;
            GamingMbValue = Gaming;
            StreamingMbValue = Streaming;
            ProductivityMbValue = Productivity;
            DownloadsMbValue = Downloads;
        }
    }
}
