/*
 * Edits application settings, mainly the database connection string, and applies them on save. The
 * constructor parses the stored connection string into ConnectionStringParams and hooks the
 * settings events, so any property change marks the form dirty and a settings save clears that
 * mark. Saving writes the edited connection string back as text, saves the settings and the
 * configuration, re-initializes the FTP exchanger and the display language from the saved values,
 * and then closes the workspace. Each step has its own try block, so a failure in one still lets
 * the later ones run. Cancelling reloads the stored values, dropping unsaved edits, and closes.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Windows;
using AmpliCommonControls.DbConnectionControls;
using CommonLib;
using Utilities.MVVM;
using MethodicCreationLib.View;
using System.Linq.Expressions;
using Utilities.FTPHelpers;
using ControlLibrary.SpecialControls;

namespace MethodicCreationLib.ViewModel
{
    public class vmSettingsEdit : MultiViewWorkspace<viewSettings>
    {
        #region FIELDS
        /// <summary>
        /// Dirty flag that gates the save command: it is set by any settings change or a new
        /// connection string, and cleared when the settings are saved.
        /// </summary>
        private bool _changes;
        private bool _passwordConfirmOk;

        #region Settings

        private DbConnectionString connectionStringParams;
        #endregion Settings

        private bool Changes
        {
            get { return _changes; }
            set { _changes = value; }
        }
        #endregion

        #region CONSTRUCTORS
        private readonly Configuration config;
        private ApplicationSettingsBase settings;

        public vmSettingsEdit(Configuration config, ApplicationSettingsBase settings)
        {
            this.config = config;
            this.settings = settings;

            DisplayName = "Настройки";

            // The setting is read with an as cast, so a value that is not a string reaches the
            // parser as null.
            connectionStringParams = new DbConnectionString(Settings.PropertyValues["DbConnectionString"].PropertyValue as string);

            Settings.PropertyChanged += new PropertyChangedEventHandler(Settings_PropertyChanged);
            Settings.SettingsSaving += new SettingsSavingEventHandler(Settings_SettingsSaving);
        }

        private void Settings_SettingsSaving(object sender, CancelEventArgs e)
        {
            Changes = false;
        }

        private void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Changes = true;
        }

        #endregion

        public ApplicationSettingsBase Settings
        {
            get { return settings; }
        }

        #region Settings

        public DbConnectionString ConnectionStringParams
        {
            get { return connectionStringParams; }
            set
            {
                // Only a different value is stored, and that raises the change notification and
                // marks the form dirty, which can enable saving.
                if (value!=connectionStringParams)
                {
                    connectionStringParams = value;
                    OnPropertyChanged<vmSettingsEdit>(o=>ConnectionStringParams);
                    Changes = true;
                }                
            }
        }
        #endregion Settings
        #region FIELDS

        /// <summary>
        /// Nothing in this class sets it, and saving stays disabled until it becomes true.
        /// </summary>
        public bool PasswordConfirmOk
        {
            get { return _passwordConfirmOk; }
            set { _passwordConfirmOk = value; }
        }
        #endregion

        #region COMMANDS
        public ObjectRelayCommand SaveCommand
        {
            get
            {
                return new ObjectRelayCommand(
                    OnSaveExecute,
                    OnSaveCanExecute);
            }
        }

        protected void OnSaveExecute(object obj)
        {

            try
            {
                // The edited object is turned back into text because the setting stores a string.
                // Save then raises SettingsSaving, which clears Changes.
                Settings.PropertyValues["DbConnectionString"].PropertyValue = ConnectionStringParams.ToString();

                Settings.Save();
            }
            catch (Exception e)
            {
                new UnknownException(e);
            }

            try
            {
                config.Save();
            }
            catch(Exception e)
            {
                new UnknownException(e);
            }
 
            try
            {
                string ipaddress =
                   (Settings.PropertyValues["FtpIpAddress"].PropertyValue as string);
                string portStr =
                   (Settings.PropertyValues["FtpPort"].PropertyValue as string);
                int port;
                // Example: FtpPort "21" re-initializes the exchanger on port 21, while an empty or
                // non-numeric value such as "ftp" skips the call.
                if (!String.IsNullOrEmpty(portStr) && int.TryParse(portStr, out port))
                {
                    FileExchanger.Initialize(ipaddress, port);
                }
            }
            catch (Exception e)
            {
                new UnknownException(e);
            }

            try
            {
                // This is an unboxing cast. If the stored value is not of the enum type, the cast
                // throws and is caught below, and the language stays unchanged.
                LocalizationControls.MainLanguage =
                    (E_VisibleLanguage)(Settings.PropertyValues["MainLanguage"].PropertyValue);
            }
            catch (Exception e)
            {
                new UnknownException(e);
            }


            // Runs even when steps above failed, so the window closes either way.
            CloseCommand.Execute(null);
        }

        protected bool OnSaveCanExecute(object obj)
        {
            // All three must hold. Because Changes goes false after a save, saving again needs a
            // new edit.
            return Settings != null 
                && PasswordConfirmOk 
                && Changes;
        }

        public ObjectRelayCommand CancelCommand
        {
            get
            {
                return new ObjectRelayCommand(
                    OnCancelExecute);
            }
        }
        protected void OnCancelExecute(object obj)
        {
            try
            {
                // Reload discards unsaved values. If it throws, the close below is skipped and the
                // window stays open.
                Settings.Reload();

                
                CloseCommand.Execute(null);
            }
            catch (Exception e)
            {
                new UnknownException(e);
            }
        }
        #endregion
    }
}
