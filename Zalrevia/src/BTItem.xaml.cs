/*
 * Shows one Bluetooth device as a WPF row and lets the user rename it inline. The constructor
 * copies a BTInfo into the row: updateType picks the icon and _device_class from the class string,
 * and the battery, audio-quality, LE-appearance and connection parts follow from the same object.
 * Renaming runs from the context menu's edit item through the inline text box to confirmTextChange
 * or rejectTextChange. Confirming raises the edited or remove event with the device address and
 * type, and reset raises remove. deviceNameEditClicked is raised with false when editing or the
 * menu opens and with true when it ends without an edit. setHighContrast rewrites brush colors
 * both in this control's resources and in application-wide resources.
 */
using Windows.Foundation.Collections;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Zalrevia.Strings;
using static Zalrevia.BTItem;

namespace Zalrevia
{
    /**
     * @brief This class implements UserControl BTItem
     */
    /// <summary>
    /// Interaction logic for BTItem.xaml
    /// </summary>
    public partial class BTItem : UserControl
    {
        /** define event that happens when name edit is pressed, defined in btSettings.xaml */
        public delegate void DeviceNameEditClicked(object sender, bool esc = false);
        /** define event that happens when name editing is completed, defined in btSettings.xaml */
        public delegate void DeviceNameEdited(object sender, string dict_new_name, string dict_old_name, ulong address, string type);
        /** define event that happens when name editing is reset, defined in btSettings.xaml */
        public delegate void DeviceNameRemove(object sender, ulong address, string type);

        /** device type shown by this item */
        public BTDeviceType _device_class;
        /// <summary>
        /// Set by BtnEdit_Click and cleared by ContextMenu_Closed. When the menu closes because
        /// Edit was chosen, this stops the closing handler from also reporting a cancel (esc =
        /// true) to the host.
        /// </summary>
        private bool edit_button_clicked = false;
        private const int _MaxRetries = 5;

        /** one of the datamembers or attributes */
        public bool is_name_changed = false;
        /// <summary>
        /// False at the start of each edit session. The first letter or digit typed sets it, and
        /// that keystroke clears the prefilled name and switches the text to the normal color, so
        /// later keys keep what has been typed.
        /// </summary>
        public bool buttonclicked = false;
        /// <summary>
        /// Copied from BTInfo.type and passed back unchanged with the edited and remove events.
        /// </summary>
        public string type;
        /// <summary>
        /// Copied from BTInfo.Address and sent with every rename or reset event, so the host can
        /// tell which device the name belongs to.
        /// </summary>
        public UInt64 dev_address;
        /// <summary>
        /// Refers to the same BTInfo object as info. Both are assigned in the constructor, so
        /// changes made through either field are visible through the other.
        /// </summary>
        public BTInfo data;
        private double batteryPercentage = 0.0;

        /** set original_name as empty */
        public string original_name = "";
        /** set new_name as empty */
        public string new_name = "";
        /** define events with delegate, defined in btSettings.xaml */
        public event DeviceNameEdited deviceNameEditedEvent;
        /// <summary>
        /// Raised when a rename is undone, either by reset or by saving a name equal to the
        /// original.
        /// </summary>
        public event DeviceNameRemove deviceNameRemoveEvent;
        /// <summary>
        /// Raised with esc = false when editing starts or the context menu opens, and with esc =
        /// true when editing is cancelled or the menu closes without Edit being chosen.
        /// </summary>
        public event DeviceNameEditClicked deviceNameEditClicked;
        /** define width for fillpanel at maximum */
        private double maxFillWidth = 20;
        /// <summary>
        /// Set only when the constructor receives true. The hover handlers read it to choose
        /// between system highlight colors and the theme color.
        /// </summary>
        private bool _isHighContrast = false;

        /**
           * @brief constructor of class
           * @param[in]: info, defined in main_container.xaml.cs
           * @param[in]: deviceNameEditClicked/editClickedHandler, defined in main_container.xaml.cs
           * @param[in]: nameEditHandler, defined in main_container.xaml.cs
           * @param[in]: nameRemovehandler, defined in main_container.xaml.cs
           * @return: none
        */
        /** constructor of the class,default param has no value */
        public BTItem()
            : this(null, null, null, null, false)
        {
        }

        /// <summary>
        /// The device data this row shows. ToString, BtnEdit_Click, reset and confirm read it and
        /// write BTName and OldBTName back into it. It stays null when the parameterless
        /// constructor is used.
        /// </summary>
        public BTInfo info;

        /**
           * @brief initialize BTitem when the [info] passed is not empty. BTitem is a UserControl that allows people to change the name of an item.
           * @param[in]: info, defined in main_container.xaml.cs
           * @note
        */
        /** constructor of the class, which has a delegate(handlers?) as its params */
        public BTItem(BTInfo info, DeviceNameEditClicked editClickedHandler, DeviceNameEdited nameEditHandler, DeviceNameRemove nameRemovehandler,
                      bool isHighContrast = false)
        {
            // Must run first, because every step below reads or writes elements declared in the
            // XAML.
            InitializeComponent();
            // Window size tracking can only start once the control is in a window, so it is hooked
            // up from Loaded rather than here.
            this.Loaded += BTItem_Loaded;
            // The resource overrides are applied only for true. The restore branch of
            // setHighContrast is never run from the constructor.
            if (isHighContrast)
            {
                this.setHighContrast(isHighContrast);
                _isHighContrast = isHighContrast;
            }
            // With null info, nothing below runs: no text, icons or panels are filled, and none of
            // the three handlers is subscribed.
            if (info != null)
            {
                // Caller's object is kept by reference, so the battery fold below and later name
                // changes modify that same BTInfo.
                this.info = info;
                type = info.type;
                data = info;
                dev_address = info.Address;

                // The normal layout grid is shown only when there is device data to fill it.
                gridNormal.Visibility = Visibility.Visible;

                // show new name from container and check if it is changed so reset button can reset the stored old name as current name
                if (info.OldBTName != null)
                {
                    // A non-null OldBTName marks a device that has already been renamed. The old
                    // name becomes the reset target, and the reset menu item stays enabled.
                    is_name_changed = true;
                    original_name = info.OldBTName;
                    new_name = info.BTName;
                    // The reset item's label is "<ResetBtName> <old name>", so the user sees which
                    // name a reset restores.
                    btnRestText.Text = StringDB.ResetBtName + " " + original_name;
                    lblSSID.Text = info.BTName;
                }
                else
                {
                    // The current name is treated as the original, so a first rename stores it as
                    // OldBTName.
                    original_name = info.BTName;
                    lblSSID.Text = info.BTName;
                    // Grey out reset colors
                    this.BtnResetClickMenuItem.IsEnabled = false;
                }

                // Runs before the battery logic because the branches below depend on _device_class
                // being set.
                updateType(info.classStr);
                // For a device other than earbuds with no single battery value, one side value is
                // moved into Battery, right first, then left. That side is nulled so the value
                // shows through the single-battery path. Example: BatteryRight "80" on a headset
                // gives Battery "80" and BatteryRight null, shown as one "80%" with the 50 icon.
                if (_device_class != BTDeviceType.Earbuds && string.IsNullOrEmpty(info.Battery))
                {
                    if (!string.IsNullOrEmpty(info.BatteryRight))
                    {
                        info.Battery = info.BatteryRight;
                        info.BatteryRight = null;
                    }
                    else if (!string.IsNullOrEmpty(info.BatteryLeft))
                    {
                        info.Battery = info.BatteryLeft;
                        info.BatteryLeft = null;
                    }
                }

                // show battery level if there is
                if ((info.BatteryLeft != null && info.BatteryLeft != "") || (info.BatteryRight != null && info.BatteryRight != ""))
                {
                    // The "left" caption is visible only for earbuds. Other device types show just
                    // the percentage and icon.
                    if (info.BatteryLeft != null)
                    {
                        if (_device_class != BTDeviceType.Earbuds)
                            batteryleftText.Visibility = Visibility.Hidden;
                        else
                            batteryleftText.Visibility = Visibility.Visible;

                        // Appends a colon to the caption text from the XAML, giving e.g. "Left:".
                        // This runs once per constructed item.
                        batteryleftText.Text = batteryleftText.Text + ":";

                        int leftbatlevel = 0;
                        // On a parse failure TryParse leaves 0, so a non-numeric value falls into
                        // the last branch and hides the caption.
                        int.TryParse(info.BatteryLeft, out leftbatlevel);
                        batteryleft.Text = info.BatteryLeft + "%";
                        batteryleft_panel.Visibility = Visibility.Visible;
                        // Icon bands: exactly 100 shows the full icon, 50–99 the half icon, 10–49
                        // the under-half icon, and 1–9 the low icon. Zero or unparseable shows no
                        // icon. A value above 100, such as 150, lands in the 50 band.
                        if (leftbatlevel == 100)
                        {

                            Battery100Left.Visibility = Visibility.Visible;
                        }
                        else if (leftbatlevel >= 50)
                        {
                            Battery50Left.Visibility = Visibility.Visible;
                        }
                        else if (leftbatlevel >= 10)
                        {
                            BatteryUnder50Left.Visibility = Visibility.Visible;
                        }
                        else if (leftbatlevel > 0)
                        {
                            Battery10Left.Visibility = Visibility.Visible;
                        }
                        else
                            batteryleftText.Visibility = Visibility.Hidden;
                    }
                    // Mirrors the left-side handling: the caption appears only for earbuds, the
                    // same icon bands apply, and 0 or an unparseable value hides the caption.
                    if (info.BatteryRight != null)
                    {
                        if (_device_class != BTDeviceType.Earbuds)
                            batteryrightText.Visibility = Visibility.Hidden;
                        else
                            batteryrightText.Visibility = Visibility.Visible;

                        batteryrightText.Text = batteryrightText.Text + ":";
                        batteryright.Text = info.BatteryRight + "%";
                        int rightbatlevel = 0;
                        int.TryParse(info.BatteryRight, out rightbatlevel);

                        batteryright_panel.Visibility = Visibility.Visible;
                        if (rightbatlevel == 100)
                        {
                            Battery100Right.Visibility = Visibility.Visible;
                        }
                        else if (rightbatlevel >= 50)
                        {
                            Battery50Right.Visibility = Visibility.Visible;
                        }
                        else if (rightbatlevel >= 10)
                        {
                            BatteryUnder50Right.Visibility = Visibility.Visible;
                        }
                        else if (rightbatlevel > 0)
                        {
                            Battery10Right.Visibility = Visibility.Visible;
                        }
                        else
                            batteryrightText.Visibility = Visibility.Hidden;
                    }
                }
                else if (info.Battery != null && info.Battery != "")
                {
                    // Single-battery devices show one percentage, e.g. Battery "42" shows "42%".
                    battery.Text = info.Battery + "%";
                    battery_panel.Visibility = Visibility.Visible;
                    int batlevel = 0;
                    // An unparseable value stays 0 here and gets the low icon from the final else,
                    // unlike the side branches, which show no icon for 0.
                    int.TryParse(info.Battery, out batlevel);
                    batteryright_panel.Visibility = Visibility.Visible;
                    batteryleft_panel.Visibility = Visibility.Visible;
                    // Same bands as the sides except the last: 100 full, 50–99 half, 10–49 under
                    // half, and anything below 10, including 0 and negatives, the low icon.
                    if (batlevel == 100)
                    {
                        Battery100.Visibility = Visibility.Visible;
                    }
                    else if (batlevel >= 50)
                    {
                        Battery50.Visibility = Visibility.Visible;
                    }
                    else if (batlevel >= 10)
                    {
                        BatteryUnder50.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        Battery10.Visibility = Visibility.Visible;
                    }
                }

                // information for audio quality is sent back, we show as it suggests on the screen with different colors
                if (info.AudioQuality != null)
                {
                    // When quality is reported, the LE icon brushes in this control's resources
                    // are recolored to the active colors and the tooltip switches to its active
                    // text.
                    AudioQualLine.Visibility = Visibility.Visible;
                    ((SolidColorBrush)this.Resources["BTLeIconBrush"]).Color = (Color)System.Windows.Application.Current.Resources["BTLEWhite"];
                    ((SolidColorBrush)this.Resources["BTLeIconBackground"]).Color = (Color)System.Windows.Application.Current.Resources["BTDark_Green"];
                    LEAudioToolTip.Text = StringDB.LEAudioToolTipActive;
                    audioQuality.Visibility = Visibility.Visible;
                    StatusDot.Visibility = Visibility.Visible;
                    // Only the exact strings "Good", "Moderate" and "Poor" set the text and dot
                    // color. Any other non-null value shows the line and dot with whatever the
                    // XAML defines.
                    if (info.AudioQuality == "Good")
                    {
                        audioQuality.Text = StringDB.GoodAudioQuality;
                        StatusDot.Fill = (Brush)FindResource("BTDarkGreenBrush");
                    }
                    if (info.AudioQuality == "Moderate")
                    {
                        audioQuality.Text = StringDB.ModerateAudioQuality;// Moderate
                        StatusDot.Fill = (Brush)FindResource("Fair_YellowBrush");
                    }
                    if (info.AudioQuality == "Poor")
                    {
                        audioQuality.Text = StringDB.PoorAudioQuality;
                        StatusDot.Fill = (Brush)FindResource("Poor_OrangeBrush");
                    }
                }
                else
                {
                    // Without quality data the line is hidden and the LE icon brushes take the
                    // inactive colors from application resources.
                    AudioQualLine.Visibility = Visibility.Hidden;
                    ((SolidColorBrush)this.Resources["BTLeIconBrush"]).Color = (Color)System.Windows.Application.Current.Resources["BTMouseOverGlyphColor"];
                    ((SolidColorBrush)this.Resources["BTLeIconBackground"]).Color = (Color)System.Windows.Application.Current.Resources["BTLEAudioBackgroundColor"];
                }

                // The LE panel is visible only when LeAppearance is non-empty. rejectTextChange
                // and confirmTextChange repeat this rule when they restore the row.
                LeAudio.Text = info.LeAppearance;
                leAudioPanel.Visibility = (string.IsNullOrEmpty(info.LeAppearance)) ? Visibility.Hidden : Visibility.Visible;

                // show connection status or not
                stckStatus.Visibility = Visibility.Hidden;
                // Any of the three connection flags counts as connected. The check icons then
                // depend on the bud flags: both buds show the left/right labels plus a check per
                // connected side, and a right bud alone shows a single check when connected_right
                // is set. A device with only Connected gets the text but no check icon.
                if (info.connected_right || info.connected_left || info.Connected)
                {
                    lblConnected.Text = StringDB.Connected;
                    if (info.RightBud)
                    {
                        if (info.LeftBud)
                        {
                            if (info.connected_left || info.connected_right)
                            {
                                lblLeft.Visibility = Visibility.Visible;
                                lblRight.Visibility = Visibility.Visible;
                                if (info.connected_left)
                                {
                                    icoCheckedLeft.Visibility = Visibility.Visible;
                                }
                                if (info.connected_right)
                                {
                                    icoCheckedRight.Visibility = Visibility.Visible;
                                }
                            }
                        }
                        else if (info.connected_right)
                        {
                            icoChecked.Visibility = Visibility.Visible;
                        }
                    }
                }
                else
                {
                    lblConnected.Text = StringDB.NotConnected;
                }

                // Graphics for type
                updateType(info.classStr);
                // Handlers are attached only when info is non-null. Null handlers add nothing, and
                // each raise site uses ?.Invoke.
                deviceNameEditedEvent += nameEditHandler;
                deviceNameRemoveEvent += nameRemovehandler;
                deviceNameEditClicked += editClickedHandler;
            }
        }

        /// <summary>
        /// Builds a text description from StringDB templates by replacing placeholders. %1 is the
        /// shown name and %2 is the device type. The connection part uses the left/right template
        /// with %3 right and %4 left when RightBud is set, and the single %3 template otherwise.
        /// Battery adds the right (%5) and left (%6) parts when either side is non-null, else the
        /// single value (%5). %7 holds the displayed audio-quality text.
        /// </summary>
        public override string ToString()
        {
            string output = "";
            output = StringDB.BTItemAccessString;
            output = output.Replace("%1", lblSSID.Text);
            output = output.Replace("%2", _device_class.ToString());

            if (info.RightBud)
            {
                output += StringDB.BTItemAccessStringConnectionLeftRight.Replace("%3", info.connected_right.ToString()).Replace("%4", info.connected_left.ToString());
            }
            else
            {
                output += StringDB.BTItemAccessStringConnection.Replace("%3", info.Connected.ToString());
            }

            // The side values are read after the constructor's fold, so a non-earbuds device whose
            // side value was moved into Battery is described with the single-battery template.
            if (info.BatteryLeft != null || info.BatteryRight != null)
            {
                if (info.BatteryRight != null)
                {
                    output += StringDB.BTItemAccessStringBatteryRight.Replace("%5", info.BatteryRight.ToString());
                }
                if (info.BatteryLeft != null)
                {
                    output += StringDB.BTItemAccessStringBatteryLeft.Replace("%6", info.BatteryLeft.ToString());
                }
            }
            else if (info.Battery != null)
            {
                output += StringDB.BTItemAccessStringBattery.Replace("%5", info.Battery.ToString());
            }

            if (info.AudioQuality != null)
            {
                output += StringDB.BTItemAccessStringAudioQuality.Replace("%7", audioQuality.Text);
            }

            return output;
        }

        /**
           * @brief The event of clicking on the edit button to rename the item. 
           * @param[in]: sender/e, present when trying to change the name of an item
           * @return: none
        */
        /** action of clicking edit(in contextmenu) */
        private void BtnEdit_Click(object sender, RoutedEventArgs e)
        {
            // Set before the menu closes, so ContextMenu_Closed sees it and skips its cancel
            // notification.
            edit_button_clicked = true;
            // The width comes from the control's current ActualWidth. OnHostWindowSizeChanged
            // recomputes it while the box stays open.
            double calcWidth = CalculateEditWidth();
            tbxNameChangeBox.Width = calcWidth;
            tbxNameChange.Width = calcWidth;

            tbxNameChange.Visibility = Visibility.Visible;
            lblSSID.Visibility = Visibility.Hidden;
            btnEdit.Visibility = Visibility.Hidden;
            btnCancel.Visibility = Visibility.Visible;
            btnSave.Visibility = Visibility.Visible;
            // The status parts are hidden during editing to make room for the text box, and
            // clmnAudio grows to 100. rejectTextChange and confirmTextChange set it back to 50.
            stckAudio.Visibility = Visibility.Hidden;
            stckBattery.Visibility = Visibility.Hidden;
            leAudioPanel.Visibility = Visibility.Hidden;
            lblConnected.Visibility = Visibility.Hidden;
            stckStatus.Visibility = Visibility.Hidden;
            tbxNameChangeBox.Text = original_name;
            clmnAudio.Width = new GridLength(100);
            SolidColorBrush currentColor = tbxNameChangeBox.Foreground as SolidColorBrush;
            // Resetting the flag re-arms OnKeyDownHandler, so the first letter or digit of this
            // session clears the prefilled name.
            buttonclicked = false;
            tbxNameChangeBox.Focus();
            if (currentColor != null)
            {
                // The prefilled name is drawn in the gray color until typing starts, and
                // OnKeyDownHandler then switches to the normal foreground.
                tbxNameChangeBox.Foreground = new SolidColorBrush((Color)System.Windows.Application.Current.Resources["GrayStrongBT"]);
            }
            // The box is prefilled with the name currently in use: the original if never renamed,
            // otherwise the saved new name. info.BTName is set to match.
            if (is_name_changed == false)
            {
                tbxNameChangeBox.Text = original_name;
                info.BTName = original_name;
            }
            else
            {
                tbxNameChangeBox.Text = new_name;
                info.BTName = new_name;
            }
            // Reports the start of editing (esc = false) so the host can react while this row is
            // in edit mode.
            deviceNameEditClicked?.Invoke(this, false);
        }

        /**
           * @brief The event of clicking on the reset button to reset the original name of the item. 
           * @param[in]: sender/e, present when trying to reset the name of an item
           * @return: none
        */
        /** action of clicking reset(in contextmenu) */
        private void BtnReset_Click(object sender, RoutedEventArgs e)
        {
            // Clears the rename state and reverts the label and info.BTName to the original. The
            // reset item is disabled until another rename is confirmed, and the remove event tells
            // the host to drop the stored name for this address and type.
            is_name_changed = false;
            lblSSID.Text = original_name;
            info.BTName = original_name;
            this.BtnResetClickMenuItem.IsEnabled = false;
            deviceNameRemoveEvent?.Invoke(this, dev_address, type);

        }

        /** opens the contextmenu below the clicked button (btnEdit) */
        private void MenuButton_Click(object sender, RoutedEventArgs e)
        {
            // Opens the button's own context menu directly below the button instead of waiting for
            // a right-click. A button without a ContextMenu does nothing.
            Button ctrl = (Button)sender;
            if (ctrl.ContextMenu != null)
            {
                ctrl.ContextMenu.PlacementTarget = ctrl;
                ctrl.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                ctrl.ContextMenu.IsOpen = true;
            }
        }
        /**
           * @brief To interact with the UI of showing in a more meaningful way. Change the color to  white-themed when it is not hovering.
           * @param: none
           * @return: none
        */
        public void changeTextColor()
        {
            ((SolidColorBrush)this.Resources["BTButtonTextBrush"]).Color = (Color)System.Windows.Application.Current.Resources["MWForeground_UnSelected"];
            // Sets the color of the shared BTButtonTextBrush resource, so every element in this
            // control that uses that brush changes color as well. The name label is then pointed
            // at the brush.
            lblSSID.Foreground = (SolidColorBrush)this.Resources["BTButtonTextBrush"];
            // A new gray brush is assigned to the edit box, so it does not follow later changes to
            // the shared brush.
            tbxNameChangeBox.Foreground = new SolidColorBrush((Color)System.Windows.Application.Current.Resources["GrayStrongBT"]);
        }

        /**
           * @brief To define operations when [Enter] or [Esc] is pressed on the keyboard for this UI.
           * @param[in]: e, present the keyboard button pressed by user
           * @return: none
        */
        private void OnKeyDownHandler(object sender, KeyEventArgs e)
        {
            // Only the digit row, numeric keypad and A–Z count as typing. The first such key in a
            // session clears the gray prefilled text. Keys such as Backspace or the arrows leave
            // it in place.
            if ((e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || (e.Key >= Key.D0 && e.Key <= Key.D9)
                 || (e.Key >= Key.A && e.Key <= Key.Z))
            {
                if (!buttonclicked)
                {
                    buttonclicked = true;
                    tbxNameChangeBox.Foreground = new SolidColorBrush((Color)System.Windows.Application.Current.Resources["MWForeground_UnSelected"]);
                    tbxNameChangeBox.Clear();
                }
            }
            else if (e.Key == Key.Return && tbxNameChangeBox.Text != "")
            {
                confirmTextChange();
            }
            else if (e.Key == Key.Escape)
            {
                rejectTextChange();
            }
        }

        /**
           * @brief To define operations when name change is canceled.
           * @param: none
           * @return: none
        */
        public void rejectTextChange()
        {
            // Leaves the edit state without saving. The name label, buttons and status parts
            // return, the box is emptied, the host is told with esc = true, and the audio column
            // goes back to 50. is_name_changed, the names and info are not touched.
            tbxNameChange.Visibility = Visibility.Hidden;
            lblSSID.Visibility = Visibility.Visible;
            btnCancel.Visibility = Visibility.Hidden;
            btnSave.Visibility = Visibility.Hidden;
            btnEdit.Visibility = Visibility.Visible;
            stckAudio.Visibility = Visibility.Visible;
            stckBattery.Visibility = Visibility.Visible;
            leAudioPanel.Visibility = (string.IsNullOrEmpty(info.LeAppearance)) ? Visibility.Hidden : Visibility.Visible;
            lblConnected.Visibility = Visibility.Visible;
            tbxNameChangeBox.Text = "";
            deviceNameEditClicked?.Invoke(this, true);
            clmnAudio.Width = new GridLength(50);
        }

        /**
           * @brief To define the event when the cancel button is pressed.
           * @param[in]: sender/e, present when the cancel button is clicked
           * @return: none
        */
        /** action of clicking cancel in the edit */
        public void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel has the same effect as pressing Escape in the box.
            rejectTextChange();
        }

        /**
           * @brief To define the event when the save button is pressed.
           * @param[in]: sender/e, present when the save button is clicked
           * @return: none
        */
        /** action of clicking save when the name is edited */
        public void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            // Save has the same effect as pressing Enter with a non-empty box.
            confirmTextChange();
        }

        /**
           * @brief Complete name change when pressed on save button.
           * @param: none
           * @return: none
        */
        public void confirmTextChange()
        {

            // set original_name implicitly in case not saved via event
            if (is_name_changed == false)
            {
                // For a device not yet renamed, the original is refreshed from the label, so the
                // comparison below is against the name the row currently shows.
                original_name = lblSSID.Text;
            }
            // Saving the original name again counts as undoing the rename and raises the remove
            // event instead of the edited one. Example: original "Headphones", box "Studio" raises
            // edited("Studio", "Headphones"); a later save of "Headphones" raises remove.
            if (tbxNameChangeBox.Text == original_name)
            {
                lblSSID.Text = original_name;
                is_name_changed = false;
                deviceNameRemoveEvent?.Invoke(this, dev_address, type);
            }
            else
            {
                // The new name and the original are both written into info, so the BTInfo carries
                // OldBTName as a renamed device would when passed to a later constructor.
                new_name = tbxNameChangeBox.Text;
                is_name_changed = true;
                info.BTName = new_name;
                info.OldBTName = original_name;
                deviceNameEditedEvent?.Invoke(this, new_name, original_name, dev_address, type);
                lblSSID.Text = new_name;
                // Updates the reset label to name the original and enables reset, matching how the
                // constructor sets up an already-renamed device.
                btnRestText.Text = StringDB.ResetBtName + " " + original_name;
                this.BtnResetClickMenuItem.IsEnabled = true;

            }

            // Restores the same layout as rejectTextChange but does not raise
            // deviceNameEditClicked.
            tbxNameChange.Visibility = Visibility.Hidden;
            lblSSID.Visibility = Visibility.Visible;
            btnCancel.Visibility = Visibility.Hidden;
            btnSave.Visibility = Visibility.Hidden;
            btnEdit.Visibility = Visibility.Visible;
            stckAudio.Visibility = Visibility.Visible;
            stckBattery.Visibility = Visibility.Visible;
            leAudioPanel.Visibility = (string.IsNullOrEmpty(info.LeAppearance)) ? Visibility.Hidden : Visibility.Visible;
            lblConnected.Visibility = Visibility.Visible;
            tbxNameChangeBox.Text = "";
            clmnAudio.Width = new GridLength(50);
        }

        /// <summary>
        /// Opening the menu is reported to the host with the default esc = false.
        /// </summary>
        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            deviceNameEditClicked?.Invoke(this);
        }

        private void ContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            // When Edit closed the menu, the flag is consumed here and editing continues. Any
            // other close, such as choosing reset or dismissing the menu, reports esc = true.
            if (edit_button_clicked)
            {
                edit_button_clicked = false;
                return;
            }
            deviceNameEditClicked?.Invoke(this, true);
        }

        /**
           * @brief Update type icon based on the type sent.
           * @param[in]: type, defined in constructor of this class. Present the type of the item that have to be changed to.
           * @return: _device_class, that the item is now. Defined in this class.
        */
        /** update the icon to present the correct device type */
        public BTDeviceType updateType(string type)
        {
            // The eight icons listed here are hidden before exactly one branch below shows an icon
            // and sets _device_class. The method returns that value. Exact string matches are
            // checked first, and a string matching none of them is parsed as an integer and tested
            // bit by bit.
            display_monitor.Visibility = Visibility.Hidden;
            headset.Visibility = Visibility.Hidden;
            keyboard.Visibility = Visibility.Hidden;
            audio.Visibility = Visibility.Hidden;
            mobile.Visibility = Visibility.Hidden;
            question.Visibility = Visibility.Hidden;
            mouse.Visibility = Visibility.Hidden;
            laptop.Visibility = Visibility.Hidden;

            if (type == "962")
            {
                mouse.Visibility = Visibility.Visible;
                _device_class = BTDeviceType.MouseLE;
            }
            else if (type == "961")
            {
                keyboard.Visibility = Visibility.Visible;
                _device_class = BTDeviceType.KeyboardLE;
            }
            else if (type == "320" || type == "2560" || type == "2561" || type == "2562")
            {
                display_monitor.Visibility = Visibility.Visible;
                _device_class = BTDeviceType.Display;
            }
            else if (type == "2368" || type == "2370" || type == "2371" || type == "2372")
            {
                headset.Visibility = Visibility.Visible;
                _device_class = BTDeviceType.Headset;
            }
            else if (type == "2052")
            {
                TV.Visibility = Visibility.Visible;
                _device_class = BTDeviceType.TV;
            }
            else if (type == "1028")
            {
                speaker.Visibility = Visibility.Visible;
                _device_class = BTDeviceType.Speaker;
            }
            else if (type == "1064" || type == "1056" || type == "1152" || type == "2369")
            {
                earbuds.Visibility = Visibility.Visible;
                _device_class = BTDeviceType.Earbuds;
            }
            else if (type == "64")
            {
                mobile.Visibility = Visibility.Visible;
                _device_class = BTDeviceType.Phone;
            }
            else if (int.TryParse(type, out int n))
            {
                if (n > 0)
                {
                    // The earbuds pattern is the headset pattern plus bit 14, so it must be tested
                    // before the headset branch or it would never match.
                    if (IsBitSet(n, 21) && IsBitSet(n, 18) && IsBitSet(n, 10) && IsBitSet(n, 14))
                    {
                        earbuds.Visibility = Visibility.Visible;
                        _device_class = BTDeviceType.Earbuds;
                    }
                    else if (IsBitSet(n, 21) && IsBitSet(n, 18) && IsBitSet(n, 10))
                    {
                        headset.Visibility = Visibility.Visible;
                        _device_class = BTDeviceType.Headset;
                    }
                    else if (!IsBitSet(n, 11) && IsBitSet(n, 10) && !IsBitSet(n, 9) && IsBitSet(n, 8) && IsBitSet(n, 14))
                    {
                        keyboard.Visibility = Visibility.Visible;
                        _device_class = BTDeviceType.Keyboard;
                    }
                    else if (IsBitSet(n, 13) && IsBitSet(n, 6) && !IsBitSet(n, 7) && !IsBitSet(n, 11))
                    {
                        keyboard.Visibility = Visibility.Visible;
                        _device_class = BTDeviceType.Keyboard;
                    }
                    else if (IsBitSet(n, 12) && !IsBitSet(n, 11) && IsBitSet(n, 10) && !IsBitSet(n, 9) && IsBitSet(n, 8) && !IsBitSet(n, 6))
                    {
                        mouse.Visibility = Visibility.Visible;
                        _device_class = BTDeviceType.Mouse;
                    }
                    else if (!(IsBitSet(n, 12)) && !(IsBitSet(n, 11)) && !(IsBitSet(n, 10)) && !(IsBitSet(n, 9)) && IsBitSet(n, 8))
                    {
                        laptop.Visibility = Visibility.Visible;
                        _device_class = BTDeviceType.Laptop;
                    }
                    else if (!(IsBitSet(n, 12)) && !(IsBitSet(n, 11)) && (IsBitSet(n, 10)) && !(IsBitSet(n, 9)) && IsBitSet(n, 8) && IsBitSet(n, 7))
                    {
                        mouse.Visibility = Visibility.Visible;
                        _device_class = BTDeviceType.Mouse;
                    }
                    else if (IsBitSet(n, 10) && IsBitSet(n, 13))
                    {
                        question.Visibility = Visibility.Visible;
                        _device_class = BTDeviceType.Unknown;
                    }
                    else if (IsBitSet(n, 10) && IsBitSet(n, 2) && IsBitSet(n, 3))
                    {
                        speaker.Visibility = Visibility.Visible;
                        _device_class = BTDeviceType.Speaker;
                    }
                    else if (IsBitSet(n, 10) && IsBitSet(n, 3) && IsBitSet(n, 4) && IsBitSet(n, 5) && IsBitSet(n, 6) && !IsBitSet(n, 2))
                    {
                        TV.Visibility = Visibility.Visible;
                        _device_class = BTDeviceType.TV;
                    }
                    else if (IsBitSet(n, 22) && IsBitSet(n, 20) && IsBitSet(n, 19) && IsBitSet(n, 9))
                    {
                        mobile.Visibility = Visibility.Visible;
                        _device_class = BTDeviceType.Phone;
                    }
                    else if (IsBitSet(n, 21) && IsBitSet(n, 10))
                    {
                        audio.Visibility = Visibility.Visible;
                        _device_class = BTDeviceType.Audio;
                    }
                    else if (IsBitSet(n, 10))
                    {
                        display_monitor.Visibility = Visibility.Visible;
                        _device_class = BTDeviceType.Display;
                    }
                    else
                    {
                        question.Visibility = Visibility.Visible;
                        _device_class = BTDeviceType.Unknown;
                    }
                }
                else
                {
                    question.Visibility = Visibility.Visible;
                    _device_class = BTDeviceType.Unknown;
                }
            }
            else
            {
                question.Visibility = Visibility.Visible;
                _device_class = BTDeviceType.Unknown;
            }
            return _device_class;
        }

        /**
           * @brief Check whether a bit of the Bluetooth device class is set. 
           * @param[in]: val, present the device class value
           * @param[in]: pos, present the position of the bit
           * @return: true if the bit is set
        */
        /** info about the deviceType, check 0 and 1, strings are received from backend */
        public bool IsBitSet(int val, int pos)
        {
            // Tests bit pos of val by masking with 1 shifted left by pos. Example: val 1024, pos
            // 10 gives 1024 & 1024 = 1024, so true; pos 9 gives 1024 & 512 = 0, so false.
            return (val & (1 << pos)) != 0;
        }

        /// <summary>
        /// True replaces colors with system colors. False restores them from the paired backup
        /// entries in application resources. The application-level keys are replaced in
        /// Application.Current.Resources, so the change reaches elements outside this item that
        /// look those keys up dynamically, not just this row.
        /// </summary>
        public void setHighContrast(bool isHighContrast)
        {
            //globals for font color,etc
            if (isHighContrast)
            {
                ((SolidColorBrush)this.Resources["BTBlackBrush"]).Color = SystemColors.WindowTextColor;
                ((SolidColorBrush)this.Resources["BTDarkGreenBrush"]).Color = SystemColors.WindowTextColor;
                ((SolidColorBrush)this.Resources["BTButtonTextBrush"]).Color = SystemColors.WindowTextColor;
                ((SolidColorBrush)this.Resources["BTDarkGreenBackgroundBrush"]).Color = SystemColors.WindowColor;
                ((SolidColorBrush)this.Resources["BTGreyTextBrush"]).Color = SystemColors.WindowTextColor;
                ((SolidColorBrush)this.Resources["BTGreyButtonBrush"]).Color = SystemColors.WindowTextColor;
                Application.Current.Resources["BTAlmostBlack"] = SystemColors.ControlTextColor;
                Application.Current.Resources["BTBackgroundBrushColorItem"] = SystemColors.ControlColor;
                Application.Current.Resources["BTBackgroundBrushColorItemTooltip"] = SystemColors.ControlColor;
                Application.Current.Resources["BTMouseOverGlyphColor"] = SystemColors.ControlColor;
                Application.Current.Resources["BTToolTipcBakcground"] = SystemColors.ControlTextColor;
                Application.Current.Resources["BTLEAudioBackgroundColor"] = SystemColors.WindowTextColor;
                Application.Current.Resources["BTLEWhite"] = SystemColors.WindowTextColor;
                Application.Current.Resources["BTBorderBrushGeneral"] = SystemColors.WindowTextColor;
                ((SolidColorBrush)this.Resources["BTWhiteBackgroundBrush"]).Color = SystemColors.ControlTextColor;
                // The text box border is thinner in high contrast (0.5) and goes back to 1 in the
                // else branch.
                tbxNameChange.BorderThickness = new System.Windows.Thickness(0.5, 0.5, 0.5, 0.5);
            }

            else
            {
                Application.Current.Resources["BTAlmostBlack"] = (Color)Application.Current.Resources["BTAlmostBlackBckp"];
                ((SolidColorBrush)this.Resources["BTDarkGreenBrush"]).Color = (Color)System.Windows.Application.Current.Resources["BTDark_Green"];
                ((SolidColorBrush)this.Resources["BTButtonTextBrush"]).Color = (Color)System.Windows.Application.Current.Resources["MWForeground_UnSelected_bkup"];
                ((SolidColorBrush)this.Resources["BTDarkGreenBackgroundBrush"]).Color = (Color)Application.Current.Resources["BTDark_Green"];
                ((SolidColorBrush)this.Resources["BTGreyTextBrush"]).Color = (Color)Application.Current.Resources["GrayStrong"];
                ((SolidColorBrush)this.Resources["BTGreyButtonBrush"]).Color = (Color)Application.Current.Resources["BTDark_Green"];
                Application.Current.Resources["BTRed"] = (Color)Application.Current.Resources["BTRedBckp"];
                Application.Current.Resources["BTBackgroundBrushColorItem"] = (Color)Application.Current.Resources["BTBackgroundBrushColorItem_bckp"];
                Application.Current.Resources["BTBackgroundBrushColorItemTooltip"] = (Color)Application.Current.Resources["BTBackgroundBrushColorItemTooltip_bckp"];
                Application.Current.Resources["BTMouseOverGlyphColor"] = (Color)Application.Current.Resources["BTMouseOverGlyphC"];
                Application.Current.Resources["BTToolTipcBakcground"] = (Color)Application.Current.Resources["BTToolTipcBakcground_bckp"];
                Application.Current.Resources["BTLEAudioBackgroundColor"] = (Color)Application.Current.Resources["BTLEAudioBackgroundColor_bckp"];
                Application.Current.Resources["BTLEWhite"] = (Color)Application.Current.Resources["BTLEWhite_bckp"];
                Application.Current.Resources["BTBorderBrushGeneral"] = (Color)Application.Current.Resources["BTBorderBrushGeneral_bckp"];
                ((SolidColorBrush)this.Resources["BTWhiteBackgroundBrush"]).Color = (Color)System.Windows.Application.Current.Resources["BTButtonForeground"];
                tbxNameChange.BorderThickness = new System.Windows.Thickness(1, 1, 1, 1);
            }
        }

        /// <summary>
        /// Without high contrast the edit icon brush takes BTAlmostBlack on hover. That application
        /// resource is itself overwritten by setHighContrast.
        /// </summary>
        private void btnEdit_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // In high contrast, hover uses the system highlight-text color and leaving returns to
            // the control-text color. Without high contrast, entering and leaving set the same
            // color.
            if (_isHighContrast == false)
            {
                ((SolidColorBrush)this.Resources["BTBlackBrush_Edit"]).Color = (Color)System.Windows.Application.Current.Resources["BTAlmostBlack"];
            }
            else
            {
                ((SolidColorBrush)this.Resources["BTBlackBrush_Edit"]).Color = SystemColors.HighlightTextColor;
            }
        }

        /// <summary>
        /// Undoes btnEdit_MouseEnter's color in high contrast. Without it, the color is set again
        /// to the one used on hover.
        /// </summary>
        private void btnEdit_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (_isHighContrast == false)
            {
                ((SolidColorBrush)this.Resources["BTBlackBrush_Edit"]).Color = (Color)System.Windows.Application.Current.Resources["BTAlmostBlack"];
            }
            else
            {
                ((SolidColorBrush)this.Resources["BTBlackBrush_Edit"]).Color = SystemColors.ControlTextColor;
            }
        }

        /// <summary>
        /// Same hover scheme as the edit button, applied to the reset item's brush.
        /// </summary>
        private void btnReset_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (_isHighContrast == false)
            {
                ((SolidColorBrush)this.Resources["BTBlackBrush_Reset"]).Color = (Color)System.Windows.Application.Current.Resources["BTAlmostBlack"];
            }
            else
            {
                ((SolidColorBrush)this.Resources["BTBlackBrush_Reset"]).Color = SystemColors.HighlightTextColor;
            }
        }

        /// <summary>
        /// Undoes btnReset_MouseEnter's color in high contrast, using the system control-text
        /// color.
        /// </summary>
        private void btnReset_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (_isHighContrast == false)
            {
                ((SolidColorBrush)this.Resources["BTBlackBrush_Reset"]).Color = (Color)System.Windows.Application.Current.Resources["BTAlmostBlack"];
            }
            else
            {
                ((SolidColorBrush)this.Resources["BTBlackBrush_Reset"]).Color = SystemColors.ControlTextColor;
            }
        }

        /// <summary>
        /// Window.GetWindow is non-null only once the control is in a window. The width is then
        /// recomputed whenever that window is resized.
        /// </summary>
        private void BTItem_Loaded(object sender, RoutedEventArgs e)
        {
            var hostWindow = Window.GetWindow(this);
            if (hostWindow != null)
            {
                hostWindow.SizeChanged += OnHostWindowSizeChanged;
            }
        }

        /// <summary>
        /// Nothing is recomputed while the row is not in edit mode. BtnEdit_Click sizes the box
        /// afresh each time editing starts.
        /// </summary>
        private void OnHostWindowSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Only adjust width if the edit fields are currently visible
            if (tbxNameChange.Visibility == Visibility.Visible)
            {
                double calcWidth = CalculateEditWidth();
                tbxNameChangeBox.Width = calcWidth;
                tbxNameChange.Width = calcWidth;
            }
        }

        private double CalculateEditWidth()
        {
            // 24 is subtracted from the control's width, and any width of 24 or less gives 0,
            // including before layout when ActualWidth is still 0.
            double usableWidth = this.ActualWidth - 24;
            if (usableWidth <= 0) return 0;
            
            // Use 95% of the available width for the text box to provide clean trailing space
            double calculatedWidth = ((0.9411764705882353 * usableWidth) - 100) * 0.95;
            return Math.Max(0, calculatedWidth);
        }

        /** data of one Bluetooth device shown by this item */
        public class BTInfo
        {
            /// <summary>
            /// Class string passed to updateType to pick the icon and _device_class.
            /// </summary>
            public string classStr;
            public string deviceClass;
            /// <summary>
            /// Copied to dev_address and sent with the rename and reset events.
            /// </summary>
            public ulong Address;
            public string MinorClass;
            public string MajorClass;
            /// <summary>
            /// LeftBud and RightBud together select the left/right connection display. RightBud
            /// alone selects the single check and the left/right connection text in ToString.
            /// </summary>
            public bool LeftBud;
            public bool RightBud;
            public string MasterDevice;
            public string type;
            /// <summary>
            /// Per-side connection flags. Either one, or Connected, makes the row show as
            /// connected.
            /// </summary>
            public bool connected_left;
            public bool connected_right;
            /// <summary>
            /// Battery values are percentage strings parsed as integers for the icon bands. The
            /// constructor may move a side value into Battery and null the side.
            /// </summary>
            public string Battery;
            public string BatteryLeft;
            public string BatteryRight;
            /// <summary>
            /// Compared against "Good", "Moderate" and "Poor". Any non-null value turns the quality
            /// line on.
            /// </summary>
            public string AudioQuality;
            /// <summary>
            /// Text for the LE panel, which is hidden when this is null or empty.
            /// </summary>
            public string LeAppearance;
            public string ContainerID;
            public int DriverNumber;
            public string BTName { get; set; }
            public bool Connected { get; set; }
            /// <summary>
            /// Non-null marks a renamed device and holds the name that reset restores.
            /// confirmTextChange sets it.
            /// </summary>
            public string OldBTName { get; set; }
            public string ID { get; set; }
        }

        /** device types shown by the item icon */
        public enum BTDeviceType
        {
            /// <summary>
            /// Each member has an explicit number, so casting to or from int always gives the same
            /// pairs.
            /// </summary>
            Unknown = 0,
            Audio = 1,
            Display = 2,
            Phone = 3,
            Keyboard = 4,
            Headset = 5,
            Mouse = 6,
            Laptop = 7,
            MouseLE = 8,
            KeyboardLE = 9,
            Printer = 10,
            Earbuds = 11,
            Speaker = 12,
            TV = 13
        }
    }
}
