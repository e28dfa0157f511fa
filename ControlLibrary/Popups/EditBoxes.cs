using System.Windows;
using System.Windows.Controls;

namespace ControlLibrary.Popups.EditBoxes
{
    /// <summary>
    /// Поле ввода текста с кнопками "ОК" и "Отмена".
    /// </summary>
    public class EditBoxView : UserControl
    {
        public EditBoxView()
        {
            TextBox = new TextBox { MinWidth = 250, Margin = new Thickness(5) };
            OkButton = new Button { Content = "ОК", IsDefault = true, Width = 80, Margin = new Thickness(5) };
            CancelButton = new Button { Content = "Отмена", IsCancel = true, Width = 80, Margin = new Thickness(5) };
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(OkButton);
            buttons.Children.Add(CancelButton);
            StackPanel panel = new StackPanel();
            panel.Children.Add(TextBox);
            panel.Children.Add(buttons);
            Content = panel;
        }

        public TextBox TextBox { get; private set; }

        public Button OkButton { get; private set; }

        public Button CancelButton { get; private set; }
    }

    public static class EditBoxBase<TView> where TView : EditBoxView, new()
    {
        /// <summary>
        /// Спрашивает текст; null, если пользователь отказался.
        /// </summary>
        public static string ShowWithTitle(string title)
        {
            TView view = new TView();
            Window window = PopupDialog.CreateWindow(title, view);
            view.OkButton.Click += (s, e) => window.DialogResult = true;
            view.Loaded += (s, e) => view.TextBox.Focus();
            return window.ShowDialog() == true ? view.TextBox.Text : null;
        }
    }
}
