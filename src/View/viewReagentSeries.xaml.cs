/*
 * Runs the reagent series view's printing commands by passing them to the vmReagentSeries held in
 * DataContext. The tube barcode command first asks the user how many label sets to print.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MethodicCreationLib.ViewModel;

namespace MethodicCreationLib.View
{
    /// <summary>
    /// Логика взаимодействия для viewReagentSeries.xaml
    /// </summary>
    public partial class viewReagentSeries : UserControl
    {
        public viewReagentSeries()
        {
            InitializeComponent();            
        }

        private void PrintSerieDocs_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ((vmReagentSeries)DataContext).PrintSerieDoc();
        }

        private void PrintSerieDocs_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // With no DataContext, CanExecute keeps its default of false, so both print commands
            // stay disabled.
            if (DataContext != null)
                e.CanExecute = ((vmReagentSeries)DataContext).CanPrintSerieDoc();
        }

        private void PrintSerieTubeBarcodes_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            int copyNumber = 0;
            String number;
            // Prompts until the reply parses as an Int32. A null reply ends the command without
            // printing, and empty or non-numeric text shows the prompt again.
            do
            {
                number =ControlLibrary.Popups.EditBoxes.EditBoxBase<ControlLibrary.Popups.EditBoxes.EditBoxView>.ShowWithTitle("Введите количество комплектов наклеек");
                if (number == null)
                    return;
            }while(String.IsNullOrEmpty(number) || !Int32.TryParse(number, out copyNumber));
            // Zero or negative counts, such as "-3", parse successfully but print nothing.
            if (copyNumber > 0)
                ((vmReagentSeries)DataContext).PrintSerieTubeBarcodes(copyNumber);
        }

    }
}
