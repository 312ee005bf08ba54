/*
 * Lets the user pick one row from a grid of candidate attribute sets. The constructor turns each
 * list of strings into a record numbered by its position and passes the records to a lazily
 * created view model that is also the binding context. It then locks the grid columns. Selecting a
 * row copies that record's ID into the view model, and callers read it through
 * UserAttributeChoiceIndex once the dialog closes.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Shell;

namespace Autodesk.Electrical.XamlDialogs
{
    public class WireNumExistingAttributeChoiceViewModel
    {
        /// <summary>
        /// Stays 0 until a row is selected, so a dialog closed without a selection reports the
        /// first row.
        /// </summary>
        private int _userAttributeChoiceIndex;
        private List<UserAttributeRecord> _attributeChoiceList;

        public int UserAttributeChoiceIndex
        {
            get => _userAttributeChoiceIndex;
            set => _userAttributeChoiceIndex = value;
        }
        
        public List<UserAttributeRecord> AttributeChoiceList {  
            get => _attributeChoiceList; 
            set => _attributeChoiceList = value;
        }

        /// <summary>
        /// One grid row. ID is the record's position in the constructor's input, so the third list
        /// gets ID 2 and the ID indexes straight back into that list.
        /// </summary>
        public class UserAttributeRecord
        {
            public int ID { get; set; }
            public string W01USER { get; set; }
            public string W02USER { get; set; }
            public string W03USER { get; set; }
            public string W04USER { get; set; }
            public string W05USER { get; set; }
            public string W06USER { get; set; }
            public string W07USER { get; set; }
            public string W08USER { get; set; }
            public string W09USER { get; set; }
            public string W10USER { get; set; }
        }
    }
    /// <summary>
    /// Interaction logic for WireNumExistingAttributeChoiceDialog.xaml
    /// </summary>
    public partial class WireNumExistingAttributeChoiceDialog : Window
    {
        private WireNumExistingAttributeChoiceViewModel _viewModel;

        /// <summary>
        /// Each inner list needs at least ten entries, because reading attributes[9] on a shorter
        /// list throws ArgumentOutOfRangeException. Entries past the tenth are ignored.
        /// </summary>
        public WireNumExistingAttributeChoiceDialog(List<List<string>> attributeChoiceList)
        {
            InitializeComponent();
            DataContext = ViewModel;

            List<WireNumExistingAttributeChoiceViewModel.UserAttributeRecord> userAttributeRecordList = new List<WireNumExistingAttributeChoiceViewModel.UserAttributeRecord>();
            // Counts rows so each ID matches its index in attributeChoiceList.
            int newIndex = 0;
            foreach (List<string> attributes in attributeChoiceList)
            {
                WireNumExistingAttributeChoiceViewModel.UserAttributeRecord currRec = new WireNumExistingAttributeChoiceViewModel.UserAttributeRecord();
                currRec.ID = newIndex;
                currRec.W01USER = attributes[0];
                currRec.W02USER = attributes[1];
                currRec.W03USER = attributes[2];
                currRec.W04USER = attributes[3];
                currRec.W05USER = attributes[4];
                currRec.W06USER = attributes[5];
                currRec.W07USER = attributes[6];
                currRec.W08USER = attributes[7];
                currRec.W09USER = attributes[8];
                currRec.W10USER = attributes[9];
                userAttributeRecordList.Add(currRec);
                newIndex++;
            }
            ViewModel.AttributeChoiceList = userAttributeRecordList;

            // Turns off reordering, resizing and sorting on every column defined for the grid.
            foreach (DataGridColumn column in AttributeChoiceDataGrid.Columns)
            {
                column.CanUserReorder = false;
                column.CanUserResize = false;
                column.CanUserSort = false;
            }
        }

        public void SetParentWindow(nint parent)
        {
            var helper = new System.Windows.Interop.WindowInteropHelper(this);
            helper.Owner = parent;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        /// <summary>
        /// Only added items are handled, so deselecting a row keeps the earlier choice. If several
        /// rows are added at once, the last one's ID wins.
        /// </summary>
        private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            foreach(WireNumExistingAttributeChoiceViewModel.UserAttributeRecord addedItem in e.AddedItems)
            {
                ViewModel.UserAttributeChoiceIndex = addedItem.ID;
            }
        }

        public WireNumExistingAttributeChoiceViewModel ViewModel
        {
            get
            {
                if (_viewModel is null)
                    _viewModel = new WireNumExistingAttributeChoiceViewModel();
                return _viewModel;
            }
        }

        /// <summary>
        /// Read-only pass-through so callers get the chosen index without touching the view model.
        /// </summary>
        public int UserAttributeChoiceIndex
        {
            get => ViewModel.UserAttributeChoiceIndex;
        }
    }
}
