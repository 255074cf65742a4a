/*
 * Code-behind for the resource dictionary that supplies a custom window chrome. The template's
 * title bar, icon, caption buttons and resize borders route here. Each handler resolves the Window
 * the element is templated into and acts on it. Resizing and the system menu are delegated to the
 * Win32 window through WM_SYSCOMMAND messages sent with SendMessage.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;

namespace dorreDor.Forms.Styles.CustomizedWindow
{
    public partial class WindowStyle : ResourceDictionary
    {
        #region Interface

        /// <summary>
        /// Each value is added to SC_SIZE to pick the edge or corner being dragged, so SouthEast
        /// (8) sends 0xF008.
        /// </summary>
        public enum SizingAction
        {
            North = 0x0003,
            South = 0x0006,
            East = 0x0002,
            West = 0x0001,
            NorthEast = 0x0005,
            NorthWest = 0x0004,
            SouthEast = 0x0008,
            SouthWest = 0x0007
        }

        #endregion

        #region Constants

        private const int WM_SYSCOMMAND = 0x0112;
        private const int SC_SIZE = 0xF000;
        private const int SC_KEYMENU = 0xF100;

        #endregion
        #region DLL_Area

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        #endregion

        #region Event handlers

        private void OnSizeSouth(object sender, MouseButtonEventArgs e)
        {
            OnSize(sender, SizingAction.South);
        }
        private void OnSizeNorth(object sender, MouseButtonEventArgs e)
        {
            OnSize(sender, SizingAction.North);
        }
        private void OnSizeEast(object sender, MouseButtonEventArgs e)
        {
            OnSize(sender, SizingAction.East);
        }
        private void OnSizeWest(object sender, MouseButtonEventArgs e)
        {
            OnSize(sender, SizingAction.West);
        }
        private void OnSizeNorthWest(object sender, MouseButtonEventArgs e)
        {
            OnSize(sender, SizingAction.NorthWest);
        }
        private void OnSizeNorthEast(object sender, MouseButtonEventArgs e)
        {
            OnSize(sender, SizingAction.NorthEast);
        }
        private void OnSizeSouthEast(object sender, MouseButtonEventArgs e)
        {
            OnSize(sender, SizingAction.SouthEast);
        }
        private void OnSizeSouthWest(object sender, MouseButtonEventArgs e)
        {
            OnSize(sender, SizingAction.SouthWest);
        }
        /// <summary>
        /// Only a left-button press on a window in the Normal state starts sizing, so maximized or
        /// minimized windows ignore the borders.
        /// </summary>
        private void OnSize(object sender, SizingAction action)
        {
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                sender.ForWindowFromTemplate(
                    w =>
                    {
                        if (w.WindowState == WindowState.Normal) DragSize(w.GetWindowHandle(), action);
                    });
            }
        }
        private void IconMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A double click on the icon closes the window. A single click sends SC_KEYMENU with
            // the space character (32), which opens the window's system menu.
            if (e.ClickCount > 1)
            {
               sender.ForWindowFromTemplate(w => w.Close());
            }
            else
            {
                sender.ForWindowFromTemplate(w => SendMessage(w.GetWindowHandle(), WM_SYSCOMMAND, (IntPtr)SC_KEYMENU, (IntPtr)32));
            }
        }
        private void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            sender.ForWindowFromTemplate(w => w.Close());
        }
        private void MinButtonClick(object sender, RoutedEventArgs e)
        {
            sender.ForWindowFromTemplate(w => w.WindowState = WindowState.Minimized);
        }
        private void MaxButtonClick(object sender, RoutedEventArgs e)
        {
            sender.ForWindowFromTemplate(w => w.WindowState = w.WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized);
        }
        /// <summary>
        /// A double click toggles maximize. Otherwise DragMove moves the window while the button
        /// stays down.
        /// </summary>
        private void TitleBarMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount > 1)
            {
                MaxButtonClick(sender, e);
            }
            else if (e.LeftButton == MouseButtonState.Pressed)
            {
                sender.ForWindowFromTemplate(w => w.DragMove());
            }
        }
        /// <summary>
        /// Dragging a maximized title bar restores the window and keeps the cursor at the same
        /// relative spot across the bar. With x0 = 40, a maximized width of 1920 gives a span of
        /// 1840, a restored width of 800 gives 720, and a cursor at 1000 gives Left = 960 × (1 −
        /// 720/1840) ≈ 584. Math.Max keeps each span at least 40, so the ratio never divides by
        /// zero.
        /// </summary>
        private void TitleBarMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                sender.ForWindowFromTemplate(
                    w =>
                    {
                        if (w.WindowState == WindowState.Maximized)
                        {
                            // BeginInit and EndInit wrap the state, position and size changes so
                            // they are applied together before DragMove takes over.
                            w.BeginInit();
                            double x0 = 40;
                            var x1 = e.MouseDevice.GetPosition(w).X;
                            var maximizedSpan = Math.Max(w.ActualWidth - 2 * x0, x0);
                            w.WindowState = WindowState.Normal;
                            var normalSpan = Math.Max(w.ActualWidth - 2 * x0, x0);
                            w.Left = (x1 - x0) * (1 - normalSpan / maximizedSpan);
                            w.Top = -7;
                            w.EndInit();
                            w.DragMove();
                        }
                    });
            }
        }

        #endregion

        #region Private methods

        private void DragSize(IntPtr handle, SizingAction sizingAction)
        {
            // SendMessage is synchronous, so this returns only after the system sizing loop
            // started by SC_SIZE plus the edge code has ended.
            SendMessage(handle, WM_SYSCOMMAND, (IntPtr)(SC_SIZE + (int)sizingAction), IntPtr.Zero);
            SendMessage(handle, 0x0202, IntPtr.Zero, IntPtr.Zero);
        }

        #endregion
    }
}
