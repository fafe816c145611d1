using System.Windows;

namespace Zalrevia
{
    /// <summary>
    /// A modal message with one OK button, shown over the window that opens it.
    /// </summary>
    public partial class PopUpWindow : Window
    {
        public PopUpWindow(string message, Window owner, object context = null)
        {
            InitializeComponent();
            FlowDirection = System.Globalization.CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
            txtMessage.Text = message;
            btnOk.Content = Strings.StringDB.Ok;
            // Only a shown window can own another one.
            if (owner != null && owner.IsVisible)
            {
                Owner = owner;
            }
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
