/*
 * Code-behind for the main view, which only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

using MethodicCreationLib.ViewModel;

namespace MethodicCreationLib.View
{
    /// <summary>
    /// Interaction logic for viewMain.xaml
    /// </summary>
    public partial class viewMain : UserControl
    {
        public viewMain() {
            InitializeComponent();
        }
    }
}
