/*
 * Code-behind for the login view. It focuses the login box on load and moves focus to the password
 * box on Enter. Enter in the password box runs the vmLogin LoginCommand when it can execute.
 */
using System.Windows.Controls;
using System.Windows.Input;
using MethodicCreationLib.ViewModel;
using CommonLib;

namespace MethodicCreationLib.View
{
	/// <summary>
	/// Interaction logic for Login.xaml
	/// </summary>
	public partial class viewLogin : UserControl
	{
		public viewLogin()
		{
			InitializeComponent();
			this.Loaded += new System.Windows.RoutedEventHandler(viewLogin_Loaded);
		}

		void viewLogin_Loaded(object sender, System.Windows.RoutedEventArgs e)
		{
			tbLogin.Focus();
		}
	
		/// <summary>
		/// PasswordBox.Password cannot be data-bound, so each change is copied to vmLogin by hand.
		/// </summary>
		private void pbPassword_PasswordChanged(object sender, System.Windows.RoutedEventArgs e)
		{
			if (this.DataContext != null && this.DataContext is vmLogin)
			{
				((vmLogin)this.DataContext).Password = pbPassword.Password;
			}
		}

		private void pbPassword_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				if (this.DataContext != null && this.DataContext is vmLogin && ((vmLogin)this.DataContext).LoginCommand.CanExecute(null))
				{
					((vmLogin)this.DataContext).LoginCommand.Execute(null);
				}
			}
		}

		private void tbLogin_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				pbPassword.Focus();
			}
		}
	}
}
