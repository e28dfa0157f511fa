using System.Windows;
using System.Windows.Controls;
using MethodicDescriptionLib;

namespace MethodicCreationLib.ViewBase
{
    /// <summary>
    /// Interaction logic for viewNamedDescrRecordList.xaml
    /// </summary>
    public partial class viewNamedDescrRecordList : UserControl
    {
        #region Constructor and Initialization
        /// <summary>
        /// Initializes a new instance of the viewNamedDescrRecordList class.
        /// </summary>
        public viewNamedDescrRecordList()
        {
            InitializeComponent();
        }
        #endregion Constructor and Initialization
    }
}
