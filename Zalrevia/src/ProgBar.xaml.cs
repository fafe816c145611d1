/*
 * Wraps a score1 element whose value and colors callers set directly, and keeps a separate local
 * score that is only stored and returned. High-contrast notifications restore a grey brush, and a
 * converter collapses elements narrower than a threshold.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Globalization;
using UIUtils;

namespace Zalrevia
{
    /// <summary>
    /// Interaction logic for ProgBar.xaml
    /// </summary>
    public partial class ProgBar : UserControl
    {
        /// <summary>
        /// Never pushed to score1, so SetScore and setLocalScore are independent of each other.
        /// </summary>
        double local_score = 0;
        public ProgBar()
        {
            InitializeComponent();
           

        }
        public void SetScore(double score)
        {
            this.score1.Value = score;

        }

        public void SetForeground(SolidColorBrush colorBrush)
        {
            this.score1.Foreground = colorBrush;

        }

        public void setLocalScore(double score)
        {
            local_score = score;
        }

        public void SetBackground(SolidColorBrush colorBrush)
        {
            this.score1.Background = colorBrush;

        }

        public double getLocalScore()
        {
            return local_score;
        }


        //event handler for high contrast changes
        internal void _helper_HighContrastChanged(object sender, bool bOn)
        {
            setHighContrast(bOn);
        }

        /// <summary>
        /// Turning high contrast on changes nothing here; only turning it off copies the
        /// application GreyBackgroundBar color into the local brush, and any failure, such as a
        /// missing key, is swallowed.
        /// </summary>
        private void setHighContrast(bool isHighContrast)
        {
            try
            {
                if (!isHighContrast)
                {
                    ((SolidColorBrush)Resources["GreyBackgroundBar"]).Color = (Color)Application.Current.Resources["GreyBackgroundBar"];
                }
                
            }
            catch
            {

            }

        }
    }

    public sealed class WidthToVisibilityConverter : IValueConverter
    {
        public double Threshold { get; set; } = 100;

        /// <summary>
        /// With the default Threshold of 100, a width of 80.0 gives Collapsed and 100.0 gives
        /// Visible; a non-double value, including null, also gives Visible.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is double w)
                return w < Threshold ? Visibility.Collapsed : Visibility.Visible;

            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
