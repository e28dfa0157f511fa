// Stand-in for the old Microsoft ribbon library (Microsoft.Windows.Controls.Ribbon, not served by any registry):
// a routed command whose CanExecute and Executed events are reached through a class command binding on Window.
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Microsoft.Windows.Controls.Ribbon
{
    public class RibbonCommand : RoutedUICommand
    {
        public RibbonCommand()
        {
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(this,
                (s, e) => { if (Executed != null) Executed(s, e); },
                (s, e) => { if (CanExecute != null) CanExecute(s, e); }));
        }

        public event CanExecuteRoutedEventHandler CanExecute;

        public event ExecutedRoutedEventHandler Executed;

        public ImageSource SmallImageSource { get; set; }
    }
}
