/*
 * View model for a list of SpecialMethodic records, each with a DeployPassword, and for the
 * Methodic rows tied to the selected record through their IdSpecial field. The constructor wires
 * three commands and loads every SpecialMethodic into Entities. Add and Remove save or delete
 * records at once, then mirror the change in Entities. The methodic command opens a selector
 * dialog and, on completion, rewrites IdSpecial on the affected Methodic rows. Row editing calls
 * pass through to the entity.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using ControlLibrary.Popups;
using DataAccess.Entities;
using DataAccess.Providers;
using MethodicCreationLib.View;
using Utilities.MVVM;
using Utilities.DataVirtualization;

namespace MethodicCreationLib.ViewModel
{
    public class vmSpecialMethodicPasswordList : MultiViewWorkspace<viewSpecialMethodicPasswordList>
    {
        /// <summary>
        /// Null until a row is chosen. While it is null, AddMethodicCommand is disabled.
        /// </summary>
        SpecialMethodic selectedSpecial;

        #region Commands
        public ObjectRelayCommand AddCommand
        {
            get;
            set;
        }

        public ObjectRelayCommand AddMethodicCommand
        {
            get;
            set;
        }

        public ObjectRelayCommand RemoveCommand
        {
            get;
            set;
        }
        #endregion

        public SpecialMethodic SelectedSpecial
        {
            get { return selectedSpecial; }
            set
            {
                selectedSpecial = value;
                // Signals SelectionMethodicList rather than SelectedSpecial, so bound views reload
                // the methodics of the new selection.
                OnPropertyChanged<vmSpecialMethodicPasswordList>(o => o.SelectionMethodicList);
            }
        }

        /// <summary>
        /// The multi-selection that RemoveCommand deletes. The command is enabled only while this
        /// holds items.
        /// </summary>
        public ObservableCollection<SpecialMethodic> SelectedSpecialList
        {
            get;
            set;
        }

        public ObservableCollection<SpecialMethodic> Entities { get; private set; }

        public vmSpecialMethodicPasswordList()
        {
            AddCommand = new ObjectRelayCommand(a =>
                {
                    // The record is saved once with a temporary GUID password. DeployPassword is
                    // then replaced by the record's Id as text (Id 42 gives "42") and saved again.
                    SpecialMethodic newSpecialMethodic = new SpecialMethodic{DeployPassword = Guid.NewGuid().ToString(), Name = "Новое имя"};                 
                    newSpecialMethodic.Save();
                    newSpecialMethodic.DeployPassword = newSpecialMethodic.Id.ToString();
                    newSpecialMethodic.Save();
                    Entities.Add(newSpecialMethodic);
                    OnPropertyChanged<vmSpecialMethodicPasswordList>(o => o.Entities);
                });

            RemoveCommand = new ObjectRelayCommand(a =>
                {
                    // Items are copied to an array and deleted from storage during the first pass.
                    // They are removed from Entities only after the loop over SelectedSpecialList
                    // has ended.
                    var itemsForRemove = new SpecialMethodic[SelectedSpecialList.Count];
                    int i = 0;
                    foreach (SpecialMethodic specialMethodic in SelectedSpecialList)
                    {
                        itemsForRemove[i++] = specialMethodic;
                        specialMethodic.Delete();
                    }
                    foreach (SpecialMethodic specialMethodic in itemsForRemove)
                    {
                        Entities.Remove(specialMethodic);
                    }
                    OnPropertyChanged<vmSpecialMethodicPasswordList>(o => o.Entities);
                },
                a => SelectedSpecialList.Count > 0);

            AddMethodicCommand = new ObjectRelayCommand(a =>
                {
                    // Candidates are grouped methodics whose IdSpecial is -1 or equals the
                    // selected record's Id. They are read lazily through a virtualizing
                    // collection.
                    ItemsProvider<notspecialmethodicsbygroup> itemProvider = new ItemsProvider<notspecialmethodicsbygroup>(o => o.IdSpecial == -1 || o.IdSpecial == SelectedSpecial.Id);
                    SubSonic.Query.SqlQuery query = itemProvider.ConstructQuery();
                    VirtualizingCollection<notspecialmethodicsbygroup> potentialMethodics = new VirtualizingCollection<notspecialmethodicsbygroup>(itemProvider);

                    IEnumerable<notspecialmethodicsbygroup> itemsForRemove;
                    // The candidate rows that match methodics already in the group are passed to
                    // the dialog along with the candidates. An empty group gives an empty list.
                    if (SelectedSpecial.Methodics.Count() > 0)
                        itemsForRemove = SelectedSpecial.Methodics.Join(notspecialmethodicsbygroup.All(), sel => sel.Id, spec => spec.Id, (sel, spec) => spec);
                    else
                        itemsForRemove = new List<notspecialmethodicsbygroup>();

                    if ((potentialMethodics.Count == 0) && itemsForRemove.Count() == 0)
                    {
                        MessageBox.Show("Нет ни одной не уникальной методики");
                        return;
                    }
                    vmMethodicSelector<notspecialmethodicsbygroup> dialog = new vmMethodicSelector<notspecialmethodicsbygroup>(potentialMethodics, itemsForRemove);
                    // Each current member missing from the selection gets IdSpecial null and is
                    // saved. A member that is still selected is dropped from selected, so only new
                    // picks reach the adding step.
                    dialog.OnMethodicSelectionComplete += selected =>
                        {
                            //Удаляем  все редактируемые методики которые мы добавили
                            foreach (Methodic methodic in SelectedSpecial.Methodics)
                            {
                                notspecialmethodicsbygroup founded = null;
                                foreach (notspecialmethodicsbygroup groupMethodic in selected)
                                {
                                    if (methodic.Id == groupMethodic.Id)
                                    {
                                        founded = groupMethodic;
                                        break;
                                    }
                                }
                                if (founded == null)
                                {
                                    methodic.IdSpecial = null;
                                    methodic.Save();
                                }
                                else
                                {
                                    //Уже есть в текущей группе
                                    selected.Remove(founded);
                                }
                            }
                            //Добавляем выбранные методики
                            if (selected.Count > 0)
                            {
                                // Remaining picks are matched by Id against Methodic.All(), and
                                // each match is saved with the selected record's Id. Example:
                                // group {1,2} and picks {2,3} give 1 cleared, 2 kept and 3 added.
                                var addCollection = selected.Join(Methodic.All(), sel => sel.Id, spec => spec.Id, (sel, spec) => spec);
                                foreach (Methodic addItem in addCollection)
                                {
                                    addItem.IdSpecial = SelectedSpecial.Id;
                                    addItem.Save();
                                }
                            }
                            // Bound views re-read the group's methodics after the change.
                            OnPropertyChanged<vmSpecialMethodicPasswordList>(o => o.SelectionMethodicList);
                        };
                    PopupDialog.Show(dialog);
                }, a => SelectedSpecial != null);

            this.DisplayName = "Уникальные методики";
            Entities = new ObservableCollection<SpecialMethodic>();
            foreach (SpecialMethodic specialMethodic in SpecialMethodic.All())
            {
                Entities.Add(specialMethodic);
            }
            SelectedSpecialList = new ObservableCollection<SpecialMethodic>();
        }

        public IQueryable<Methodic> SelectionMethodicList
        {
            get
            {
                // There is no null check here, so a selection must exist before this is read.
                return SelectedSpecial.Methodics;                
            }
        }

        /// <summary>
        /// BeginEdit and CancelEdit act on SelectedSpecial, while CommitEdit ends the edit on
        /// whichever record it is given.
        /// </summary>
        internal void BeginEdit()
        {
            SelectedSpecial.BeginEdit();
        }

        internal void CancelEdit()
        {
            SelectedSpecial.CancelEdit();
        }

        internal void CommitEdit(SpecialMethodic edited)
        {
            edited.EndEdit();
        }
    }
}
