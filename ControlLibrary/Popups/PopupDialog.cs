using System;
using System.Windows;
using Utilities.MVVM;

namespace ControlLibrary.Popups
{
    /// <summary>
    /// Модальное окно с содержимым рабочей области; закрывается, когда рабочая область просит закрыться.
    /// </summary>
    public static class PopupDialog
    {
        public static void Show(IMultiViewWorkspace workspace)
        {
            Window window = CreateWindow(workspace.DisplayName, workspace.Content);
            EventHandler close = (s, e) => window.Close();
            workspace.RequestClose += close;
            window.ShowDialog();
            workspace.RequestClose -= close;
            window.Content = null;
        }

        internal static Window CreateWindow(string title, object content)
        {
            Window window = new Window
            {
                Title = title,
                Content = content,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ShowInTaskbar = false
            };
            if (Application.Current != null && Application.Current.MainWindow != null && Application.Current.MainWindow.IsVisible)
                window.Owner = Application.Current.MainWindow;
            else
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            return window;
        }
    }
}
