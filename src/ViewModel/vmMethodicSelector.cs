/*
 * Lets the user pick methodics from a given collection and keeps the chosen ones in an observable
 * collection. The constructor copies the initially selected items into a new ObservableCollection
 * and forwards each later change of it to OnMethodicSelectionChanged. It also builds
 * ConfirmCommand, which passes that collection to OnMethodicSelectionComplete and then closes the
 * workspace. Handlers must be attached before changes or confirmation happen in order to receive
 * them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using Utilities.MVVM;
using MethodicCreationLib.View;
using DataAccess.Entities;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;

namespace MethodicCreationLib.ViewModel
{
    public class vmMethodicSelector<T> : MultiViewWorkspace<viewMethodicSelector>
    {
        #region Events

        /// <summary>
        /// Implementation of OnMethodicSelectionComplete event
        /// </summary>
        public event Action<ICollection<T>> OnMethodicSelectionComplete;

        /// <summary>
        /// Implementation of OnMethodicSelectionChanged event
        /// </summary>
        public event Action<NotifyCollectionChangedEventArgs> OnMethodicSelectionChanged;

        #endregion

        #region Constructors and Initializers

        /// <summary>
        /// Initialize view with list of methodics to select
        /// </summary>
        /// <param name="methodics">list of methodics to select</param>
        public vmMethodicSelector(ICollection<T> methodics, IEnumerable<T> selectedmethodics)
        {
            DisplayName = "Выбор методик";
            // The initial selection is copied into a fresh collection, so additions and removals
            // here leave the caller's enumerable untouched and can be observed by the view.
            ObservableCollection<T> oc = new ObservableCollection<T>();
            
            Methodics = methodics;
            foreach (var methodic in selectedmethodics)
                oc.Add(methodic);

            SelectedMethodics = oc;
            OnPropertyChanged<vmMethodicSelector<T>>(o => o.SelectedMethodics);
            // The handler is bound to this collection instance only, so changes are forwarded only
            // while SelectedMethodics still refers to it.
            SelectedMethodics.CollectionChanged += (sender, args) =>
            {
                // With no subscriber attached, the change is simply dropped.
                if (OnMethodicSelectionChanged != null) OnMethodicSelectionChanged(args);
            };

            ConfirmCommand = new ObjectRelayCommand(a =>
            {
                if (OnMethodicSelectionComplete != null) {
                    // The live collection is passed rather than a copy, so the handler sees the
                    // same object the view edits.
                    OnMethodicSelectionComplete(SelectedMethodics);
                }
                // Closing runs after notification and also runs when nobody is subscribed, so
                // confirming always ends the dialog.
                CloseCommand.Execute(null);
            });
        }

        #endregion

        #region Properties

        private ObjectRelayCommand confirmCommand;
        /// <summary>
        /// Command to assign methodics
        /// </summary>
        public ObjectRelayCommand ConfirmCommand {
            get { return confirmCommand; }
            set { confirmCommand = value; }
        }

        /// <summary>
        /// Methodics to select 
        /// </summary>
        private ICollection<T> methodics;
        public ICollection<T> Methodics {
            get { return methodics; }
            set { methodics = value; }
        }

        /// <summary>
        /// Collection of currently selected methodics
        /// </summary>
        private ObservableCollection<T> selectedMethodics;
        public ObservableCollection<T> SelectedMethodics {
            get { return selectedMethodics; }
            set { selectedMethodics = value; }
        }

        #endregion
    }
}
