using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ControlLibrary.Popups
{
    /// <summary>
    /// Окно ожидания на время долгой операции.
    /// </summary>
    public static class ProgressBarDialog
    {
        private static Window window;

        public static void Show()
        {
            if (window != null)
                return;
            window = PopupDialog.CreateWindow("Подождите...", new ProgressBar { IsIndeterminate = true, Width = 300, Height = 20, Margin = new Thickness(10) });
            window.WindowStyle = WindowStyle.ToolWindow;
            window.Show();
            Mouse.OverrideCursor = Cursors.Wait;
        }

        public static void Hide()
        {
            if (window == null)
                return;
            window.Close();
            window = null;
            Mouse.OverrideCursor = null;
        }
    }
}
