/*
 * A view model that holds a collection of workspaces and one active workspace among them. It
 * follows the collection's changes, hooking RequestClose on each workspace as it is added and
 * unhooking it on removal. A workspace that asks to close is taken out of the collection. If that
 * workspace was active, the last remaining workspace becomes active, or none.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;

namespace Utilities.MVVM
{
    /// <summary>
    /// Рабочая область, которая держит открытые рабочие области и показывает активную.
    /// </summary>
    public abstract class WorkspaceManagerViewModel<TView> : MultiViewWorkspace<TView>
        where TView : FrameworkElement, new()
    {
        private readonly ObservableCollection<IMultiViewWorkspace> workspaces = new ObservableCollection<IMultiViewWorkspace>();
        private IMultiViewWorkspace activeWorkspace;

        protected WorkspaceManagerViewModel()
        {
            workspaces.CollectionChanged += OnWorkspacesChanged;
        }

        public ObservableCollection<IMultiViewWorkspace> Workspaces
        {
            get { return workspaces; }
        }

        public IMultiViewWorkspace ActiveWorkspace
        {
            get { return activeWorkspace; }
            set
            {
                activeWorkspace = value;
                OnPropertyChanged("ActiveWorkspace");
            }
        }

        public void SetActiveWorkspace(IMultiViewWorkspace workspace)
        {
            ActiveWorkspace = workspace;
        }

        private void OnWorkspacesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A Replace carries both lists, so the incoming workspace is hooked and the outgoing
            // one unhooked.
            if (e.NewItems != null)
                foreach (IMultiViewWorkspace workspace in e.NewItems)
                    workspace.RequestClose += OnWorkspaceRequestClose;
            if (e.OldItems != null)
                foreach (IMultiViewWorkspace workspace in e.OldItems)
                    workspace.RequestClose -= OnWorkspaceRequestClose;
        }

        private void OnWorkspaceRequestClose(object sender, EventArgs e)
        {
            IMultiViewWorkspace workspace = (IMultiViewWorkspace)sender;
            // Removing raises CollectionChanged, which unhooks this handler from the workspace
            // before the active one is reassigned.
            workspaces.Remove(workspace);
            // Example: closing the active third of three workspaces makes the second, now last,
            // active; closing a workspace that is not active leaves ActiveWorkspace as it was.
            if (activeWorkspace == workspace)
                ActiveWorkspace = workspaces.Count > 0 ? workspaces[workspaces.Count - 1] : null;
        }
    }
}
