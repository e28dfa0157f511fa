using System.Windows;
using System.Windows.Controls;
using FunctionsManager.Menu;

namespace ControlLibrary.RibbonControls
{
    /// <summary>
    /// Лента из меню пользователя: группа - рамка, подгруппа - столбец кнопок, пункт - кнопка его команды.
    /// </summary>
    public class SourceRibbon : ContentControl
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(
            "Source", typeof(UserMenu), typeof(SourceRibbon), new PropertyMetadata(null, (d, e) => ((SourceRibbon)d).Build()));

        public UserMenu Source
        {
            get { return (UserMenu)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        private void Build()
        {
            StackPanel ribbon = new StackPanel { Orientation = Orientation.Horizontal };
            if (Source != null)
            {
                foreach (UserMenuGroup group in Source.Groups)
                {
                    StackPanel subGroups = new StackPanel { Orientation = Orientation.Horizontal };
                    foreach (UserMenuSubGroup subGroup in group.SubGroups)
                    {
                        StackPanel items = new StackPanel { Margin = new Thickness(2) };
                        foreach (IUserMenuItem item in subGroup.Items)
                            items.Children.Add(new Button { Content = item.Caption, Command = item.Command, CommandParameter = item, Margin = new Thickness(2), Padding = new Thickness(6, 2, 6, 2) });
                        subGroups.Children.Add(items);
                    }
                    ribbon.Children.Add(new GroupBox { Header = group.Caption, Content = subGroups, Margin = new Thickness(2) });
                }
            }
            Content = ribbon;
        }
    }
}
