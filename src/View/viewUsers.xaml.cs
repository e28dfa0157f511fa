using System.Windows;
using System.Windows.Controls;

namespace MethodicCreationLib.View
{
    /// <summary>
    /// Interaction logic for viewUsers.xaml
    /// </summary>
    public partial class viewUsers : UserControl
    {
        public viewUsers()
        {
            InitializeComponent();
        }
    }
}
