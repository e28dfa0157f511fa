/*
 * Code-behind for the import view, holding four matching pairs of checkbox handlers, for methodic,
 * methodic group, methodic cmpt group and filter function. Checking an "as new" box collapses that
 * kind's local column and its header row to zero size, hiding them. Unchecking restores them. Each
 * pair touches only its own column and row, so the pairs share no state.
 */
using System.Windows;
using System.Windows.Controls;

namespace MethodicCreationLib.MethodicExchange
{
    /// <summary>
    /// Interaction logic for viewMethodicImport.xaml
    /// </summary>
    public partial class viewMethodicImport : UserControl
    {
        public viewMethodicImport()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Setting both the column and the row to zero hides them while keeping them in the grid,
        /// so the Unchecked handler can bring them back.
        /// </summary>
        private void cboxAddMethodicAsNew_Checked(object sender, RoutedEventArgs e) {
            colLocalMethodic.Width = new GridLength(0);
            rowMethodicHeader.Height = new GridLength(0);
        }

        private void cboxAddMethodicAsNew_Unchecked(object sender, RoutedEventArgs e) {
            // A star width of 1 returns the column to a proportional share of the remaining width,
            // which resizes with the control.
            colLocalMethodic.Width = new GridLength(1, GridUnitType.Star);
            // Auto sizes the row to its header content rather than to any height the row had
            // before it was hidden.
            rowMethodicHeader.Height = GridLength.Auto;
        }

        private void cboxAddMethodicGroupAsNew_Checked(object sender, RoutedEventArgs e) {
            colLocalMethodicGroup.Width = new GridLength(0);
            rowMethodicGroupHeader.Height = new GridLength(0);
        }

        private void cboxAddMethodicGroupAsNew_Unchecked(object sender, RoutedEventArgs e) {
            colLocalMethodicGroup.Width = new GridLength(1, GridUnitType.Star);
            rowMethodicGroupHeader.Height = GridLength.Auto;
        }

        private void cboxAddMethodicCmptGroupAsNew_Checked(object sender, RoutedEventArgs e) {
            colLocalMethodicCmptGroup.Width = new GridLength(0);
            rowMethodicCmptGroupHeader.Height = new GridLength(0);
        }

        private void cboxAddMethodicCmptGroupAsNew_Unchecked(object sender, RoutedEventArgs e) {
            colLocalMethodicCmptGroup.Width = new GridLength(1, GridUnitType.Star);
            rowMethodicCmptGroupHeader.Height = GridLength.Auto;
        }

        private void cboxAddFilterFunctionAsNew_Checked(object sender, RoutedEventArgs e) {
            colLocalFilterFunction.Width = new GridLength(0);
            rowFilterFunctionHeader.Height = new GridLength(0);
        }

        private void cboxAddFilterFunctionAsNew_Unchecked(object sender, RoutedEventArgs e) {
            colLocalFilterFunction.Width = new GridLength(1, GridUnitType.Star);
            rowFilterFunctionHeader.Height = GridLength.Auto;
        }
    }
}
