/*
 * Provides a base for view models that edit one record. It holds the record and its display name,
 * saves the record through a command, raises RecordSaved and then closes the workspace. Closing
 * asks for confirmation when IsChanged reports edits, except while a save is doing the closing.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using CommonLib;
using ControlLibrary.Popups.MessageBox;
using DataAccess.Entities;
using Utilities.MVVM;

namespace MethodicCreationLib.BaseViewModels
{
    public abstract partial class vmEditRecordBase<RecordType, EditViewType> : MultiViewWorkspace<EditViewType>
        where RecordType : class, IBasicRecord, new()
        where EditViewType : FrameworkElement, new()
    {

        #region Properties & fields

        protected RecordType record;
        public RecordType Record { get { return record; } }

        public event EventHandler<RecordSavedEventArgs<RecordType>> RecordSaved;
        
        protected string recordName;
        
        /// <summary>
        /// True only while OnSaveExecute issues its close, so that close skips the unsaved-changes
        /// prompt.
        /// </summary>
        protected bool isSaving;

        #endregion

        #region Constructors

        protected vmEditRecordBase()
            : base()
        {
        }

        protected vmEditRecordBase(RecordType record, string recordName)
            : this()
        {
            try
            {
                // Errors from Initialize are caught here and passed to UnknownException instead of
                // leaving the constructor.
                Initialize(record, recordName);
            }
            catch (Exception e)
            {
                new UnknownException(e);
            }
        }

        #endregion

        #region Methods

        public virtual void Initialize(RecordType record, string recordName)
        {
            this.record = record;
            this.recordName = recordName;
            DisplayName = recordName;
            // Record has no setter, so this notification is what tells bindings that a new record
            // is in place.
            OnPropertyChanged("Record");
        }

        protected virtual bool CanClose()
        {
            // Outcomes: if nothing changed, it returns true without asking; if something changed
            // and the user agrees, it returns true; if something changed and the user declines, it
            // falls through to false.
            var isChanged = IsChanged;
            if (isChanged)
            {
                if (MessageDialog.AskQuestion("Вы уверены, что хотите продолжить? Все несохранённые изменения будут утеряны."))
                    return true;
            }
            return !isChanged;
        }

        protected override void OnRequestClose()
        {
            if (isSaving || CanClose())
                base.OnRequestClose();
        }

        #endregion

        #region Actions

        public ObjectRelayCommand SaveCommand
        {
            get
            {
                return new ObjectRelayCommand(OnSaveExecute, OnSaveCanExecute);
            }
        }

        protected abstract bool OnSaveCanExecute(object obj);

        protected virtual void OnSaveExecute(object obj)
        {
            // The record is saved before subscribers are told, and the close comes last, so
            // RecordSaved handlers run while the workspace is still open.
            record.Save();
            if (RecordSaved != null)
                RecordSaved(this, new RecordSavedEventArgs<RecordType>(record));
            isSaving = true;
            CloseCommand.Execute(null);
            isSaving = false;
        }

        #endregion

        /// <summary>
        /// Defaults to true, so unless a subclass overrides it, every close outside a save asks for
        /// confirmation.
        /// </summary>
        public virtual bool IsChanged { get { return true; } }
    }

    public class RecordSavedEventArgs<RecordType> : EventArgs
    {
        protected RecordType savedRecord;
        public RecordSavedEventArgs(RecordType savedRecord)
        {
            this.savedRecord = savedRecord;
        }
    }
}
