using System.Windows.Controls;

namespace ControlLibrary.DataGridExtensions
{
    public class SortableDataGrid : DataGrid
    {
    }
}

namespace ControlLibrary.DataGridExtensions.DataGridFilters
{
    public class FilteredDataGrid : DataGrid
    {
    }
}
