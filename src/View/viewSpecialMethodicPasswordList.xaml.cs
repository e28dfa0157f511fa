/*
 * Relays a data grid's selection and row edits to the view model. The selection is copied into
 * SelectedSpecialList, and starting an edit calls BeginEdit. A finished row edit ends in
 * CommitEdit of that row's record or in CancelEdit.
 */
using System;
using System.Windows.Controls;
using DataAccess.Entities;
using MethodicCreationLib.ViewModel;

namespace MethodicCreationLib.View
{
    /// <summary>
    /// Interaction logic for viewSpecialMethodicPasswordList.xaml
    /// </summary>
    public partial class viewSpecialMethodicPasswordList : UserControl
    {
        public viewSpecialMethodicPasswordList()
        {
            InitializeComponent();
        }

        private vmSpecialMethodicPasswordList Manager
        {
            // A DataContext of another type makes this cast throw, and a missing one makes each
            // handler fail on null.
            get { return (vmSpecialMethodicPasswordList)DataContext; }
        }

        private void dgSpecials_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The list is rebuilt from scratch on each change, so it holds exactly the grid's
            // current selection.
            Manager.SelectedSpecialList.Clear();
            foreach (SpecialMethodic specialMethodic in dgSpecials.SelectedItems)
                Manager.SelectedSpecialList.Add(specialMethodic);
        }

        private void dgSpecials_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            Manager.BeginEdit();
        }

        private void dgSpecials_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
            if (e.EditAction == DataGridEditAction.Commit)
            {
                // значения строки попадают в запись только после этого события: сохраняем запись, когда они уже в ней
                SpecialMethodic edited = (SpecialMethodic)e.Row.Item;
                Dispatcher.BeginInvoke(new Action(() => Manager.CommitEdit(edited)));
            }
            else
                Manager.CancelEdit();
        }
    }
}
