/*
 * Caches converted component, terminal, connector and pin records under DocHdlData keys, so later
 * lookups by drawing handle need no new conversion. CacheCompData sorts each record into one of
 * three dictionaries by runtime type and also files it under every valid occurrence handle passed
 * in. Ordinary components also get their pins copied into a pin dictionary, one copy per pin
 * handle. GetCachedCompData checks the component, terminal and connector dictionaries in that
 * order, and GetCachedCompPinData builds on it to return pin data. Lookups depend on how
 * DocHdlData implements equality and hashing, since it is the key type.
 */
using Autodesk.Electrical.Data;
using Autodesk.Mechatronics.Core;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Autodesk.Electrical.Mechatronics
{
    class MtDataCacheHelper
    {
        /// <summary>
        /// Holds ordinary records (neither terminal nor connector), keyed by the record's own
        /// handle and by each occurrence handle.
        /// </summary>
        private OrderedDictionary _compHdlToCompData = new OrderedDictionary();
        /// <summary>
        /// Holds per-handle copies of ordinary component pins, filled by CachePinData.
        /// </summary>
        private OrderedDictionary _pinHdlToPinData = new OrderedDictionary();
        /// <summary>
        /// Holds terminal records (TerminalData or any subclass), keyed the same way as
        /// _compHdlToCompData.
        /// </summary>
        private OrderedDictionary _termHdlToTermData = new OrderedDictionary();
        /// <summary>
        /// Holds connector records, where each value is a Collection&lt;ComponentData&gt; because
        /// records sharing a handle are appended rather than replaced.
        /// </summary>
        private OrderedDictionary _compHdlToConnectorData = new OrderedDictionary();

        /// <summary>
        /// This method processes the component data and caches the converted 
        /// Mechatronics component data object.
        /// </summary>
        public bool CacheCompData(ComponentData compData, Collection<ComponentOcc> compOccs)
        {
            // Returns false only when the record, its handle, or the handle's validity check
            // fails; otherwise it returns true after caching. Terminal and ordinary entries under
            // an existing key are overwritten.
            if (compData != null && compData.DocHdl != null && compData.DocHdl.IsValid())
            {
                // The key is a new DocHdlData built from DocIndex and Handle, not the record's own
                // DocHdl object.
                DocHdlData compDataDocHdl = new DocHdlData(compData.DocHdl.DocIndex, compData.DocHdl.Handle);
                if (IsTerminalType(compData))
                {
                    _termHdlToTermData[compDataDocHdl] = compData;
                    CacheCompOccs(compData, _termHdlToTermData, compOccs);
                }
                else if (IsConnectorType(compData))
                {
                    // An existing list is extended, so caching the same connector again adds a
                    // second entry to it.
                    Collection<ComponentData> data = _compHdlToConnectorData[compDataDocHdl] as Collection<ComponentData>;
                    if (data == null)
                    {
                        data = new Collection<ComponentData>();
                    }
                    data.Add(compData);
                    _compHdlToConnectorData[compDataDocHdl] = data;
                    CacheConnectorCompOccs(compData, _compHdlToConnectorData, compOccs);
                }
                else
                {
                    _compHdlToCompData[compDataDocHdl] = compData;
                    CacheCompOccs(compData, _compHdlToCompData, compOccs);

                    // Only ordinary components have their pins cached. Terminal pins are built on
                    // request, and connector pins are found in the connector records.
                    CachePinData(compData);
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns a ComponentData for component or terminal hits, a
        /// Collection&lt;ComponentData&gt; for connector hits, and null for a null key or a miss.
        /// Because of the check order, a key present in both the component and connector
        /// dictionaries returns the component record.
        /// </summary>
        public object GetCachedCompData(DocHdlData compDocHdl)
        {
            if (compDocHdl != null)
            {
                if (_compHdlToCompData.Contains(compDocHdl))
                {
                    return _compHdlToCompData[compDocHdl] as ComponentData;
                }

                if (_termHdlToTermData.Contains(compDocHdl))
                {
                    return _termHdlToTermData[compDocHdl] as ComponentData;
                }

                if (_compHdlToConnectorData.Contains(compDocHdl))
                {
                    return _compHdlToConnectorData[compDocHdl] as Collection<ComponentData>;
                }
            }
            return null;
        }

        /// <summary>
        /// The out parameter receives the record that was examined; for connector lists, that is
        /// the last record walked. Connector lists return the first pin with a handle equal to
        /// compPinDocHdl. Terminals build a pin from level data, using compPinName as the terminal
        /// number along with the description. Ordinary components return the cached pin copy, the
        /// same object on each call. compPinName and compPinDescription matter only for terminals.
        /// </summary>
        public ComponentPinData GetCachedCompPinData(DocHdlData compDataDocHdl, DocHdlData compPinDocHdl, string compPinName, string compPinDescription, out ComponentData compData)
        {
            compData = null;
            //first, get out the component data
            object obj = GetCachedCompData(compDataDocHdl);
            if (obj != null)
            {
                // Only the connector dictionary stores collections, so this test selects the
                // connector path.
                if (obj is ICollection<ComponentData>)
                {
                    foreach (ComponentData data in obj as Collection<ComponentData>)
                    {
                        compData = data;

                        if (compData != null && compPinDocHdl != null)
                        {
                            //second, create new pin data based on cached component data
                            if (IsConnectorType(compData))
                            {
                                ComponentPinData retPinData = CreateConnectorPinData(compData as ConnectorCompData, compPinDocHdl);
                                if (retPinData != null)
                                {
                                    return retPinData;
                                }
                            }
                        }
                    }
                }
                else
                {
                    compData = obj as ComponentData;
                    if (compData != null && compPinDocHdl != null)
                    {
                        if (IsTerminalType(compData))
                        {
                            return CreateTerminalPinData(compData as TerminalData, compPinDocHdl, compPinName, compPinDescription);
                        }
                        else if (_pinHdlToPinData.Contains(compPinDocHdl))
                        {
                            return _pinHdlToPinData[compPinDocHdl] as ComponentPinData;
                        }
                    }
                }

            }
            return null;
        }

        public void Clear()
        {
            _compHdlToCompData.Clear();
            _pinHdlToPinData.Clear();
            _termHdlToTermData.Clear();
            _compHdlToConnectorData.Clear();
        }

        /// <summary>
        /// Skips occurrences with a null ID, a DrawingIndex of zero or below, or a zero handle. A
        /// later occurrence with the same key overwrites an earlier one. The return value is always
        /// true.
        /// </summary>
        bool CacheCompOccs(ComponentData compData, OrderedDictionary cache, Collection<ComponentOcc> cOccs)
        {
            if (cache != null && cOccs != null && cOccs.Count > 0)
            {
                foreach (ComponentOcc cOcc in cOccs)
                {
                    if (cOcc != null 
                        && cOcc.ID != null 
                        && cOcc.ID.DrawingIndex > 0
                        && cOcc.ID.HexEntityHandle != 0)
                    {
                        DocHdlData dochdl = new DocHdlData(cOcc.ID.DrawingIndex, cOcc.ID.HexEntityHandle);
                        cache[dochdl] = compData;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Works like CacheCompOccs but appends to a per-key list instead of overwriting. The inner
        /// type check means non-connector records never enter these lists.
        /// </summary>
        bool CacheConnectorCompOccs(ComponentData compData, OrderedDictionary cache, Collection<ComponentOcc> cOccs)
        {
            if (cache != null && cOccs != null && cOccs.Count > 0)
            {
                foreach (ComponentOcc cOcc in cOccs)
                {
                    if (cOcc != null
                        && cOcc.ID != null
                        && cOcc.ID.DrawingIndex > 0
                        && cOcc.ID.HexEntityHandle != 0)
                    {
                        DocHdlData dochdl = new DocHdlData(cOcc.ID.DrawingIndex, cOcc.ID.HexEntityHandle);
                        if (IsConnectorType(compData))
                        {
                            Collection<ComponentData> data = cache[dochdl] as Collection<ComponentData>;
                            if (data == null)
                            {
                                data = new Collection<ComponentData>();
                            }
                            data.Add(compData);
                            cache[dochdl] = data;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Caches a copy of each pin for every handle in pinData.DocHdlCol
        /// </summary>
        bool CachePinData(ComponentData compData)
        {
            // Each copy keeps the pin's attributes but takes a single handle and a null DocHdlCol,
            // so it stands for one placement. When two components share a pin handle, the last
            // cached wins; invalid handles are skipped.
            if (compData != null && compData.Pins != null && compData.Pins.Count > 0)
            {
                foreach (ComponentPinData pin in compData.Pins)
                {
                    if (pin != null)
                    {
                        Collection<DocHdlData> pinDocHdlList = pin.DocHdlCol;

                        if (pinDocHdlList != null)
                        {
                            foreach (DocHdlData pinDocHdl in pinDocHdlList)
                            {
                                if (pinDocHdl != null && pinDocHdl.IsValid())
                                {
                                    //innlude level pin data
                                    ComponentPinData pinData = new ComponentPinData(pin);
                                    pinData.DocHdl = pinDocHdl;
                                    pinData.DocHdlCol = null;
                                    _pinHdlToPinData[pinDocHdl] = pinData;
                                }
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Accepts TerminalData itself and any subclass, unlike IsConnectorType, which matches only
        /// the exact type.
        /// </summary>
        bool IsTerminalType(ComponentData compData)
        {
            if (compData != null)
            {
                if (compData.GetType().IsSubclassOf(typeof(TerminalData))
                    || compData.GetType() == typeof(TerminalData))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only the exact ConnectorCompData type matches; subclasses fall through to the ordinary
        /// component path.
        /// </summary>
        bool IsConnectorType(ComponentData compData)
        {
            if (compData != null)
            {
                if (compData.GetType() == typeof(ConnectorCompData))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Treats null, empty or exactly "I" (ordinal, case-sensitive) as internal, so "i" or any
        /// other text counts as external.
        /// </summary>
        bool IsInternalPinDescription(string pinDescription)
        {
            if (string.IsNullOrEmpty(pinDescription) || string.Compare(pinDescription, "I", System.StringComparison.Ordinal) == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Walks LevelData with a 1-based counter i and stops at the first null level. A level
        /// matches when the terminal number and the level NUMBER are both empty, or both set and
        /// ordinally equal. Only the first match is used, and the method returns null when nothing
        /// matches. Internal pins get index 2i-1 and external pins 2i; on the third level that
        /// gives 5 or 6.
        /// </summary>
        ComponentPinData CreateTerminalPinData(TerminalData termData, DocHdlData termPinDocHdl, string termNumber, string pinDescription)
        {
            ComponentPinData retPinData = null;
            if (termData != null && termPinDocHdl != null && termData.LevelData != null)
            {
                int i = 1;
                foreach (TerminalLevelData levelData in termData.LevelData)
                {
                    if (levelData == null)
                    {
                        break;
                    }

                    string levelNumber = levelData.GetAttributeValue(TerminalLevelData.NUMBER) as string;
                    string intPinName = levelData.GetAttributeValue(TerminalLevelData.INTERNALPINNAME) as string;
                    string extPinName = levelData.GetAttributeValue(TerminalLevelData.EXTERNALPINNAME) as string;
                    if ((string.IsNullOrEmpty(termNumber) && string.IsNullOrEmpty(levelNumber))
                        ||
                         (!string.IsNullOrEmpty(termNumber) && !string.IsNullOrEmpty(levelNumber)
                         && string.Compare(termNumber, levelNumber, System.StringComparison.Ordinal) == 0))
                    {
                        int pinIndex = -1;
                        string pinName = null;
                        if (IsInternalPinDescription(pinDescription))
                        {
                            pinIndex = i * 2 - 1;
                            pinName = intPinName;
                        }
                        else
                        {
                            pinIndex = i * 2;
                            pinName = extPinName;
                        }

                        retPinData = new ComponentPinData();
                        retPinData.DocHdl = termPinDocHdl;
                        retPinData.DocHdlCol = null;
                        retPinData.SetAttributeValue(ComponentPinData.INDEX, pinIndex);
                        // A pin with an empty name is still returned, carrying its handle and
                        // index but no NAME attribute.
                        if (string.IsNullOrEmpty(pinName))
                        {
                            break;
                        }
                        retPinData.SetAttributeValue(ComponentPinData.NAME, pinName);
                        break;
                    }
                    // i counts the levels examined, so it gives a level's 1-based position in
                    // LevelData.
                    ++i;
                }
            }
            return retPinData;
        }

        /// <summary>
        /// Returns a new copy of the first pin that has a valid handle equal to compPinDocHdl,
        /// narrowed to that single handle; otherwise it returns null. A fresh copy is made on every
        /// call, unlike the cached copies of ordinary pins.
        /// </summary>
        ComponentPinData CreateConnectorPinData(ConnectorCompData compData, DocHdlData compPinDocHdl)
        {
            if (compData == null || compData.Pins == null)
            {
                return null;
            }
            foreach (ComponentPinData pin in compData.Pins)
            {
                if (pin != null)
                {
                    Collection<DocHdlData> pinDocHdlList = pin.DocHdlCol;

                    if (pinDocHdlList != null)
                    {
                        foreach (DocHdlData pinDocHdl in pinDocHdlList)
                        {
                            if (pinDocHdl != null && pinDocHdl.IsValid() && pinDocHdl.Equals(compPinDocHdl))
                            {
                                return new ComponentPinData(pin) { DocHdl = pinDocHdl, DocHdlCol = null };
                            }
                        }
                    }
                }
            }
            return null;
        }
    }
}
