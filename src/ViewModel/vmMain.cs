/*
 * Acts as the main window's workspace manager, turning ribbon menu items into commands that open
 * or switch to workspaces. Assigning MainMenu walks every group, subgroup and item and gives each
 * item that has a function a command routed to MenuItemExecute. That handler either activates a
 * workspace of the function's workspace type, creating and adding one first when none is open, or
 * runs a custom action. AddActiveWorkspace and GetWorkspace let other code add and look up
 * workspaces in the same Workspaces collection.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CommonLib;
using ICSharpCode.SharpZipLib.Zip;
using MethodicCreationLib.View;
using Microsoft.Windows.Controls.Ribbon;
using System.Windows.Media.Imaging;
using Utilities.MVVM;
using ControlLibrary.Popups.MessageBox;
using FunctionsManager.Functions;
using FunctionsManager.Menu;
using ControlLibrary.RibbonControls;

namespace MethodicCreationLib.ViewModel
{
    public class vmMain : WorkspaceManagerViewModel<viewMain>
    {
        #region Properties

        private UserMenu mainMenu;
        private readonly ResourceDictionary modulesViewModelMap = new ResourceDictionary();
        public ResourceDictionary ModulesViewModelMap
        {
            get { return modulesViewModelMap; }
        }

        #region HelpCommand

        public RibbonCommand HelpCommand
        {
            get
            {
                // Each read of the property builds a new command, attaching the handlers and
                // loading the small icon from a relative path.
                RibbonCommand helpCommand = new RibbonCommand();
                helpCommand.CanExecute += OnHelpCanExecute;
                helpCommand.Executed += OnHelpExecute;
                helpCommand.SmallImageSource = new BitmapImage(new Uri(@"Images\info.png", UriKind.Relative));
                return helpCommand;
            }
        }

        private static void OnHelpCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Help is always enabled, and marking the event handled stops it from routing further.
            e.CanExecute = true;
            e.Handled = true;
        }

        private static void OnHelpExecute(object sender, ExecutedRoutedEventArgs e)
        {
        }

        public string HelpContent
        {
            get { return "HERE MUST BE HELP!!!"; }
        }

        #endregion

        #endregion

        #region Constructors

        public vmMain(UserMenu _mainMenu, string displayName)
        {
            DisplayName = displayName;
            MainMenu = _mainMenu;
        }

        #endregion

        #region Methods
        
        public UserMenu MainMenu
        {
            get { return mainMenu; }
            protected set
            {
                mainMenu = value;
                if (mainMenu != null)
                {
                    foreach (var group in mainMenu.Groups)
                    {
                        // Groups, subgroups and items are cast to their concrete menu types, so an
                        // element of any other type throws InvalidCastException here.
                        UserMenuGroup ribbonGroup = (UserMenuGroup)group;
                        foreach (var subgroup in ribbonGroup.SubGroups)
                        {
                            UserMenuSubGroup ribbonSubGroup = (UserMenuSubGroup)subgroup;
                            foreach (var item in ribbonSubGroup.Items)
                            {
                                UserMenuItem ribbonItem = (UserMenuItem) item;
                                // Items without a function keep whatever command they already had.
                                if(ribbonItem.MenuFunction != null)
                                {
                                    ribbonItem.Command = new RelayCommand<IUserMenuItem>(MenuItemExecute);
                                }
                            }
                        }
                    }
                }
            }
        }

        private void MenuItemExecute(IUserMenuItem item)
        {
            UserMenuItem menuItem = item as UserMenuItem;
            if (menuItem != null)
            {
                VisualFunction visualFunction = menuItem.MenuFunction as VisualFunction;
                if (visualFunction != null)
                {
                    // Matching is on the exact runtime type, so this path reuses an open workspace
                    // of that type. Choosing the same menu item twice activates the first instance
                    // instead of creating another.
                    var workspace = Workspaces.FirstOrDefault(vm => vm.GetType().Equals(visualFunction.WorkspaceType));
                    if (workspace == null)
                    {
                        try
                        {
                            workspace = visualFunction.CreateWorkspace();
                        }
                        catch (Exception e)
                        {
                            // When creation fails, the error goes to UnknownException and the
                            // method returns, leaving Workspaces and the active workspace
                            // unchanged.
                            new UnknownException(e);
                            return;
                        }
                        Workspaces.Add(workspace);
                    }
                    SetActiveWorkspace(workspace);
                    return;
                }

                // Reached only when the function is not a VisualFunction, since that branch always
                // returns.
                CustomActionVisualFunction customActionVisualFunction = menuItem.MenuFunction as CustomActionVisualFunction;
                if (customActionVisualFunction != null)
                {
                    customActionVisualFunction.ExecuteCustomAction();
                }
            }
        }

        #endregion

        #region Actions

        public void AddActiveWorkspace(IMultiViewWorkspace workspace)
        {
            // A null workspace is ignored. Otherwise it is added even if one of the same type is
            // already open.
            if (workspace != null)
            {
                this.Workspaces.Add(workspace);
                this.SetActiveWorkspace(workspace);
            }
        }

        public WorkspaceType GetWorkspace<WorkspaceType>()
            where WorkspaceType : IMultiViewWorkspace
        {
            // Returns the first workspace whose runtime type equals WorkspaceType exactly. An
            // instance of a subclass does not match, and when none is found the result is the
            // default value.
            return (WorkspaceType)Workspaces.FirstOrDefault(vm => vm.GetType().Equals(typeof(WorkspaceType)));
        }

        #endregion
    }
}
