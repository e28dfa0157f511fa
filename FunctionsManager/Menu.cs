/*
 * Holds the user menu as a three-level tree: groups contain subgroups, subgroups contain items,
 * and each item exposes a caption and a command. Each list is created once and exposed directly,
 * so callers fill the menu with Add or AddRange and never replace a list. UserMenuItem also keeps
 * the MenuFunction it stands for, while its Command starts unset.
 */
using System.Collections.Generic;
using System.Windows.Input;
using FunctionsManager.Functions;

namespace FunctionsManager.Menu
{
    /// <summary>
    /// Меню пользователя: группы, в них подгруппы, в них пункты.
    /// </summary>
    public class UserMenu
    {
        private readonly List<UserMenuGroup> groups = new List<UserMenuGroup>();

        public List<UserMenuGroup> Groups { get { return groups; } }
    }

    public class UserMenuGroup
    {
        private readonly List<UserMenuSubGroup> subGroups = new List<UserMenuSubGroup>();

        public UserMenuGroup(string caption)
        {
            Caption = caption;
        }

        public string Caption { get; private set; }

        public List<UserMenuSubGroup> SubGroups { get { return subGroups; } }
    }

    public class UserMenuSubGroup
    {
        private readonly List<IUserMenuItem> items = new List<IUserMenuItem>();

        public UserMenuSubGroup(string caption)
        {
            Caption = caption;
        }

        public string Caption { get; private set; }

        public List<IUserMenuItem> Items { get { return items; } }
    }

    public interface IUserMenuItem
    {
        string Caption { get; }

        ICommand Command { get; }
    }

    public class UserMenuItem : IUserMenuItem
    {
        public UserMenuItem(string caption, MenuFunction menuFunction)
        {
            Caption = caption;
            MenuFunction = menuFunction;
        }

        public string Caption { get; private set; }

        public MenuFunction MenuFunction { get; private set; }

        /// <summary>
        /// Null after construction, because the constructor does not derive a command from
        /// MenuFunction; it stays null until some caller assigns it.
        /// </summary>
        public ICommand Command { get; set; }
    }
}
