/*
 * A titled view model that can ask its owner to close it, through a command or a call, by raising
 * RequestClose.
 */
using System;

namespace Utilities.MVVM
{
    public abstract class WorkspaceViewModel : ViewModelBase
    {
        private string displayName;

        public string DisplayName
        {
            get { return displayName; }
            protected set
            {
                displayName = value;
                OnPropertyChanged("DisplayName");
            }
        }

        public ObjectRelayCommand CloseCommand
        {
            // Each read builds a new command, which ignores its parameter and is always enabled.
            get { return new ObjectRelayCommand(o => OnRequestClose()); }
        }

        public event EventHandler RequestClose;

        protected virtual void OnRequestClose()
        {
            EventHandler handler = RequestClose;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
