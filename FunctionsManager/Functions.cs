/*
 * Two kinds of menu function: one that reports a workspace type and creates the workspace on
 * request, and one that just runs an action. Both only hold a delegate from the caller and do
 * nothing until they are invoked.
 */
using System;
using Utilities.MVVM;

namespace FunctionsManager.Functions
{
    /// <summary>
    /// Функция, которую выполняет пункт меню.
    /// </summary>
    public abstract class MenuFunction
    {
    }

    /// <summary>
    /// Открывает рабочую область заданного типа.
    /// </summary>
    public class VisualFunction : MenuFunction
    {
        /// <summary>
        /// Invoked again on every CreateWorkspace call; whether each call returns a new workspace
        /// depends on the delegate.
        /// </summary>
        private readonly Func<IMultiViewWorkspace> createWorkspace;

        public VisualFunction(Type workspaceType, Func<IMultiViewWorkspace> createWorkspace)
        {
            WorkspaceType = workspaceType;
            this.createWorkspace = createWorkspace;
        }

        /// <summary>
        /// Available without invoking the factory, so callers can compare it against the types of
        /// workspaces that are already open.
        /// </summary>
        public Type WorkspaceType { get; private set; }

        public IMultiViewWorkspace CreateWorkspace()
        {
            return createWorkspace();
        }
    }

    /// <summary>
    /// Выполняет действие без рабочей области.
    /// </summary>
    public class CustomActionVisualFunction : MenuFunction
    {
        private readonly Action action;

        public CustomActionVisualFunction(Action action)
        {
            this.action = action;
        }

        public void ExecuteCustomAction()
        {
            action();
        }
    }
}
