using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace Utilities.MVVM
{
    public interface IMultiViewWorkspace
    {
        string DisplayName { get; }
        FrameworkElement Content { get; }
        ObjectRelayCommand CloseCommand { get; }
        event EventHandler RequestClose;
    }

    /// <summary>
    /// Рабочая область со своим представлением; на его место может временно встать дочерняя рабочая область.
    /// </summary>
    public abstract class MultiViewWorkspace<TView> : WorkspaceViewModel, IMultiViewWorkspace
        where TView : FrameworkElement, new()
    {
        private FrameworkElement content;
        private readonly Stack<FrameworkElement> previousContent = new Stack<FrameworkElement>();

        /// <summary>
        /// То, что рабочая область показывает сейчас. Представление создаётся при первом обращении, с DataContext = this.
        /// </summary>
        public FrameworkElement Content
        {
            get
            {
                if (content == null)
                    content = new TView { DataContext = this };
                return content;
            }
        }

        protected void ChangeContent(IMultiViewWorkspace workspace)
        {
            previousContent.Push(Content);
            content = workspace.Content;
            OnPropertyChanged("Content");
        }

        protected void RestorePreviousContent()
        {
            if (previousContent.Count == 0)
                return;
            content = previousContent.Pop();
            OnPropertyChanged("Content");
        }
    }
}
