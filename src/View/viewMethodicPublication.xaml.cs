/*
 * Code-behind for the publication view. It exports the methodic selected in the grid, imports a
 * methodic, and reports success in an info message.
 */
using System.Windows;
using System.Windows.Controls;
using ControlLibrary.Popups.MessageBox;
using DataAccess.Entities;
using MethodicCreationLib.MethodicExchange;
using MethodicCreationLib.ViewModel;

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

        private void ExportMethodic_Click(object sender, RoutedEventArgs e)
        {
            // The as cast yields null when nothing is selected, and the null check then skips the
            // export without a message.
            Methodic methodic = dgMethodics.SelectedItem as Methodic;
            if (methodic != null && MethodicExport.ExportMethodic(methodic))
                MessageDialog.ShowInfo("Методика экспортирована.");
        }

        private void ImportMethodic_Click(object sender, RoutedEventArgs e)
        {
            // The refresh below runs even when the import fails, and it casts DataContext
            // directly, so the view needs a vmMethodicPublication as its DataContext.
            if (MethodicImport.ImportMethodic())
                MessageDialog.ShowInfo("Методика импортирована.");
            ((vmMethodicPublication)DataContext).Methodics.Refresh();
        }
    }
}
