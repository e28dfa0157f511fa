/*
 * Keeps an editable in-memory list of every RecordType row read through SubSonic, and tracks which
 * records changed so they can be saved or reverted together. The constructor loads the rows and
 * subscribes to each one's PropertyChanged. That handler puts changed records in editedRecords,
 * which Save, Cancel and their can-execute checks all read. Remove deletes rows from the database
 * at once, while additions and edits wait for Save.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using DataAccess.Entities;
using Utilities.MVVM;
using SubSonic.Repository;
using CommonLib;
using System.ComponentModel;
using SubSonic.Schema;
using Wintellect.PowerCollections;
using SubSonic;

namespace MethodicCreationLib.BaseViewModels
{
    public partial class vmEditRecordList<RecordType, ViewType> : MultiViewWorkspace<ViewType> where RecordType :
        class, IBasicRecord, INotifyPropertyChanged, new()
        where ViewType : FrameworkElement, new()
    {
        protected ObservableCollection<RecordType> records;

        /// <summary>
        /// Holds records added or changed since the last Save or Cancel; being a set, it holds a
        /// record edited many times only once.
        /// </summary>
        protected Set<RecordType> editedRecords = new Set<RecordType>();

        public vmEditRecordList()
        {
            try
            {
                // A failure while loading is wrapped in UnknownException and not rethrown, so the
                // list keeps whatever was added before it.
                var tmpRecords = new SubSonic.Query.Select(new MethodicConstructorDB().Provider).From<RecordType>().ToList<RecordType>();
                records = new ObservableCollection<RecordType>();
				for (int i = 0; i < tmpRecords.Count; i++)
				{
					RecordType rc = tmpRecords[i];
					rc.PropertyChanged += new PropertyChangedEventHandler(record_PropertyChanged);
					records.Add(rc);
				}
            }
            catch (Exception e)
            {
                new UnknownException(e);
            }
        }

        /// <summary>
        /// Hook for subclasses to ignore some property changes; returning false keeps the change
        /// from marking the record as edited.
        /// </summary>
        protected virtual bool checkIfRecordChanged(PropertyChangedEventArgs e)
        {
            return true;
        }

        void record_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (checkIfRecordChanged(e))
            {
                RecordType rt = sender as RecordType;
                if (rt != null)
                    editedRecords.Add(rt);
            }
        }

        public ObservableCollection<RecordType> Records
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
				return new ObjectRelayCommand(OnAddExecute);
			}
		}

		/// <summary>
		/// A new record goes straight into editedRecords so Save writes it; Cancel drops it without
		/// reloading while its Id is still 0.
		/// </summary>
		protected void OnAddExecute(object obj)
		{
			RecordType rt = new RecordType();
			records.Add(rt);
			editedRecords.Add(rt);
		}

		public RelayCommand<System.Collections.IEnumerable> RemoveCommand
		{
			get
			{
				return new RelayCommand<System.Collections.IEnumerable>(OnRemoveExecute, OnRemoveCanExecute);
			}
		}

		protected virtual bool checkCanDeleteRecord(RecordType rc)
		{
			return true;
		}

		protected void OnRemoveExecute(System.Collections.IEnumerable recordsToRemove)
		{
			try
			{
				// The selection is copied first because it may be a view over records itself,
				// which the loop changes; items that are not RecordType are skipped.
				foreach (RecordType rt in recordsToRemove.OfType<RecordType>().ToList())
				{
					if (!checkCanDeleteRecord(rt))
						continue;
					// The row is deleted in the database before it leaves the list and the edited
					// set, so Cancel cannot bring it back.
					rt.Delete();
					records.Remove(rt);
					editedRecords.Remove(rt);
				}
			}
			catch (Exception e)
			{
				new UnknownException(e);
			}
		}

		protected bool OnRemoveCanExecute(System.Collections.IEnumerable recordsToRemove)
		{
			if (recordsToRemove == null)
				return false;
			foreach (var obj in recordsToRemove)
			{
				RecordType rt = obj as RecordType;
				if (rt != null)
					return true;
			}
			return false;
		}

		public ObjectRelayCommand SaveCommand
		{
			get
			{
				return new ObjectRelayCommand(OnSaveExecute, OnSaveCanExecute);
			}
		}

		protected virtual bool checkRecordsBeforSave(IEnumerable<RecordType> recordsToSave)
		{
			return true;
		}

		protected void OnSaveExecute(object obj)
		{
			try
			{
				// Subclasses can veto the whole save; nothing is written and editedRecords stays
				// as it is.
				if (!checkRecordsBeforSave(editedRecords))
					return;
				foreach (RecordType rt in editedRecords.ToList())
					rt.Save();
				// Cleared only after every Save returned; if one throws, the records not yet saved
				// stay marked.
				editedRecords.Clear();
			}
			catch (Exception e)
			{
				new UnknownException(e);
			}
		}

		protected bool OnSaveCanExecute(object obj)
		{
			return editedRecords.Count > 0;
		}

		public ObjectRelayCommand CancelCommand
		{
			get
			{
				return new ObjectRelayCommand(OnCancelExecute, OnCancelCanExecute);
			}
		}

		/// <summary>
		/// Reverts every edited record by taking it out of the list and, unless its Id is 0 (never
		/// saved), appending a fresh copy loaded by Id, so reverted rows move to the end.
		/// </summary>
		protected void OnCancelExecute(object obj)
		{
			try
			{
				IRepository<RecordType> rtRepository = new SubSonicRepository<RecordType>(new MethodicConstructorDB());
				RecordType restored;
				foreach (var removedRecord in editedRecords)
				{
					var id = removedRecord.Id;
					records.Remove(removedRecord);
					if (id == 0)
						continue;
					restored = new RecordType();
					rtRepository.Load(restored, o => o.Id == id);
					restored.PropertyChanged += new PropertyChangedEventHandler(record_PropertyChanged);
					records.Add(restored);
				}
				editedRecords.Clear();
				// Raised for the whole collection so bindings on Records re-read the reverted
				// list.
				OnPropertyChanged<vmEditRecordList<RecordType, ViewType>>(o => o.Records);
			}
			catch (Exception e)
			{
				new UnknownException(e);
			}
		}

		protected bool OnCancelCanExecute(object obj)
		{
			return editedRecords.Count > 0;
		}
    }
}
