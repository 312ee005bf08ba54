using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Autodesk.Mechatronics.CommonCtrls
{
    /// <summary>
    /// An observable collection that also tells whether any of its items differs from its
    /// counterpart on the other side.
    /// </summary>
    public class ObservableCollectionEx<T> : ObservableCollection<T>
    {
        private bool _hasDifferences;

        public ObservableCollectionEx()
        {
        }

        public ObservableCollectionEx(IEnumerable<T> items)
            : base(items)
        {
        }

        public bool HasDifferences
        {
            get { return _hasDifferences; }
            set
            {
                if (_hasDifferences == value)
                    return;
                _hasDifferences = value;
                OnPropertyChanged(new PropertyChangedEventArgs("HasDifferences"));
            }
        }
    }
}
