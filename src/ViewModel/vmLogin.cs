/*
 * View model for the login window, bound to a view as its DataContext. The second constructor
 * seeds the login and sets the user system and window title. LoginCommand is enabled only when
 * both fields are filled. When run, it looks up users by login and user system, requires exactly
 * one match with an equal password, raises LoginSucceed with that user and then closes the
 * workspace through CloseCommand. Every failure stops with a message box and leaves the window
 * open.
 */
using System;
using System.Collections.Generic;
using Utilities.MVVM;
using MethodicCreationLib.View;
using DataAccess.Managers;
using DataAccess.Entities;
using DataAccess.Enums;

namespace MethodicCreationLib.ViewModel
{
    public class vmLogin : WorkspaceViewModel
    {
        #region Fields (4)

        /// <summary>
        /// Defaults to Publication; only the second constructor replaces it, and it also chooses
        /// the title.
        /// </summary>
        private DataAccess.Enums.E_UserSystem userSystem = DataAccess.Enums.E_UserSystem.Publication;
        

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        public vmLogin()
        {
            try
            {
                viewLogin view = new viewLogin();
                view.DataContext = this;
            }
            catch (Exception ex)
            {
                new CommonLib.UnknownException(ex);
            }
        }

        /// <summary>
        /// Binds the given view to this instance. Methodics gets the development title; every other
        /// user system gets the publication title.
        /// </summary>
        public vmLogin(viewLogin view, DataAccess.Enums.E_UserSystem userSystem, String lastUsedLogin)
        {
            try
            {
                // Pre-fills the login box with the login from the previous session; the password
                // stays empty, so LoginCommand starts out disabled.
                login = lastUsedLogin;
                view.DataContext = this;
                this.userSystem = userSystem;
                if(userSystem == DataAccess.Enums.E_UserSystem.Methodics)
                    displayName = "Разработка методик";
                else
                    displayName = "Публикация методик";
            }
            catch (Exception ex)
            {
                new CommonLib.UnknownException(ex);
            }
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// The getter reads the local field that the constructors set, while the setter writes to
        /// the base class property and not to that field.
        /// </summary>
        public string DisplayName
        {
            get { return displayName; }
            protected set { base.DisplayName = value; }
        }

        /// <summary>
        /// Имя для входа
        /// </summary>
        public string Login
        {
            get { return login; }
            set { login = value; }
        }

        /// <summary>
        /// Пароль для входа
        /// </summary>
        public string Password
        {
            get { return password; }
            set { password = value; }
        }
        #endregion Properties

        /// <summary>
        /// Обработчик события входа
        /// </summary>
        public event EventHandler<LoginSucceedEventArgs> LoginSucceed;

        #region Login
        /// <summary>
        /// Gets the LoginCommand.
        /// </summary>
        public ObjectRelayCommand LoginCommand
        {
            // Builds a new command object on each read, pairing the execute handler with the
            // non-empty-fields predicate.
            get { return new ObjectRelayCommand(OnLoginExecute, OnLoginCanExecute); }
        }

        protected void OnLoginExecute(object obj)
        {
            try
            {
                IList<User> users = null;
                try
                {
                    // Matches on both login and user system, so the same login under another user
                    // system is not found here.
                    users =
                       User.Find(o => login.Equals(o.Login) && o.UserSystem == (int)userSystem);
                }
                catch (Exception ex)
                {
                    // After a database error, users stays null, so the not-found message below is
                    // also shown and the method returns.
                    System.Windows.MessageBox.Show(String.Format("Произошла ошибка при подключении к базе данных: {0}", ex.Message));
                }

                if (users == null || users.Count == 0)
                {
                    System.Windows.MessageBox.Show("Пользователя с таким именем не найдено. Проверьте правильность введённых данных.", "Вход не возможен");
                    return;
                }

                // A duplicate login within one user system blocks the login instead of picking one
                // of the matches.
                if (users.Count > 1)
                {
                    System.Windows.MessageBox.Show("Найдено несколько пользователей с указанным именем. Ошибка в базе данных. Обратитесь к администратору.", "Вход не возможен");
                    return;
                }

                // An ordinal, case-sensitive comparison with the stored value; password cannot be
                // null here because the can-execute predicate needs it non-empty.
                if (!password.Equals(users[0].Password))
                {
                    System.Windows.MessageBox.Show("Введённый пароль неверен. Проверьте правильность введённых данных.", "Вход не возможен");
                    return;
                }

                // Subscribers receive the matched user before the window closes. With no
                // subscriber, the window still closes.
                if (LoginSucceed != null)
                    LoginSucceed(this, new LoginSucceedEventArgs(users[0]));

                CloseCommand.Execute(null);
            }
            catch (Exception ex)
            {
                new CommonLib.UnknownException(ex);
            }
        }

        protected bool OnLoginCanExecute(object obj)
        {
            // For example, login "admin" with an empty password gives false, and the command stays
            // disabled.
            return !(String.IsNullOrEmpty(login) || String.IsNullOrEmpty(password));
        }
        #endregion Login

        #region Fields (4)

        private string login;
        private string password;
        private string displayName;

        #endregion Fields
    }

    // The EventArgs-derived class that will contain the information to be 
    // passed each time the event is raised. Substitute any type that 
    // is suitable but does not create excess memory management overhead.
    public class LoginSucceedEventArgs : EventArgs
    {
        #region Fields

        /// <summary>
        /// Set once in the constructor; the class offers no way to change it afterwards.
        /// </summary>
        private User loginUser;

        #endregion Fields

        #region Properties

        public User LoginUser { get { return loginUser; } }

        #endregion Properties

        #region Constructors

        public LoginSucceedEventArgs(User user)
        {
            loginUser = user;
        }

        #endregion Constructors

    }
}
