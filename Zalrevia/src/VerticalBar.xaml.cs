/*
 * A user control showing one bar, with a BarName dependency property for binding. setupControl
 * must be called with a UIHelper after construction: it subscribes to contrast changes and applies
 * the current setting. setHighContrast recolors two brushes from the control's resources, using
 * system colors in high contrast and application resource colors otherwise.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media;
using UIUtils;

namespace Zalrevia
{
    /// <summary>
    /// Interaction logic for VerticalBar.xaml
    /// </summary>
    public partial class VerticalBar : UserControl
    {
        public string BarName
        {
            get { return (string)GetValue(BarNameProperty); }
            set { SetValue(BarNameProperty, value); }
        }
        public static readonly DependencyProperty BarNameProperty =
            DependencyProperty.Register("BarName", typeof(string), typeof(VerticalBar), new PropertyMetadata(string.Empty));
        public VerticalBar()
        {
            InitializeComponent();
        }

        #region HighContrastSupport

        /// <summary>
        /// Calling this more than once adds another event subscription each time.
        /// </summary>
        internal void setupControl(UIHelper helper)
        {
            _helper = helper;
            _helper.HighContrastChanged += new UIHelper.HighContrastHandler(_helper_HighContrastChanged);
            // Initialize default value
            setHighContrast(_helper.isHighContrast());
        }

        private void _helper_HighContrastChanged(object sender, bool bOn)
        {
            setHighContrast(bOn);
        }

        private void setHighContrast(bool isHighContrast)
        {
            try
            {
                if (isHighContrast)
                {
                    ((SolidColorBrush)Resources["VBIntelBlueBarBrush"]).Color =
                        System.Windows.SystemColors.HighlightColor;
                    ((SolidColorBrush)Resources["VBGreyBackgroundBrush"]).Color =
                        System.Windows.SystemColors.ControlTextColor;

                }
                else
                {
                    ((SolidColorBrush)Resources["VBIntelBlueBarBrush"]).Color =
                        (System.Windows.Media.Color)Application.Current.Resources["MWIntelBlueButton"];
                    ((SolidColorBrush)Resources["VBGreyBackgroundBrush"]).Color =
                        (System.Windows.Media.Color)Application.Current.Resources["GrayBackground"];
                }
            }
            catch { }
        }
        #endregion
    }
}
