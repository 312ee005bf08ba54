using System;
using System.Collections.Generic;
using Autodesk.Mechatronics.Core;

namespace Autodesk.Mechatronics.CommonCtrls
{
    /// <summary>
    /// One cell of a grid row: its value, and whether it differs from the same cell of the row it
    /// is compared to.
    /// </summary>
    internal class ComparableObjectPropertyValue : BindableBase
    {
        private bool _isDifferent;

        public ComparableObjectPropertyValue(object value)
        {
            Value = value;
        }

        public object Value { get; private set; }

        public bool IsDifferent
        {
            get { return _isDifferent; }
            set { SetProperty(ref _isDifferent, value); }
        }

        public override string ToString()
        {
            return Value == null ? string.Empty : Value.ToString();
        }
    }

    /// <summary>
    /// A grid row of one side of the design (a component's details or a wire) that can be compared
    /// with the row of the same element on the other side. Cells are named by their column header.
    /// </summary>
    internal abstract class ComparableObject<T> : BindableBase where T : ComparableObject<T>
    {
        private readonly List<string> _columns = new List<string>();
        private readonly Dictionary<string, ComparableObjectPropertyValue> _values =
            new Dictionary<string, ComparableObjectPropertyValue>();
        private readonly Dictionary<string, int> _exchangeFlags = new Dictionary<string, int>();
        private T _objectComparedTo;
        private bool _objectComparedToSelected;
        private bool _isSelected;

        protected ComparableObject(CompositeElementId elementId)
        {
            ElementId = elementId;
        }

        /// <summary>The element of this row; a row stands for one side, so only one id is set.</summary>
        public CompositeElementId ElementId { get; private set; }

        /// <summary>The row of the same element on the other side, or null.</summary>
        public T ObjectComparedTo
        {
            get { return _objectComparedTo; }
        }

        /// <summary>True while a cell of the compared row is selected, so this row is highlighted.</summary>
        public bool ObjectComparedToSelected
        {
            get { return _objectComparedToSelected; }
            set { SetProperty(ref _objectComparedToSelected, value); }
        }

        /// <summary>True when the whole row is selected.</summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }

        /// <summary>True when a cell that can be taken over from the other side differs.</summary>
        public bool HasDiffPropsToExchange
        {
            get
            {
                foreach (KeyValuePair<string, int> flag in _exchangeFlags)
                {
                    if (_values[flag.Key].IsDifferent)
                        return true;
                }
                return false;
            }
        }

        /// <summary>The state column's text: local only, peer only, linked, or linked with differences.</summary>
        public string StateDescription
        {
            get
            {
                if (_objectComparedTo == null)
                    return ElementId.PeerId != UIntPtr.Zero ? Util.UnlinkedCompsMarker : Util.LocalCompsMarker;

                foreach (ComparableObjectPropertyValue value in _values.Values)
                {
                    if (value.IsDifferent)
                        return Resources.StringResource.LinkedWithDiffComps;
                }
                return Resources.StringResource.LinkedComps;
            }
        }

        /// <summary>The cell of the column with the given header, or null when there is none.</summary>
        public ComparableObjectPropertyValue GetPropertyValue(string columnName)
        {
            ComparableObjectPropertyValue value;
            if (columnName == null || !_values.TryGetValue(columnName, out value))
                return null;
            return value;
        }

        /// <summary>True when the column's value can be taken over from the other side.</summary>
        public bool CanExchangeProp(string columnName)
        {
            return columnName != null && _exchangeFlags.ContainsKey(columnName);
        }

        /// <summary>
        /// Pairs this row with the row of the other side and marks the cells whose values differ in
        /// both.
        /// </summary>
        public void CompareWith(T other)
        {
            _objectComparedTo = other;
            other._objectComparedTo = (T)this;
            foreach (string column in _columns)
            {
                ComparableObjectPropertyValue otherValue = other.GetPropertyValue(column);
                bool different = otherValue != null &&
                    !string.Equals(_values[column].ToString(), otherValue.ToString(), StringComparison.Ordinal);
                _values[column].IsDifferent = different;
                if (otherValue != null)
                    otherValue.IsDifferent = different;
            }
        }

        /// <summary>Adds a cell; exchangeFlag is the property's flag when it can be taken over, else 0.</summary>
        protected ComparableObjectPropertyValue AddProperty(string columnName, object value, int exchangeFlag = 0)
        {
            var propValue = new ComparableObjectPropertyValue(value);
            _columns.Add(columnName);
            _values[columnName] = propValue;
            if (exchangeFlag != 0)
                _exchangeFlags[columnName] = exchangeFlag;
            return propValue;
        }

        /// <summary>
        /// The flags of the differing properties that can be taken over: of the named column, or of
        /// the whole row when columnName is null.
        /// </summary>
        protected int GetExchangeFlags(string columnName)
        {
            int flags = 0;
            foreach (KeyValuePair<string, int> flag in _exchangeFlags)
            {
                if ((columnName == null || columnName == flag.Key) && _values[flag.Key].IsDifferent)
                    flags |= flag.Value;
            }
            return flags;
        }
    }
}
