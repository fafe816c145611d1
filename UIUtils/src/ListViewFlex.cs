/*
 * Makes the auto-width columns of a ListView's GridView share the width that the fixed columns and
 * the vertical scroll bar leave free. Setting the attached Stretch value runs the coerce callback,
 * which hooks Loaded and SizeChanged handlers when the value is true, and both handlers end in
 * SetColumnWidths. The column widths first seen are cached in the ListView's Tag, so later resizes
 * can still tell stretched columns from fixed ones.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace UIUtils
{
    public class ListViewFlex : DependencyObject
    {
        public static readonly DependencyProperty StretchProperty =
            DependencyProperty.RegisterAttached("Stretch", typeof(bool), typeof(ListViewFlex), new UIPropertyMetadata(true, null, OnCoerceStretch));

        public static bool GetStretch(DependencyObject obj)
        {
            return (bool)obj.GetValue(StretchProperty);
        }
        public static void SetStretch(DependencyObject obj, bool value)
        {
            obj.SetValue(StretchProperty, value);
        }

        public static object OnCoerceStretch(DependencyObject source, object value)
        {
            ListView listView = source as ListView;
            if (!(source is ListView))
                throw new ArgumentException("This property may only be used on a ListView element");

            // Unhooking first keeps repeated coercions from attaching the handlers twice, and
            // leaves them detached when the value is false.
            listView.Loaded -= ListView_Loaded;
            listView.SizeChanged -= ListView_SizeChanged;
            if ((bool)value)
            {
                listView.Loaded += ListView_Loaded;
                listView.SizeChanged += ListView_SizeChanged;
            }

            return value;
        }

        private static void ListView_SizeChanged(object sender, SizeChangedEventArgs e)
        {            
            ListView listView = sender as ListView;

            // Resizes before the first load are ignored, and Loaded does the first sizing.
            if (listView.IsLoaded)
            {
                SetColumnWidths(listView);
            }            
        }

        static void ListView_Loaded(object sender, RoutedEventArgs e)
        {
            ListView listView = sender as ListView;

            ScrollViewer scv = Utils.FindChild<ScrollViewer>(listView);

            if (scv != null)
            {
                // Turning off horizontal scrolling keeps the columns within the ListView's width
                // instead of letting them scroll past it.
                scv.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
            }

            SetColumnWidths(listView);         
        }

        static void SetColumnWidths(ListView listView)
        {
            GridView gridView = listView.View as GridView;
            double availableSpace = 0.0;
            int countNaN = 0;

            
            // Tag is filled only once, so the first widths seen, with NaN marking auto-sized
            // columns, stay the reference even after stretched columns get real widths.
            if (listView.Tag == null)
            {
                double[] newTag = new double[gridView.Columns.Count];
                int i = 0;

                foreach (GridViewColumn column in gridView.Columns)
                {
                    newTag[i] = column.Width;
                    i++;
                }
                listView.Tag = newTag;
            }

            double[] columns = listView.Tag as double[];

            for (int i = 0; i < columns.Length; i++)
            {
                // NaN fails this comparison and falls to the else branch, so each auto column is
                // counted rather than summed.
                if (columns[i] < double.PositiveInfinity)
                {
                    availableSpace += columns[i];
                }                    
                else
                {
                    countNaN += 1;
                }
            }


            if (countNaN == 0)
            {
                return;
            }

            double vertScrollBarWidth = SystemParameters.VerticalScrollBarWidth;
            // With a width of 500, fixed columns of 100 and 150, and a scroll bar of 17, this
            // gives 233, which is split into 116.5 for each of two NaN columns.
            double actualSpace = listView.ActualWidth - availableSpace - vertScrollBarWidth;

            int j = 0;

            foreach (GridViewColumn column in gridView.Columns)
            {
                if (Double.IsNaN(columns[j]))
                {
                    column.Width = actualSpace / countNaN;
                }
                j++;
            }
        }
    }
}
