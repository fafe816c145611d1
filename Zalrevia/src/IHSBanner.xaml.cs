using System.Windows;
using System.Windows.Controls;

namespace Zalrevia
{
    /// <summary>
    /// The IHS banner control
    /// </summary>
    public partial class IHSBanner : UserControl
    {
        /// <summary>
        /// Gets the button control for the banner 
        /// </summary>
        public Button HotspotButtonControl => this.OpenMpaBtn;

        /// <summary>
        /// Initializes a new instance of IHSBanner
        /// </summary>
        public IHSBanner()
        {
            // Must run first: it creates OpenMpaBtn from the XAML, so HotspotButtonControl returns
            // null until this call completes.
            this.InitializeComponent();
        }
    }
}
