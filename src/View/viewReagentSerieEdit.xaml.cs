/*
 * Stops the date picker from keeping a date earlier than today, using the view model's OldDate as
 * the last accepted date to fall back to.
 */
using System;
using System.Windows.Controls;
using MethodicCreationLib.ViewModel;

namespace MethodicCreationLib.View
{
    /// <summary>
    /// Логика взаимодействия для viewReagentSerieEdit.xaml
    /// </summary>
    public partial class viewReagentSerieEdit : UserControl
    {
        public viewReagentSerieEdit()
        {
            InitializeComponent();
        }

        private void DatePicker_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            vmReagentSerieEdit manager = DataContext as vmReagentSerieEdit;
            // Only the date parts are compared, so today is accepted. A past date is replaced by
            // OldDate, and setting SelectedDate raises this handler again with that value. A later
            // date becomes the new OldDate.
            if (manager != null && datePicker.SelectedDate.HasValue)
                if (datePicker.SelectedDate.Value.Date < DateTime.Now.Date)                
                    datePicker.SelectedDate = manager.OldDate;                
                else
                    manager.OldDate = datePicker.SelectedDate.Value;
        }
    }
}
