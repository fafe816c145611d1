/*
 * Moves keyboard focus to the first element under a parent that can take it, searching the visual
 * tree depth first.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace UIUtils
{
    public class AccessibilityHelper
    {
        /// <summary>
        /// Each child is tested before its own children. The first UIElement that is focusable,
        /// enabled and visible is returned, and a child that fails is searched into. Returns null
        /// when nothing matches.
        /// </summary>
        private static IInputElement FindFirstFocusableChild(DependencyObject parent)
        {
            for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = System.Windows.Media.VisualTreeHelper.GetChild(parent, i);

                if (child is UIElement uiElem && uiElem.Focusable && uiElem.IsEnabled && uiElem.Visibility == Visibility.Visible)
                {
                    return uiElem;
                }

                var focusable = FindFirstFocusableChild(child);

                if (focusable != null)
                {
                    return focusable;
                }
            }

            return null;
        }

        public static void FocusFirstFocusableChild(DependencyObject parent)
        {
            // Queued at Input priority so the search runs after pending layout and render work,
            // once the visual tree of newly shown content exists.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                var focusableElement = FindFirstFocusableChild(parent);

                if (focusableElement != null)
                {
                    Keyboard.Focus(focusableElement);
                }
            }), DispatcherPriority.Input);
        }
    }
}
