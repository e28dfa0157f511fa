/*
 * Edits a user account together with the methodic groups linked to it. Initialize refills
 * SelectedGroups from the record's stored group links, and the view changes that list. After the
 * base class saves the record, the RecordSaved handler rewrites the links to match the list.
 */
using System.Windows;
using Utilities.MVVM;
using MethodicCreationLib.BaseViewModels;
using MethodicCreationLib.View;
using DataAccess.Entities;
using Utilities;
using Utilities.DataVirtualization;
using DataAccess.Providers;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using DataAccess.Enums;

namespace MethodicCreationLib.ViewModel
{
    public class vmConstructorUserEdit : vmUserRecordEdit<viewConstructorUserEdit>
    {
        private VirtualizingCollection<MethodicGroup> methodicGroups =
            new VirtualizingCollection<MethodicGroup>(new ItemsProvider<MethodicGroup>());

        private ObservableCollection<MethodicGroup> selectedGroups = new ObservableCollection<MethodicGroup>();

        public vmConstructorUserEdit()
            : base()
        {
            // группы пишутся только для сохранённой учётной записи
            RecordSaved += (sender, e) => ReplaceGroups();
        }

        #region FIELDS

        public VirtualizingCollection<MethodicGroup> MethodicGroups
        {
            get { return methodicGroups; }
            set { methodicGroups = value; }
        }

        public ObservableCollection<MethodicGroup> SelectedGroups
        {
            get { return selectedGroups; }
            set { selectedGroups = value; }
        }
        #endregion

        public override void Initialize(User record, string recordName)
        {
            base.Initialize(record, recordName);

            selectedGroups.Clear();
            // With no record the selection stays empty after the Clear above.
            if (record != null)
            {
                foreach (UserMethodicGroup gr in record.UserMethodicGroups)
                {
                    selectedGroups.Add(gr.MethodicGroup);
                }
            }
        }
        /// <summary>
        /// Deleting every link of the user before inserting makes the stored links equal
        /// SelectedGroups: deselected groups vanish, and kept ones are written again as new rows.
        /// </summary>
        private void ReplaceGroups()
        {
            //заменяем связки групп
            UserMethodicGroup.Delete(o => o.IdUser == record.Id);

            foreach (MethodicGroup mg in selectedGroups)
            {
                new UserMethodicGroup() { IdUser = record.Id, IdMethodicGroup = mg.Id }.Save();
            }
        }
    }


}
