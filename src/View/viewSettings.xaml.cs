/*
 * Code-behind for a settings form that feeds the two password boxes and the connection fields into
 * the view model's connection parameters. Typing sets PasswordConfirmOk to whether both boxes
 * match. Only a matching, changed password is stored. Then, as after any connection field update,
 * the model gets a new DbConnectionString rebuilt from the current one's text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using AmpliCommonControls.DbConnectionControls;
using ControlLibrary.SpecialControls;
using MethodicCreationLib.ViewModel;

namespace MethodicCreationLib.View
{
    /// <summary>
    /// Interaction logic for viewSettings.xaml
    /// </summary>
    public partial class viewSettings : UserControl
    {
        public viewSettings()
        {
            InitializeComponent();
            cmbLanguage.ItemsSource = Enum.GetValues(typeof(E_VisibleLanguage));
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            vmSettingsEdit mgr = DataContext as vmSettingsEdit;
            if (e.Property == DataContextProperty && mgr != null)
            {
                pbPassword.Password = mgr.ConnectionStringParams.Password;
                pbPasswordConfirm.Password = mgr.ConnectionStringParams.Password;
                // пустой пароль в пустом поле не вызывает PasswordChanged: поля только что заполнены одним паролем
                mgr.PasswordConfirmOk = true;
            }
        }

        private void Password_Changed(object sender, RoutedEventArgs e)
        {
            vmSettingsEdit mgr = DataContext as vmSettingsEdit;
            if (mgr == null)
                return;
            mgr.PasswordConfirmOk = pbPassword.Password == pbPasswordConfirm.Password;
            if (mgr.PasswordConfirmOk && mgr.ConnectionStringParams.Password != pbPassword.Password)
            {
                mgr.ConnectionStringParams.Password = pbPassword.Password;
                // Null event arguments are enough here because the handler reads neither argument.
                ConnectionField_SourceUpdated(sender, null);
            }
        }

        /// <summary>
        /// Поле подключения изменено: модель получает новую строку подключения.
        /// </summary>
        private void ConnectionField_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            vmSettingsEdit mgr = DataContext as vmSettingsEdit;
            if (mgr != null)
                mgr.ConnectionStringParams = new DbConnectionString(mgr.ConnectionStringParams.ToString());
        }
    }
}
