/*
 * Lists the user accounts of one user system through a virtualizing collection fed by a
 * UsersProvider. Each edit view model receives that user system before the base edit
 * initialization runs.
 */
using System;
using System.Windows;
using DataAccess.Entities;
using DataAccess.Enums;
using DataAccess.Providers;
using MethodicCreationLib.BaseViewModels;
using MethodicCreationLib.View;
using Utilities.DataVirtualization;

namespace MethodicCreationLib.ViewModel
{
    public class vmUserList<T, V> : vmRecordList<User, viewUsers, T, V> where T : vmUserRecordEdit<V>, new()
        where V : FrameworkElement, new()
    {
        private E_UserSystem _userSystem;

        public vmUserList(E_UserSystem userSystem)
        {
            try {
                _userSystem = userSystem;
                records = new VirtualizingCollection<User>(new UsersProvider(userSystem));
                DisplayName = "Учётные записи пользователей";
                RecordName = "Учётная запись";
            } catch(Exception e) {
                new CommonLib.UnknownException(e);
            }
        }

        protected override void InitializeEdit(T vmEdit, User record)
        {
            // Set first so that the user system is already known when base initialization loads
            // the record.
            vmEdit.InitializeUserSystem(_userSystem);
            base.InitializeEdit(vmEdit, record);
        }
    }
}
