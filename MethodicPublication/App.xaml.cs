/*
 * Starts the publication program: applies the stored settings to the database connection, the file
 * server address and the interface language, then shows a login view in a single window. Only
 * after a successful login is the login name saved and the window's content replaced with the main
 * view, built from a menu of workspace factories. The menu lambdas capture the settings object
 * itself, so each workspace reads the barcode settings current at the moment it is opened.
 */
using System;
using System.Configuration;
using System.Windows;
using ControlLibrary.SpecialControls;
using DataAccess.Entities;
using DataAccess.Enums;
using FunctionsManager.Functions;
using FunctionsManager.Menu;
using MethodicCreationLib.View;
using MethodicCreationLib.ViewModel;
using MethodicPublication.Properties;
using Utilities.FTPHelpers;
using Utilities.MVVM;

namespace MethodicPublication
{
    /// <summary>
    /// Запуск программы: настройки, вход пользователя, главное окно с лентой.
    /// </summary>
    public partial class App : Application
    {
        private void App_Startup(object sender, StartupEventArgs e)
        {
            Settings settings = Settings.Default;
            MethodicConstructorDB.ConnectionString = settings.DbConnectionString;
            // Re-applies the connection string whenever the settings are saved, so a changed value
            // takes effect without restarting the program.
            settings.SettingsSaving += (s, a) => MethodicConstructorDB.ConnectionString = settings.DbConnectionString;
            int port;
            // A port that does not parse as an int skips FileExchanger.Initialize entirely, and no
            // message is shown.
            if (int.TryParse(settings.FtpPort, out port))
                FileExchanger.Initialize(settings.FtpIpAddress, port);
            LocalizationControls.MainLanguage = settings.MainLanguage;

            Window window = new Window { Title = "Публикация методик", Width = 1100, Height = 750, WindowStartupLocation = WindowStartupLocation.CenterScreen };
            viewLogin view = new viewLogin();
            // The login view model receives the view, E_UserSystem.Publication and the last login
            // saved by an earlier successful run.
            vmLogin login = new vmLogin(view, E_UserSystem.Publication, settings.LastLogin);
            login.LoginSucceed += (s, a) =>
            {
                // The login is saved before the main view is built, so it persists even if
                // building the menu or the main view throws.
                settings.LastLogin = login.Login;
                settings.Save();
                vmMain main = new vmMain(CreateMenu(settings), "Публикация методик");
                window.Content = main.Content;
            };
            // The login view is shown first; after login the window stays the same and only its
            // Content is replaced.
            window.Content = view;
            MainWindow = window;
            window.Show();
        }

        private static UserMenu CreateMenu(Settings settings)
        {
            UserMenuSubGroup methodics = new UserMenuSubGroup("Методики");
            methodics.Items.Add(Item<vmMethodicPublication>("Публикация методик", () => new vmMethodicPublication()));
            methodics.Items.Add(Item<vmSpecialMethodicPasswordList>("Уникальные методики", () => new vmSpecialMethodicPasswordList()));
            UserMenuSubGroup series = new UserMenuSubGroup("Серии реагентов");
            // BarcodeSize and BarcodePrinter are read when the workspace is created, not when the
            // menu is built, so changed settings apply to workspaces opened afterwards.
            series.Items.Add(Item<vmReagentSeries>("Серии наборов реагентов", () => new vmReagentSeries(settings.BarcodeSize, settings.BarcodePrinter)));
            series.Items.Add(Item<vmTestReagentSeries>("Серии для тестирования", () => new vmTestReagentSeries(settings.BarcodeSize, settings.BarcodePrinter)));
            UserMenuSubGroup users = new UserMenuSubGroup("Пользователи");
            users.Items.Add(Item<vmUserList<vmUserRecordEdit<viewPublicatorUserEdit>, viewPublicatorUserEdit>>("Публикаторы",
                () => new vmUserList<vmUserRecordEdit<viewPublicatorUserEdit>, viewPublicatorUserEdit>(E_UserSystem.Publication)));
            users.Items.Add(Item<vmUserList<vmConstructorUserEdit, viewConstructorUserEdit>>("Разработчики методик",
                () => new vmUserList<vmConstructorUserEdit, viewConstructorUserEdit>(E_UserSystem.Methodics)));
            UserMenuSubGroup program = new UserMenuSubGroup("Программа");
            program.Items.Add(Item<vmSettingsEdit>("Настройки", () =>
            {
                // Отмена в настройках перечитывает их и опустошает PropertyValues, которые читает vmSettingsEdit:
                // чтение одной настройки загружает их все
                string loaded = settings.DbConnectionString;
                return new vmSettingsEdit(ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None), settings);
            }));
            // Exit runs an action instead of opening a workspace, and that action shuts the
            // application down.
            program.Items.Add(new UserMenuItem("Выход", new CustomActionVisualFunction(() => Current.Shutdown())));

            UserMenuGroup main = new UserMenuGroup("Публикация методик");
            main.SubGroups.AddRange(new[] { methodics, series, users, program });
            UserMenu menu = new UserMenu();
            menu.Groups.Add(main);
            return menu;
        }

        /// <summary>
        /// TWorkspace only supplies the type recorded in VisualFunction; nothing here checks that
        /// the factory actually returns a workspace of that type.
        /// </summary>
        private static UserMenuItem Item<TWorkspace>(string caption, Func<IMultiViewWorkspace> createWorkspace)
        {
            return new UserMenuItem(caption, new VisualFunction(typeof(TWorkspace), createWorkspace));
        }
    }

    /// <summary>
    /// Серии реагентов для тестирования методик: свой тип, чтобы главное окно открывало эту рабочую область
    /// отдельно от обычных серий (оно ищет открытую рабочую область по типу).
    /// </summary>
    public class vmTestReagentSeries : vmReagentSeries
    {
        /// <summary>
        /// The only difference from vmReagentSeries here is the true passed as the first argument
        /// of its constructor.
        /// </summary>
        public vmTestReagentSeries(int barcodeSize, string barcodePrinter)
            : base(true, barcodeSize, barcodePrinter)
        {
        }
    }
}
