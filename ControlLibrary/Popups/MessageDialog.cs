using System;
using System.Windows;
using System.Windows.Controls;

namespace ControlLibrary.Popups.MessageBox
{
    [Flags]
    public enum MessageDialogButton
    {
        YesTo = 1,
        YesToAll = 2,
        NoTo = 4,
        NoToAll = 8
    }

    public enum MessageDialogResult
    {
        None,
        YesTo,
        YesToAll,
        NoTo,
        NoToAll
    }

    /// <summary>
    /// Сообщения и вопросы пользователю.
    /// </summary>
    public static class MessageDialog
    {
        public static bool AskQuestion(string text)
        {
            return System.Windows.MessageBox.Show(text, "Вопрос", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
        }

        /// <summary>
        /// Задаёт вопрос с заданными кнопками; None, если окно закрыто без ответа.
        /// </summary>
        public static MessageDialogResult AskQuestion(string text, MessageDialogButton buttons)
        {
            MessageDialogResult result = MessageDialogResult.None;
            StackPanel buttonPanel = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            StackPanel panel = new StackPanel { Margin = new Thickness(10), MaxWidth = 500 };
            panel.Children.Add(new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(5) });
            panel.Children.Add(buttonPanel);
            Window window = PopupDialog.CreateWindow("Вопрос", panel);
            AddButton(buttonPanel, window, buttons, MessageDialogButton.YesTo, MessageDialogResult.YesTo, "Да", r => result = r);
            AddButton(buttonPanel, window, buttons, MessageDialogButton.YesToAll, MessageDialogResult.YesToAll, "Да для всех", r => result = r);
            AddButton(buttonPanel, window, buttons, MessageDialogButton.NoTo, MessageDialogResult.NoTo, "Нет", r => result = r);
            AddButton(buttonPanel, window, buttons, MessageDialogButton.NoToAll, MessageDialogResult.NoToAll, "Нет для всех", r => result = r);
            window.ShowDialog();
            return result;
        }

        private static void AddButton(Panel panel, Window window, MessageDialogButton buttons, MessageDialogButton button,
            MessageDialogResult answer, string caption, Action<MessageDialogResult> answered)
        {
            if ((buttons & button) == 0)
                return;
            Button control = new Button { Content = caption, MinWidth = 80, Margin = new Thickness(5) };
            control.Click += (s, e) =>
            {
                answered(answer);
                window.Close();
            };
            panel.Children.Add(control);
        }

        public static void ShowInfo(string text, string caption = "Информация")
        {
            System.Windows.MessageBox.Show(text, caption, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public static void ShowWarning(string text, string caption = "Внимание")
        {
            System.Windows.MessageBox.Show(text, caption, MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        public static void ShowError(string text, string caption = "Ошибка")
        {
            System.Windows.MessageBox.Show(text, caption, MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
