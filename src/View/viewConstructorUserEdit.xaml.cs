/*
 * Code-behind that keeps a user-edit view model in step with controls that cannot be bound: the
 * two password boxes, copied both ways, and the multi-select list of methodic groups. On load, the
 * list's selection is rebuilt from the model's SelectedGroups, matched by Id. After that, every
 * selection change replaces SelectedGroups with the list's current selection.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DataAccess.Entities;
using MethodicCreationLib.ViewModel;

namespace MethodicCreationLib.View
{
    /// <summary>
    /// Interaction logic for viewConstructorUserEdit.xaml
    /// </summary>
    public partial class viewConstructorUserEdit : UserControl
    {
        /// <summary>
        /// Set while the load handler fills the list, so the SelectionChanged events this triggers
        /// do not clear and rewrite SelectedGroups partway through.
        /// </summary>
        private bool isLoadingSelection;

        public viewConstructorUserEdit()
        {
            InitializeComponent();
            Loaded += viewConstructorUserEdit_Loaded;
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            vmConstructorUserEdit mgr = DataContext as vmConstructorUserEdit;
            // Passwords are pushed into the boxes only when the DataContext itself changes; the
            // boxes' PasswordChanged handlers then write them back.
            if (e.Property == DataContextProperty && mgr != null)
            {
                pbPassword.Password = mgr.Password;
                pbPasswordConfirm.Password = mgr.PasswordConfirm;
            }
        }

        private void viewConstructorUserEdit_Loaded(object sender, RoutedEventArgs e)
        {
            vmConstructorUserEdit mgr = DataContext as vmConstructorUserEdit;
            if (mgr == null)
                return;
            isLoadingSelection = true;
            lbGroups.SelectedItems.Clear();
            // Items are taken from MethodicGroups rather than SelectedGroups, because the list
            // shows those instances and an equal Id need not mean the same object.
            foreach (MethodicGroup group in mgr.MethodicGroups.Where(g => mgr.SelectedGroups.Any(s => s.Id == g.Id)))
                lbGroups.SelectedItems.Add(group);
            isLoadingSelection = false;
        }

        private void pbPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            vmConstructorUserEdit mgr = DataContext as vmConstructorUserEdit;
            if (mgr != null)
                mgr.Password = pbPassword.Password;
        }

        private void pbPasswordConfirm_PasswordChanged(object sender, RoutedEventArgs e)
        {
            vmConstructorUserEdit mgr = DataContext as vmConstructorUserEdit;
            if (mgr != null)
                mgr.PasswordConfirm = pbPasswordConfirm.Password;
        }

        private void lbGroups_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            vmConstructorUserEdit mgr = DataContext as vmConstructorUserEdit;
            if (mgr == null || isLoadingSelection)
                return;
            mgr.SelectedGroups.Clear();
            foreach (MethodicGroup group in lbGroups.SelectedItems)
                mgr.SelectedGroups.Add(group);
        }
    }
}
