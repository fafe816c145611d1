/*
 * WPF window showing a status message, mirrored for right-to-left UI cultures, plus a holder
 * pairing a network interface info object with an integer index.
 */
using System.Windows;

namespace Zalrevia
{
    /// <summary>
    /// Interaction logic for ConnectingWindow.xaml
    /// </summary>
    public partial class ConnectingWindow : Window
    {
        public ConnectingWindow()
        {
            InitializeComponent();
            // Runs after InitializeComponent, so this culture-based direction replaces any
            // direction set in the XAML.
            FlowDirection = System.Globalization.CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
        }

        public void SetMessage(string msg)
        {
            message.Content = msg;
        }
    }

    public class InterfacePrioInfo
    {
        public ZaldeLio.INetworkInterfaceInfo iinfo;
        public int index;

        public InterfacePrioInfo(ZaldeLio.INetworkInterfaceInfo info, int iindex)
        {
            iinfo = info;
            index = iindex;
        }
    }
}
