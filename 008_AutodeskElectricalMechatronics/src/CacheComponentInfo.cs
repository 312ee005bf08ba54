/*
 * Caches finder data by old component handle string and hands each entry out once, because
 * retrieving an entry also removes it.
 */
using System.Collections.Specialized;

namespace Autodesk.Electrical.Mechatronics
{
    internal class CacheComponentInfo
    {
        private OrderedDictionary _compHdlToCompData = new OrderedDictionary();
        public void AddCompDataToCache(string oldCompHdl, FinderDataItem compData)
        {
            // An existing entry for the same handle is overwritten.
            _compHdlToCompData[oldCompHdl] = compData;
        }

        public FinderDataItem RetrieveCompDataFromCache(string oldCompHdl)
        {
            // A null handle or a missing key returns null; after a hit, a second retrieve returns
            // null.
            if (oldCompHdl != null && _compHdlToCompData.Contains(oldCompHdl))
            {
                FinderDataItem data = _compHdlToCompData[oldCompHdl] as FinderDataItem;
                _compHdlToCompData.Remove(oldCompHdl);
                return data;
            }

            return null;
        }

        public void Clear()
        {
            _compHdlToCompData.Clear();
        }
    }
}
