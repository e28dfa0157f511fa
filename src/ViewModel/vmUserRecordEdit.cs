/*
 * Base view model for editing a User record, adding password confirmation and a login uniqueness
 * check on top of the generic record editor. Initialize seeds the confirmation from the stored
 * password and rebinds the view. PasswordConfirm and Password keep PasswordConfirmOk up to date.
 * Saving stamps the chosen user system on the record and saves only if no other user in that
 * system has the same login. If InitializeUserSystem was never called, the field keeps its default
 * of zero, and that value is stored.
 */
using System;
using System.Windows;
using Utilities.MVVM;
using MethodicCreationLib.BaseViewModels;
using MethodicCreationLib.View;
using DataAccess.Entities;
using Utilities;
using DataAccess.Enums;

namespace MethodicCreationLib.ViewModel
{
    public class vmUserRecordEdit<T> : vmEditRecordBase<User, T>
        where T : FrameworkElement, new()
    {
        private E_UserSystem _userSystem;
        private string _passwordConfirm;

        public vmUserRecordEdit()
            : base()
        {
        }

        public void InitializeUserSystem(E_UserSystem userSystem)
        {
            _userSystem = userSystem;
        }

        public override void Initialize(User record, string recordName)
        {
            base.Initialize(record, recordName);
            // Seeding the confirmation with the stored password lets an existing account be saved
            // without retyping it.
            _passwordConfirm = record.Password;
            // Resetting to null first makes WPF re-evaluate every binding, since assigning the
            // same DataContext again raises no change.
            Content.DataContext = null;
            Content.DataContext = this;
        }

        protected override bool OnSaveCanExecute(object obj)
        {
            // Example: password "abc" with confirmation "abc" enables saving, and changing the
            // password to "abcd" disables it until the confirmation matches.
            return record != null && !string.IsNullOrEmpty(record.Login) &&
                !string.IsNullOrEmpty(record.Password) && record.Password.Equals(_passwordConfirm);
        }

        protected override void OnSaveExecute(object obj)
        {
            record.UserSystem = (int) _userSystem;

            // Excluding the record's own Id lets an existing user be saved under its unchanged
            // login. The check uses the user system just set, so equal logins in different systems
            // are allowed.
            if (User.Exists(o => o.Login.Equals(record.Login) && o.UserSystem == record.UserSystem && !o.Id.Equals(record.Id)))
            {
                MessageBox.Show("Учётная запись с заданным именем пользователя уже существует. Задайте другое имя пользователя.", "Внимание", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            else
                base.OnSaveExecute(obj);
        }

        #region FIELDS

        public string PasswordConfirm
        {
            get { return _passwordConfirm; }
            set
            {
                _passwordConfirm = value;
                OnPropertyChanged("PasswordConfirm");
                // PasswordConfirmOk is computed, so each input that feeds it also raises its
                // change.
                OnPropertyChanged("PasswordConfirmOk");
            }
        }

        public string Password
        {
            get
            {
                if (record == null) return "";
                return record.Password;
            }
            set
            {
                record.Password = value;
                OnPropertyChanged("Password");
                OnPropertyChanged("PasswordConfirmOk");
            }
        }

        public bool PasswordConfirmOk
        {
            get
            {
                if (record == null || string.IsNullOrEmpty(record.Password))
                    return false;
                return record.Password.Equals(_passwordConfirm);
            }
        }

        #endregion
    }
}
