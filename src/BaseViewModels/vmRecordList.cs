/*
 * Shows a virtualized list of RecordType and swaps the workspace to an edit view model for adding
 * or editing one record. Add and Edit both go through Edit, which builds an EditViewModelType and
 * lets InitializeEdit hand it the record and RecordName. Edit then subscribes to the editor's save
 * and close events and calls ChangeContent. Closing restores the previous content and refreshes
 * the list. Remove asks for confirmation, passes the selected records through CheckBeforeRemove
 * and RemoveRecords, then refreshes. Subclasses change behaviour by overriding the virtual hooks,
 * Initialize among them.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using DataAccess.Entities;
using MethodicCreationLib.View;
using Utilities.DataVirtualization;
using SubSonic.Repository;
using CommonLib;
using DataAccess.Providers;
using Utilities.MVVM;


namespace MethodicCreationLib.BaseViewModels
{
    public abstract partial class vmRecordList<RecordType, ViewType, EditViewModelType, EditViewType> : MultiViewWorkspace<ViewType>
        where RecordType : class, IBasicRecord, new()
        where ViewType : FrameworkElement, new()
		where EditViewModelType : vmEditRecordBase<RecordType, EditViewType>, new()
		where EditViewType : FrameworkElement, new()
    {
        protected VirtualizingCollection<RecordType> records;
        private string _recordName;

        protected FrameworkElement mainView = new ViewType();
        /// <summary>
        /// Initialize is virtual and called here, so an override runs before the derived
        /// constructor body; a failure is wrapped in UnknownException and not rethrown.
        /// </summary>
        protected vmRecordList()
        {
            try
            {
                Initialize();
            }
            catch (Exception e)
            {
                new UnknownException(e);
            }
        }

        protected virtual void Initialize()
        {
			// The list is backed by an ItemsProvider for RecordType; subclasses override
			// Initialize to supply another source.
			records = new VirtualizingCollection<RecordType>(new ItemsProvider<RecordType>());
        }

        public string RecordName
        {
            get { return _recordName; }
            protected set { _recordName = value; }
        }

        public VirtualizingCollection<RecordType> Records 
        {
            get
            {
                return records;
            }
        }

        public ObjectRelayCommand AddCommand
        {
            get
            {
                return new ObjectRelayCommand(OnAddExecute, OnAddCanExecute);
            }
        }
        /// <summary>
        /// Adding is editing with no record: Edit(null) creates a new RecordType.
        /// </summary>
        protected virtual void OnAddExecute(object obj)
        {
            try
            {
                Edit(null);
            }
            catch (Exception e)
            {
                new UnknownException(e);
            }
        }
        protected virtual bool OnAddCanExecute(object obj)
        {
            return true;
        }

        public ObjectRelayCommand RemoveCommand
        {
            get
            {
                return new ObjectRelayCommand(OnRemoveExecute, OnRemoveCanExecute);
            }
        }

        protected virtual bool CheckBeforeRemove(List<RecordType> recordsToRemove)
        {
            return true;
        }

        protected virtual void OnRemoveExecute(object obj)
        {
            try
            {
                    // Nothing happens unless the user answers Yes; only RecordType items are
                    // collected, so an empty or non-enumerable parameter removes nothing.
                    if (MessageBox.Show("Вы уверены, что хотите удалить выбранные записи?", "Внимание", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        List<RecordType> rlist = new List<RecordType>();

                        System.Collections.IEnumerable recordsEnumerable = obj as System.Collections.IEnumerable;
                        if (recordsEnumerable != null)
                        {
                            RecordType rt;
                            foreach (object o in recordsEnumerable)
                            {
                                rt = o as RecordType;
                                if (rt != null)
                                    rlist.Add(rt);
                            }
                            if (CheckBeforeRemove(rlist))
                            {
                                try
                                {
                                    // Errors while deleting are reported here so the refresh below
                                    // still runs; records deleted before the failure stay deleted
                                    // and leave the list.
                                    RemoveRecords(rlist);
                                }
                                catch (Exception e)
                                {
                                    new UnknownException(e);
                                    MessageBox.Show("При удалении записей возникли ошибки.");
                                }
                                records.Refresh();
                            }
                        }
                    }
            }
            catch (Exception e)
            {
                MessageBox.Show("При удалении записей возникли ошибки.");
                new UnknownException(e);
            }
        }
        /// <summary>
        /// Deletes in list order, one record at a time; a throw stops the rest.
        /// </summary>
        protected virtual void RemoveRecords(List<RecordType> recordsToRemove)
        {
            foreach (RecordType record in recordsToRemove)
                record.Delete();
        }

        /// <summary>
        /// True only when the parameter is an enumerable holding at least one RecordType, for
        /// example a non-empty selection.
        /// </summary>
        protected virtual bool OnRemoveCanExecute(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            System.Collections.IEnumerable recordsEnumerable = obj as System.Collections.IEnumerable;
            if (recordsEnumerable != null)
            {
                foreach (object o in recordsEnumerable)
                {
                    if (o is RecordType)
                        return true;
                }
            }
            return false;
        }

        public ObjectRelayCommand EditCommand
        {
            get
            {
                return new ObjectRelayCommand(OnEditExecute, OnEditCanExecute);
            }
        }

        protected virtual void OnEditExecute(object obj)
        {
            try
            {
				// The progress popup is shown before the editor is built and hidden in finally,
				// even if Edit fails.
				ControlLibrary.Popups.ProgressBarDialog.Show();
                // OnEditCanExecute enables the command only for a RecordType parameter.
                Edit((RecordType)obj);
            }
            catch(Exception e)
            {
                new UnknownException(e);
            }
			finally
			{
				ControlLibrary.Popups.ProgressBarDialog.Hide();
			}
        }

        protected virtual bool OnEditCanExecute(object obj)
        {
			return obj != null && obj is RecordType;
        }

        /// <summary>
        /// A null record means a new one; a new edit view model is made on each call, so no editor
        /// state carries over between edits.
        /// </summary>
        protected virtual void Edit(RecordType record)
        {
            try
            {
                if (record == null)
                    record = new RecordType();
                EditViewModelType vmEdit = new EditViewModelType();
                InitializeEdit(vmEdit, record);
                vmEdit.RecordSaved += new EventHandler<RecordSavedEventArgs<RecordType>>(vmEdit_RecordSaved);
                vmEdit.RequestClose += new EventHandler(vmEdit_RequestClose);
                ChangeContent(vmEdit);
            }
            catch (Exception e)
            {
                new UnknownException(e);
            }
        }

        /// <summary>
        /// Override to give the editor more setup; the default passes the record and the list's
        /// RecordName.
        /// </summary>
        protected virtual void InitializeEdit(EditViewModelType vmEdit, RecordType record)
        {
            vmEdit.Initialize(record, this.RecordName);
        }

        protected void vmEdit_RequestClose(object sender, EventArgs e)
        {
            try
            {
                RestorePreviousContent();
                // редактор правил запись самого списка: без сохранения в списке остались бы несохранённые значения
                records.Refresh();
            }
            catch (Exception ex)
            {
                new UnknownException(ex);
            }
        }

        /// <summary>
        /// The handler unsubscribes itself from the sender; removing a new delegate works because
        /// delegates for the same method and target compare equal. The list is then refreshed so
        /// the saved values show.
        /// </summary>
        protected void vmEdit_RecordSaved(object sender, RecordSavedEventArgs<RecordType> e)
        {
            try
            {
                ((EditViewModelType)sender).RecordSaved -= new EventHandler<RecordSavedEventArgs<RecordType>>(vmEdit_RecordSaved);
                records.Refresh();
            }
            catch (Exception ex)
            {
                new UnknownException(ex);
            }
        }

    }
}
