/*
 * Sets a Brush property on an element from an application resource, named by two attached string
 * properties: ColorKey gives the resource key and TargetProperty the CLR property name. Each
 * change records its value in a weak table and then tries to apply, so the two can be set in
 * either order; the brush is applied once both are known. The lookup runs only on these changes,
 * so later edits to the resource are not picked up.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;

namespace UIUtils
{
    public class DynamicResourcesHelper : DependencyObject
    {
        /// <summary>
        /// Static weak tables keyed by element do not keep the elements alive, so entries go away
        /// once an element is collected.
        /// </summary>
        private static readonly ConditionalWeakTable<DependencyObject, string> _colorKeys = new ConditionalWeakTable<DependencyObject, string>();
        private static readonly ConditionalWeakTable<DependencyObject, string> _targetProps = new ConditionalWeakTable<DependencyObject, string>();

        public static readonly DependencyProperty ColorKey =
            DependencyProperty.RegisterAttached("ColorKey", typeof(string),
                typeof(DynamicResourcesHelper),
                new PropertyMetadata(null, OnColorKeyChanged));

        public static readonly DependencyProperty TargetProperty =
            DependencyProperty.RegisterAttached("TargetProperty", typeof(string),
                typeof(DynamicResourcesHelper),
                new PropertyMetadata(null, OnTargetPropertyChanged));

        public static string GetColorKey(DependencyObject obj)
        {
            return (string)obj.GetValue(ColorKey);
        }
        public static void SetColorKey(DependencyObject obj, string value)
        {
            obj.SetValue(ColorKey, value);
        }

        public static string GetTargetProperty(DependencyObject obj)
        {
            return (string)obj.GetValue(TargetProperty);
        }
        public static void SetTargetProperty(DependencyObject obj, string value)
        {
            obj.SetValue(TargetProperty, value);
        }

        private static void OnColorKeyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A null new value stores nothing, so the previous key stays and is applied again.
            if (e.NewValue is string key)
            {
                _colorKeys.AddOrUpdate(d, key);
            }

            ApplyBrushIfReady(d);
        }

        private static void OnTargetPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is string prop)
            {
                _targetProps.AddOrUpdate(d, prop);
            }

            ApplyBrushIfReady(d);
        }

        /// <summary>
        /// Does nothing unless everything lines up. With ColorKey "AccentBrush" and TargetProperty
        /// "Background" on a Border, a SolidColorBrush under that key becomes Border.Background. A
        /// missing key, any other brush type, or a property that is not Brush-typed leaves the
        /// element unchanged.
        /// </summary>
        private static void ApplyBrushIfReady(DependencyObject d)
        {
            if (!_colorKeys.TryGetValue(d, out var colorKey) ||
                !_targetProps.TryGetValue(d, out var propertyName))
            {
                return;
            }

            if (Application.Current.Resources[colorKey] is SolidColorBrush brush)
            {
                var prop = d.GetType().GetProperty(propertyName);

                if (prop != null && typeof(Brush).IsAssignableFrom(prop.PropertyType))
                {
                    prop.SetValue(d, brush);
                }
            }
        }
    }
}
