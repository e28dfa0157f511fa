/*
 * Prepares the import of one methodic description by finding the matching local Methodic record,
 * which the user can replace through LocalMethodic before confirming. The constructor first looks
 * the record up by the imported Id and keeps it only if its Name1 is the same. When no record has
 * that Id, it looks one up by Name1 instead. Confirming is enabled only while LocalMethodic is
 * set, and it only raises ImportConfirmed. This class itself does nothing further with the chosen
 * record, the add-as-new flags or the group ids.
 */
using System;
using System.Linq;
using MethodicDescriptionLib;
using Utilities.DataVirtualization;
using DataAccess.Entities;
using DataAccess.Providers;
using System.Linq.Expressions;

namespace MethodicCreationLib.MethodicExchange
{
    public class vmMethodicImport : Utilities.MVVM.MultiViewWorkspace<viewMethodicImport>
    {
        private MethodicDescription methodicToImport;
        private FilterFunctionDescription filterFunction;
        private bool isAddMethodicAsNew;
        private bool isAddMethodicGroupAsNew;
        private bool isAddMethodicCmptGroupAsNew;
        private bool isAddFilterFunctionAsNew;
        /// <summary>
        /// Both start as null and are only stored and returned by this class.
        /// </summary>
        private long? methodicGroupId;
        private long? methodicCompatibilityId;

        public vmMethodicImport(MethodicDescription methodic, FilterFunctionDescription filterFunction)
        {
            isAddMethodicAsNew = false;
            isAddMethodicGroupAsNew = false;
            isAddMethodicCmptGroupAsNew = false;
            isAddFilterFunctionAsNew = false;
            // Local Methodic records the user can pick from as the import target.
            methodics = new VirtualizingCollection<Methodic>(new ItemsProvider<Methodic>());

            methodicToImport = methodic;

            this.filterFunction = filterFunction;

            DisplayName = "Импорт методики";

            Methodic existingMethodic = Methodic.SingleOrDefault(o => o.Id == methodic.Id);
            // An Id match alone is not enough: a record with the same Id but a different Name1 is
            // dropped, and no name lookup follows, so LocalMethodic stays null. Example: imported
            // Id 5 named "A" against local Id 5 named "B" gives null, even if another local record
            // is named "A".
            if (existingMethodic != null)
            {
                if (!existingMethodic.Name1.Equals(methodic.Name1))
                    existingMethodic = null;
            }
            else
            {
                existingMethodic = Methodic.SingleOrDefault(o => o.Name1 == methodicToImport.Name1);
            }

            localMethodic = existingMethodic;
        }

        public long? MethodicGroupId
        {
            get { return methodicGroupId; }
            set { methodicGroupId = value; }
        }

        public long? MethodicCompatibilityId
        {
            get { return methodicCompatibilityId; }
            set { methodicCompatibilityId = value; }
        }

        public MethodicDescription MethodicToImport
        {
            get { return methodicToImport; }
            set { methodicToImport = value; }
        }

        public bool IsAddMethodicAsNew
        {
            get { return isAddMethodicAsNew; }
            set { isAddMethodicAsNew = value; }
        }

        public bool IsAddMethodicGroupAsNew
        {
            get { return isAddMethodicGroupAsNew; }
            set { isAddMethodicGroupAsNew = value; }
        }

        public bool IsAddMethodicCmptGroupAsNew
        {
            get { return isAddMethodicCmptGroupAsNew; }
            set { isAddMethodicCmptGroupAsNew = value; }
        }

        public bool IsAddFilterFunctionAsNew
        {
            get { return isAddFilterFunctionAsNew; }
            set { isAddFilterFunctionAsNew = value; }
        }

        VirtualizingCollection<Methodic> methodics;
        public VirtualizingCollection<Methodic> Methodics
        {
            get { return methodics; }
        }

        Methodic localMethodic;
        public Methodic LocalMethodic
        {
            get { return localMethodic; }
            set { localMethodic = value; }
        }

        public event EventHandler ImportConfirmed;

        /// <summary>
        /// A new command is built on every read, and its can-execute check ties the confirm button
        /// to LocalMethodic being set.
        /// </summary>
        public Utilities.MVVM.ObjectRelayCommand ConfirmCommand
        {
            get
            {
                return new Utilities.MVVM.ObjectRelayCommand(
                    OnConfirmExecute,
                    OnConfirmCanExecute);
            }
        }
        protected void OnConfirmExecute(object obj)
        {
            // With no handler attached, confirming does nothing.
            if (ImportConfirmed != null) ImportConfirmed(this, EventArgs.Empty);
        }

        protected bool OnConfirmCanExecute(object obj)
        {
            return localMethodic != null;
        }

        private class BiomaterialCorrespondence
        {
            public BiomaterialCorrespondence(BiomaterialDescription biomaterialToImport)
            {

            }
        } 
    }
}
