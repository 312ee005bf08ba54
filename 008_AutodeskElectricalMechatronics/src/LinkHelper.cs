/*
 * Looks up the converted data records for one drawing entity, given a drawing name and an entity
 * handle, by querying the project store. The public entry points open the project store from the
 * catalog files in read-only mode. They search component occurrences first and fall back to
 * terminal occurrences only when no component is found. Each search converts the related
 * occurrences into an ordered dictionary keyed by drawing name, then picks the record whose handle
 * matches. Panel occurrences are converted separately to give a second, panel record. Connector
 * components skip the panel step and yield one result per connector record.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Text;
using Autodesk.Electrical.Data;
using Autodesk.Mechatronics.Core;
using Autodesk.Electrical.Mechatronics;
using Autodesk.ACE.LispUtil;
using AceMgdUtils;

namespace Autodesk.Electrical.Mechatronics
{
    /// <summary>
    /// Holds only static helpers and no state, so the lookups can be called from anywhere without
    /// an instance.
    /// </summary>
    class LinkHelper
    {
        /// <summary>
        /// Runs the generic search with Component as the type argument; the generic overload below
        /// sets the search order.
        /// </summary>
        public static bool FindComponent(string dwg, string handle, out Collection<FinderData> compDataResults)
        {
            return FindComponent<Component>(dwg, handle, out compDataResults);
        }

        /// <summary>
        /// Flattens each FinderData pair into one FinderDataItem. The panel record is taken only
        /// when its CATEGORY attribute equals "NP" and its handle equals the requested handle after
        /// OccID.ToHexEntityHandle; otherwise the schematic record is taken if present. Null pairs,
        /// and pairs with neither usable record, are skipped. compData stays null when the search
        /// produced no collection.
        /// </summary>
        public static bool FindComponent(string dwg, string handle, out Collection<FinderDataItem> compData)
        {
            compData = null;
            Collection<FinderData> compDataResults = null;
            // Overload resolution binds this call to the Collection<FinderData> overload, so it is
            // not a recursive call to this method.
            bool ret = FindComponent(dwg, handle, out compDataResults);
            if (compDataResults != null) 
            {
                compData = new Collection<FinderDataItem>();
                foreach (FinderData data in compDataResults)
                {
                    if (data != null)
                    {
                        if (data.PanelData != null &&
                            string.Equals(data.PanelData.Data.GetAttributeValue(ComponentData.CATEGORY) as string, "NP")
                            && data.PanelData.Data.DocHdl.Handle == OccID.ToHexEntityHandle(handle))
                        {
                            compData.Add(data.PanelData);
                        }
                        else if (data.CompData != null)
                        {
                            compData.Add(data.CompData);
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Catalog paths are read first, and the helper is created in a using block so it is
        /// disposed on every return path. The method returns false when the helper or its store
        /// cannot be created. The terminal search runs only if the component search returned false,
        /// so compDataResults holds the output of whichever search ran last.
        /// </summary>
        public static bool FindComponent<T>(string dwg, string handle, out Collection<FinderData> compDataResults) where T : Component
        {
            compDataResults = null;
            bool ret = false;
            string catalogDbPath = LispUtil.getCatalogFile();
            string altCatalogDbPath = ProjectUtil.GetAltCatalogFile();
            using (ProjectStoreHelper projHlp = ProjectStoreHelper.CreateInstance(catalogDbPath, altCatalogDbPath))
            {
                if (projHlp == null || projHlp.ProjectStore == null)
                {
                    return false;
                }

                // Both searches below only query, so the store is switched to read-only before
                // either runs.
                projHlp.ProjectStore.OpMode = ProjectOpMode.ReadOnly;
                ret = FindComponentData(projHlp.ProjectStore, dwg, handle, out compDataResults);
                if (ret == false)
                {
                    ret = FindTerminalData(projHlp.ProjectStore, dwg, handle, out compDataResults);
                }
            }
            return ret;
        }

        /// <summary>
        /// Asks the store for the component, parent and child occurrences related to the handle,
        /// then converts them using the first occurrence's Tag. Returns false when there are no
        /// occurrences, no converter can be created, or Convert fails. Otherwise it returns true
        /// and fills compDataResults.
        /// </summary>
        static bool FindComponentData(IProjectDataAPI projStore, string dwg, string handle, out Collection<FinderData> compDataResults)
        {
            compDataResults = null;

            OccID occId = new OccID(dwg, handle, -1);
            FinderDataItem compData = null;
            FinderDataItem panelData = null;
            Collection<ComponentOcc> mtCompOccs = projStore.getRelatedComponentOccs(OccType.COMPONENT | OccType.PARENT | OccType.CHILD, occId, true, true, DsToMtDataConverter.ComponentProperties);
            if (mtCompOccs.Count == 0)
            {
                return false;
            }
            OrderedDictionary convertedData = null;
            DsToMtDataConverter converter = DsToMtDataConverterFactory.CreateCvt(mtCompOccs, null, String.Empty);
            if (converter == null || converter.Convert(mtCompOccs[0].Tag, mtCompOccs, ref convertedData) == false)
            {
                return false;
            }
            // In the connector case, each connector record becomes its own FinderData with a null
            // panel record, and no panel conversion is attempted.
            if (HasConnectorCompDataFromDic(convertedData))
            {
                Collection<FinderDataItem> conCompData = GetConnectorCompDataFromDic(convertedData);
                if (conCompData != null)
                {
                    foreach (FinderDataItem item in conCompData)
                    {
                        if (compDataResults == null)
                        {
                            compDataResults = new Collection<FinderData>();
                        }
                        compDataResults.Add(new FinderData(item, null));
                    }
                }
            }
            else
            {
                // Takes the record matching the handle, or the group's first record when none
                // match (see GetCompDataFromDic).
                compData = GetCompDataFromDic<ComponentData>(convertedData, handle);
                Collection<ComponentOcc> panelMtCompOccs = new Collection<ComponentOcc>();
                foreach (ComponentOcc item in mtCompOccs)
                {
                    // The test is equality, not a flag test, so only occurrences whose type is
                    // exactly COMPONENT are passed to the panel conversion.
                    if (item.OccurrenceType == OccType.COMPONENT)
                    {
                        panelMtCompOccs.Add(item);
                    }
                }
                if (panelMtCompOccs.Count > 0)
                {
                    // The dictionary is reset so the panel lookup cannot read the schematic
                    // results if ConvertToPanel leaves it unset; on failure panelData stays null.
                    convertedData = null;
                    if (converter.ConvertToPanel(panelMtCompOccs, ref convertedData))
                    {
                        panelData = GetCompDataFromDic<ComponentData>(convertedData, handle);
                    }
                }
                // Exactly one pair is produced here, and either member may be null, for example
                // when the converted dictionary did not hold exactly one drawing group.
                compDataResults = new Collection<FinderData>();
                compDataResults.Add(new FinderData(compData, panelData));
            }

            return true;
        }

        /// <summary>
        /// Mirrors FindComponentData for terminals. It queries the occurrences of the same terminal
        /// over marker panel, routing harness and guide types, converts them as TerminalData and
        /// has no connector branch. The matched records are rewrapped in new FinderDataItem objects
        /// holding the same DocName and Data.
        /// </summary>
        static bool FindTerminalData(IProjectDataAPI projStore, string dwg, string handle, out Collection<FinderData> compDataResults)
        {
            compDataResults = null;

            OccID occId = new OccID(dwg, handle, -1);
            FinderDataItem termData = null;
            FinderDataItem panelData = null;
            Collection<TerminalOcc> mtTOccs = projStore.getTerminalOccsForSameTerminal(OccType.MARKER_PANEL |
                                                   OccType.ROUTING_HARNESS |
                                                   OccType.GUIDE
                                                   , occId, DsToMtDataConverter.ComponentProperties);
            if (mtTOccs.Count == 0)
            {
                return false;
            }
            OrderedDictionary convertedData = null;
            DsToMtDataConverter converter = DsToMtDataConverterFactory.CreateCvt(mtTOccs, null, String.Empty);
            if (converter == null || converter.Convert<TerminalOcc, TerminalData>(mtTOccs[0].Tag, mtTOccs, ref convertedData) == false)
            {
                return false;
            }

            FinderDataItem compData = GetCompDataFromDic<TerminalData>(convertedData, handle);
            if (compData != null)
            {
                termData = new FinderDataItem(compData.DocName, compData.Data);
            }
            
            Collection<TerminalOcc> panelMTOccs = new Collection<TerminalOcc>();
            foreach(TerminalOcc item in mtTOccs)
            {
                // Only occurrences whose type equals COMPONENT go to the panel conversion; when
                // none qualify, panelData stays null.
                if (item.OccurrenceType == OccType.COMPONENT)
                {
                    panelMTOccs.Add(item);
                }
            }
            if (panelMTOccs.Count > 0)
            {
                convertedData = null;
                if (converter.ConvertToPanel<TerminalOcc, TerminalData>(panelMTOccs, ref convertedData))
                {
                    FinderDataItem panelCompData = GetCompDataFromDic<TerminalData>(convertedData, handle);
                    if (panelCompData != null)
                    {
                        panelData = new FinderDataItem(panelCompData.DocName, panelCompData.Data);
                    }
                }
            }
            compDataResults = new Collection<FinderData>();
            compDataResults.Add(new FinderData(termData, panelData));

            return true;
        }

        /// <summary>
        /// Returns true only when the dictionary has exactly one drawing group, and that group's
        /// value is a Collection&lt;ComponentData&gt; holding at least one record whose runtime
        /// type is exactly ConnectorCompData. Subclasses do not count. A null dictionary, or one
        /// with zero or several groups, gives false.
        /// </summary>
        static bool HasConnectorCompDataFromDic(OrderedDictionary mtCompDataGrpByDwgName)
        {
            if (mtCompDataGrpByDwgName != null && mtCompDataGrpByDwgName.Count == 1)
            {
                // With Count equal to 1, this single MoveNext positions the enumerator on the only
                // group.
                IDictionaryEnumerator ienum = mtCompDataGrpByDwgName.GetEnumerator();
                ienum.MoveNext();
                Collection<ComponentData> compDataCol = ienum.Value as Collection<ComponentData>;
                if (compDataCol != null && compDataCol.Count > 0)
                {
                    foreach (ComponentData data in compDataCol)
                    {
                        if (data.GetType() == typeof(ConnectorCompData))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns null unless HasConnectorCompDataFromDic is true. Otherwise it returns one
        /// FinderDataItem per exact ConnectorCompData record, each tagged with the group key as
        /// drawing name; other records in the group are left out.
        /// </summary>
        static Collection<FinderDataItem> GetConnectorCompDataFromDic(OrderedDictionary mtCompDataGrpByDwgName)
        {
            Collection<FinderDataItem> retData = null;
            if (HasConnectorCompDataFromDic(mtCompDataGrpByDwgName) && mtCompDataGrpByDwgName != null && mtCompDataGrpByDwgName.Count == 1)
            {
                IDictionaryEnumerator ienum = mtCompDataGrpByDwgName.GetEnumerator();
                ienum.MoveNext();
                Collection<ComponentData> compDataCol = ienum.Value as Collection<ComponentData>;
                string dwgName = ienum.Key as string;
                if (compDataCol != null && compDataCol.Count > 0)
                {
                    foreach (ComponentData data in compDataCol)
                    {
                        if (data.GetType() == typeof(ConnectorCompData))
                        {
                            if (retData == null)
                            {
                                retData = new Collection<FinderDataItem>();
                            }
                            retData.Add(new FinderDataItem(dwgName, data));
                        }
                    }
                }
            }
            return retData;
        }

        /// <summary>
        /// Requires exactly one drawing group and casts its value to Collection&lt;T&gt;; a group
        /// of another collection type gives null. The first record whose DocHdl.Handle equals the
        /// converted handle wins; if none match, the first record is the fallback, and an empty
        /// group gives null. Example: records with handles A and B return B for B and A for C.
        /// </summary>
        static FinderDataItem GetCompDataFromDic<T>(OrderedDictionary mtCompDataGrpByDwgName, string handle) where T : ComponentData
        {
            FinderDataItem retData = null;
            if (mtCompDataGrpByDwgName != null && mtCompDataGrpByDwgName.Count == 1)
            {
                IDictionaryEnumerator ienum = mtCompDataGrpByDwgName.GetEnumerator();
                ienum.MoveNext();

                Collection<T> compDataCol = ienum.Value as Collection<T>;
                string dwgName = ienum.Key as string;
                if (compDataCol != null && compDataCol.Count > 0)
                {
                    foreach (T data in compDataCol)
                    {
                        if (data.DocHdl.Handle == OccID.ToHexEntityHandle(handle))
                        {
                            retData = new FinderDataItem(dwgName, data);
                            break;
                        }
                    }
                    if (retData == null)
                    {
                        retData = new FinderDataItem(dwgName, compDataCol[0]);
                    }
                }

            }
            return retData;
        }
    }
}
