/*
 * Keeps two WPF PasswordBox controls and a user-edit view model in step by copying values in code,
 * not through bindings. When DataContext becomes a vmUserRecordEdit for this view, its Password
 * and PasswordConfirm fill the boxes. After that, each box's PasswordChanged handler writes its
 * text back to the matching view-model property.
 */
using System.Windows;
using System.Windows.Controls;
using MethodicCreationLib.ViewModel;

namespace MethodicCreationLib.View
{
    /// <summary>
    /// Interaction logic for viewPublicatorUserEdit.xaml
    /// </summary>
    public partial class viewPublicatorUserEdit : UserControl
    {
        public viewPublicatorUserEdit()
        {
            InitializeComponent();
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Other dependency property changes pass straight through. A DataContext of any other
            // type leaves the boxes unchanged.
            if (e.Property == DataContextProperty)
            {
                vmUserRecordEdit<viewPublicatorUserEdit> mgr = DataContext as vmUserRecordEdit<viewPublicatorUserEdit>;
                if (mgr != null)
                {
                    pbPassword.Password = mgr.Password;
                    pbPasswordConfirm.Password = mgr.PasswordConfirm;
                }
            }
        }

        protected void pbPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            vmUserRecordEdit<viewPublicatorUserEdit> mgr = DataContext as vmUserRecordEdit<viewPublicatorUserEdit>;
            if (mgr != null)
                mgr.Password = pbPassword.Password;
        }

        protected void pbPasswordConfirm_PasswordChanged(object sender, RoutedEventArgs e)
        {
            vmUserRecordEdit<viewPublicatorUserEdit> mgr = DataContext as vmUserRecordEdit<viewPublicatorUserEdit>;
            if (mgr != null)
                mgr.PasswordConfirm = pbPasswordConfirm.Password;
        }        
    }
}
