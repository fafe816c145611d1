using System;
using System.Windows;
using System.Windows.Controls;

namespace UIUtils
{
    public class DataGridFlex : DependencyObject
    {
        /// <summary>
        /// The default is true, and the coerce callback does the wiring. It runs whenever a value
        /// is set or coerced, and the handlers are wired only while the value is true.
        /// </summary>
        public static readonly DependencyProperty StretchProperty = DependencyProperty.RegisterAttached(
            "Stretch",
            typeof(bool),
            typeof(DataGridFlex),
            new UIPropertyMetadata(true, null, OnCoerceStretch));

        public static bool GetStretch(DependencyObject obj)
        {
            return (bool)obj.GetValue(StretchProperty);
        }

        public static void SetStretch(DependencyObject obj, bool value)
        {
            obj.SetValue(StretchProperty, value);
        }

        /// <summary>
        /// Throws for anything that is not a DataGrid.
        /// </summary>
        public static object OnCoerceStretch(DependencyObject source, object value)
        {
            var dataGrid = source as DataGrid;

            if (source is not DataGrid)
            {
                throw new ArgumentException("This property may only be used on a DataGridFlex element");
            }

            dataGrid.Loaded -= DataGrid_Loaded;
            dataGrid.SizeChanged -= DataGrid_SizeChanged;
            if ((bool)value)
            {
                dataGrid.Loaded += DataGrid_Loaded;
                dataGrid.SizeChanged += DataGrid_SizeChanged;
            }
            return value;
        }

        private static void DataGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var dataGrid = sender as DataGrid;

            if (dataGrid.IsLoaded)
            {
                SetColumnWidths(dataGrid);
            }
        }

        private static void DataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            var dataGrid = sender as DataGrid;

            // Disable the horizontal scrollbar on the datagrid (so we can have asterisk-width columns, etc.)
            var scrollViewer = Utils.FindChild<ScrollViewer>(dataGrid);

            if (scrollViewer != null)
            {
                scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
            }

            SetColumnWidths(dataGrid);
        }

        /// <summary>
        /// Columns that have a MaxWidth reserve that amount, and the remainder is split evenly. For
        /// example, a width of 600 with one MaxWidth of 100 and two other columns gives 250 each.
        /// </summary>
        private static void SetColumnWidths(DataGrid dataGrid)
        {
            double totalWidthUsed = 0.0;
            int starColumnCount = 0;

            // First calculate the space used by any columns with MaxWidth set.
            foreach (DataGridColumn column in dataGrid.Columns)
            {
                if (column.MaxWidth < Double.PositiveInfinity)
                    totalWidthUsed += column.MaxWidth;
                else
                    starColumnCount += 1;
            }

            // If there are no star columns, we're done.
            if (0 == starColumnCount)
            {
                return;
            }

            // Set the column widths
            foreach (DataGridColumn column in dataGrid.Columns)
            {
                column.Width = new DataGridLength((dataGrid.ActualWidth - totalWidthUsed) / ((double)starColumnCount));
            }
        }
    }
}
