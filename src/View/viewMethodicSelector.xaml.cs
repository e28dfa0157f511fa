/*
 * Keeps a list box's multiple selection in step with the DataContext's SelectedMethodics list,
 * reading that list by reflection so that any record type works. On load, it selects each shown
 * item whose Id appears in the list. Later changes remove, by Id, whatever the list box deselected
 * and add whatever it selected.
 */
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DataAccess.Entities;

namespace MethodicCreationLib.View
{
    /// <summary>
    /// Interaction logic for viewMethodicSelector.xaml. Its DataContext is a vmMethodicSelector of some record type:
    /// the list's selection is kept in its SelectedMethodics, records being the same when their Id is.
    /// </summary>
    public partial class viewMethodicSelector : UserControl
    {
        private bool isLoadingSelection;

        public viewMethodicSelector()
        {
            InitializeComponent();
            Loaded += viewMethodicSelector_Loaded;
        }

        private IList SelectedMethodics
        {
            // A DataContext without a SelectedMethodics property makes GetProperty return null and
            // this line throw.
            get { return DataContext == null ? null : (IList)DataContext.GetType().GetProperty("SelectedMethodics").GetValue(DataContext, null); }
        }

        private void viewMethodicSelector_Loaded(object sender, RoutedEventArgs e)
        {
            IList selected = SelectedMethodics;
            if (selected == null)
                return;
            isLoadingSelection = true;
            lbMethodics.SelectedItems.Clear();
            foreach (IBasicRecord methodic in lbMethodics.Items)
                if (selected.Cast<IBasicRecord>().Any(s => s.Id == methodic.Id))
                    lbMethodics.SelectedItems.Add(methodic);
            isLoadingSelection = false;
        }

        private void lbMethodics_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            IList selected = SelectedMethodics;
            if (selected == null || isLoadingSelection)
                return;
            foreach (IBasicRecord removed in e.RemovedItems)
                foreach (IBasicRecord same in selected.Cast<IBasicRecord>().Where(s => s.Id == removed.Id).ToList())
                    selected.Remove(same);
            foreach (IBasicRecord added in e.AddedItems)
                selected.Add(added);
        }
    }
}
