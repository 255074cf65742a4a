/*
 * Extension helpers that find the Window owning a visual element and get that window's native
 * handle. WindowStyle's template handlers use them to act on the window they are drawn in.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace dorreDor.Forms.Styles.CustomizedWindow
{
    internal static class LocalExtensions
    {
        /// <summary>
        /// Starts from the parent, so the element itself is never tested. Nothing happens when the
        /// argument is not a DependencyObject or no Window is above it.
        /// </summary>
        public static void ForWindowFromChild(this object childDependencyObject, Action<Window> action)
        {
            var dependencyObject = childDependencyObject as DependencyObject;
            while (dependencyObject != null)
            {
                dependencyObject = VisualTreeHelper.GetParent(dependencyObject);
                if (dependencyObject is Window)
                {
                    action(dependencyObject as Window);
                    break;
                }
            }
        }
        public static void ForWindowFromTemplate(this object templateFrameworkElement, Action<Window> action)
        {
            // Throws InvalidCastException for a non-FrameworkElement. It finds the window only
            // when the element belongs directly to the window's own template.
            Window window = ((FrameworkElement)templateFrameworkElement).TemplatedParent as Window;
            if (window != null) action(window);
        }
        public static IntPtr GetWindowHandle(this Window window)
        {
            WindowInteropHelper helper = new WindowInteropHelper(window);
            // The handle is zero until the window's native source has been created.
            return helper.Handle;
        }
    }
}
