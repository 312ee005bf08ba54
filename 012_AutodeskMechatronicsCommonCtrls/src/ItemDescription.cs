/*
 * Pairs display text with a list of sort keys, so that tree items sort first by their keys and
 * then by their text. Keys are either ItemSortOrder values or other objects compared as strings.
 * Items given no keys share one lazily created default list holding ItemSortOrder.Default.
 */
using Autodesk.Mechatronics.Core;
using System;
using System.Collections.Generic;

namespace Autodesk.Mechatronics.CommonCtrls
{
    /// <summary>
    /// Represents the description of an item used for display and sorting
    /// </summary>
    internal class ItemDescription : IComparable
    {
        public ItemDescription(string description, List<object> orders = null)
        {
            _description = description;

            // A null or empty orders list falls back to the shared default list. Changing Orders
            // on such an instance changes it for every other default instance too.
            if (orders == null || orders.Count == 0)
                _orders = DefaultSortOrders;
            else
                _orders = orders;
        }

        public List<object> Orders
        {
            get { return _orders; }
        }

        private static List<object> DefaultSortOrders
        {
            get
            {
                if (_defaultOrders == null)
                    _defaultOrders = new List<object>() { ItemSortOrder.Default };

                return _defaultOrders;
            }
        }

        public override string ToString()
        {
            return _description;
        }

        #region IComparable Members
        /// <summary>
        /// Compares keys position by position over the shorter list. For example, with 2 keys
        /// against 1, only the first keys are compared. If that position holds an ItemSortOrder on
        /// one side but not the other, key comparison stops and the description decides.
        /// </summary>
        public int CompareTo(object obj)
        {
            ItemDescription other = obj as ItemDescription;
            // Any object that is not an ItemDescription, including null, sorts after this one.
            if (other == null)
                return -1;

            List<object> otherOrders = other.Orders;
            int minCount = otherOrders.Count;
            if (minCount > _orders.Count)
                minCount = _orders.Count;

            for (int i = 0; i < minCount; ++i)
            {
                if (_orders[i] is ItemSortOrder)
                {
                    ItemSortOrder order = (ItemSortOrder)_orders[i];
                    if (!(otherOrders[i] is ItemSortOrder))
                        break;

                    ItemSortOrder otherOrder = (ItemSortOrder)otherOrders[i];
                    if (order < otherOrder)
                        return -1;
                    else if (order > otherOrder)
                        return 1;
                }
                else
                {
                    if (otherOrders[i] is ItemSortOrder)
                        break;

                    // Keys that are not ItemSortOrder are compared through
                    // Util.StringCompareNatural on their ToString text. The first unequal position
                    // decides the result.
                    int ret = Util.StringCompareNatural(_orders[i].ToString(),
                        otherOrders[i].ToString());
                    if (ret != 0)
                        return ret;
                }
            }

            // Sort with description
            return Util.StringCompareNatural(_description, other.ToString());
        }
        #endregion

        private string _description;
        private List<object> _orders;
        private static List<object> _defaultOrders;
    }
}
