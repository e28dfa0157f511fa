using System.Windows;
using System.Windows.Controls;

namespace MethodicCreationLib.View
{
    /// <summary>
    /// Логика взаимодействия для viewMethodicPublication.xaml
    /// </summary>
    public partial class viewMethodicPublication : UserControl
    {
        public viewMethodicPublication()
        {
            InitializeComponent();
        }
    }
}
