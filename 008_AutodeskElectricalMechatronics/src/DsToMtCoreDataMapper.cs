/*
 * Reads a project database and turns its drawings and wire connections into the mechatronics
 * DrawingData and ConnectionData collections. UpdateMtDataStore opens the project store and builds
 * the drawing data first. Component occurrences of each distinct drawing path are grouped by
 * component tag, converted by converters that receive a shared cache helper, and attached to their
 * drawings. Connection data is built second and resolves each wire end and any cable by looking
 * them up in that same cache, so the two steps must run in this order. The cache is discarded
 * afterwards, and OnCheckCancel subscribers are notified throughout the loops.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

using Autodesk.Electrical.Data;
using Autodesk.Mechatronics.Core;


namespace Autodesk.Electrical.Mechatronics
{
    internal class DsToMtCoreDataMapper
    {
        /// <summary>
        /// Pairs a drawing with the installation and location codes read from its properties, so
        /// that after conversion a DrawingData can be built from what was stored under each drawing
        /// path.
        /// </summary>
        class DrawingProperties
        {
            public DrawingProperties(Autodesk.Electrical.Data.Drawing dg, InstallationLocation il)
            {
                Drawing = dg;
                InstallationLocation = il;
            }

            public Autodesk.Electrical.Data.Drawing Drawing { get; private set; }
            public InstallationLocation InstallationLocation { get; private set; }
        }

        #region Event
        /// <summary>
        /// Raised by CheckCancelToken between drawings, component groups, drawing entries and
        /// connections. The mapper reads nothing back from handlers, so the flow only changes if a
        /// handler throws.
        /// </summary>
        public event EventHandler<EventArgs> OnCheckCancel;
        #endregion Event

        #region Fields
        /// <summary>
        /// Created fresh at the start of UpdateMtDataStore, handed to the converters, read while
        /// building connections and then set to null. The private build methods rely on being
        /// called within that window.
        /// </summary>
        private MtDataCacheHelper _mtCacheHelper;
        private string _dbPath = string.Empty; // we need to access this when the function is called with dialogs turned on. So, keeping handle in private field.

        /// <summary>
        /// Both catalog paths go to the category evaluator, but only CatalogDbPath is also handed
        /// to each converter.
        /// </summary>
        string _catalogDbPath = string.Empty;
        string _altcatalogDbPath = string.Empty;
        #endregion Fields

        #region Public Data members
        /// <summary>
        /// These are the public results. They start empty, and UpdateMtDataStore replaces them only
        /// when the matching step produced a collection; otherwise the previous contents stay.
        /// </summary>
        public Collection<Autodesk.Mechatronics.Core.DrawingData> DrawingDataSet = new Collection<DrawingData>();
        public Collection<Autodesk.Mechatronics.Core.ConnectionData> ConnectionDataSet = new Collection<ConnectionData>();
        #endregion Public Data members

        #region Constructor
        public DsToMtCoreDataMapper(string dbPath)
        {
            _dbPath = dbPath;
        }
        #endregion Constructor

        #region Getter/Setters
        public string CatalogDbPath { get { return _catalogDbPath; } set { _catalogDbPath = value; } }
        public string AltCatalogDbPath { get { return _altcatalogDbPath; } set { _altcatalogDbPath = value;} }
        #endregion Getter/Setters

        /// <summary>
        /// Returns false without touching the result sets when the path is empty or no store can be
        /// created. A failure in the drawing step does not stop the connection step. Whatever
        /// either step produced is still published, and only the return value reports the failure.
        /// The store is released through ProjectDataManager.Remove before returning.
        /// </summary>
        public bool UpdateMtDataStore()
        {
            if (!string.IsNullOrEmpty(_dbPath))
            {
                IProjectDataAPI projStore = ProjectDataManager.CreateFromMdb(_dbPath);
                if (projStore != null)
                {
                    // Initialize Category evaluator before cache mapping
                    projStore.initCategoryEvaluator(_catalogDbPath, _altcatalogDbPath);
                    // Read components and save them in a cache
                    var now = System.Diagnostics.Stopwatch.StartNew();
                    bool retVal = true;

                    // Cache mapping of ComponentData to ComponentOccurrences
                    _mtCacheHelper = new MtDataCacheHelper();

                    Collection<DrawingData> mtDwgDataSet = null;
                    // This must run before PrepareConnectionData, because the converters it calls
                    // receive the cache in which connection endpoints are later looked up.
                    if (PrepareDrawingData(projStore, ref mtDwgDataSet) == false)
                        retVal = false;
                    Collection<ConnectionData> mtConnDataSet = null;
                    if (PrepareConnectionData(projStore, ref mtConnDataSet) == false)
                        retVal = false;
                    now.Stop();
                    var duration = now.Elapsed;
                    string stopWatchText = $"{duration.Hours:00}:{duration.Minutes:00}:{duration.Seconds:00}.{(duration.Milliseconds / 10):00}";
                    // Dropping the helper releases the cache itself. The DrawingData and
                    // ConnectionData built from it still hold the component objects they refer to.
                    _mtCacheHelper = null; //clear the caches
                    CheckCancelToken();

                    // All data is cached from DS now.
                    if (mtDwgDataSet != null)
                        DrawingDataSet = mtDwgDataSet;
                    if (mtConnDataSet != null)
                        ConnectionDataSet = mtConnDataSet;
                    ProjectDataManager.Remove(projStore);
                    return retVal;
                }
            }
            return false;
        }

        /// <summary>
        /// Forwards the drawing names to the application. A true result only means both arguments
        /// were non-null, not that any document was removed.
        /// </summary>
        public static bool RemoveDrawings(Autodesk.Mechatronics.Core.Application application, Collection<string> dwgs)
        {
            if(application != null && dwgs != null)
            {
                application.RemoveDocuments(dwgs);
                return true;
            }
            return false;
        }


        #region Private methods

        private void CheckCancelToken()
        {
            if (OnCheckCancel != null)
                OnCheckCancel(this, EventArgs.Empty);
        }

        /// <summary>
        /// Drawings are visited in store order and keyed by DrawingPath. Null drawings, missing
        /// IDs, empty paths and repeats of a path already seen are skipped, so the first drawing
        /// with a given path wins. Any failed occurrence read or conversion returns false at once
        /// and leaves mtDwgData unset. With no drawings the method returns true and mtDwgData stays
        /// null.
        /// </summary>
        private bool PrepareDrawingData(IProjectDataAPI projStore, ref Collection<DrawingData> mtDwgData)
        {
            if (projStore != null)
            {
                Collection<Autodesk.Electrical.Data.Drawing> dwgs = projStore.getAllDrawings();
                if (dwgs != null && dwgs.Count > 0)
                {
                    // Grouping Drawings, Components by Drawing name from MDB
                    OrderedDictionary dwgNameMap = new OrderedDictionary();
                    OrderedDictionary compOccsGrpByDwgMap = null;
                    foreach (Autodesk.Electrical.Data.Drawing dwg in dwgs)
                    {
                        CheckCancelToken();
                        if (dwg != null && dwg.ID != null && string.IsNullOrEmpty(dwg.ID.DrawingPath) == false && 
                            dwgNameMap.Contains(dwg.ID.DrawingPath) == false)
                        {
                            // we are considering drawing index to be in incremental order, so saving the OrderedDictionary as is.
                            // if the drawing path will be a must attribute, we can use a hash map to save it for a faster lookup.
                            Collection<string> propInspector = new Collection<string>();
                            propInspector.Add("IEC_INST");
                            propInspector.Add("IEC_LOC");
                            OrderedDictionary dwgProp = projStore.getDrawingProperties(dwg.ID, propInspector);
                            InstallationLocation mtIL = new InstallationLocation();
                            if (dwgProp != null)
                            {
                                string installationCode = dwgProp["IEC_INST"] as string;
                                string locationCode = dwgProp["IEC_LOC"] as string;
                                // The codes are kept only when both exist and at least one is
                                // non-empty. For example, "" and "L1" are both copied, while a
                                // missing IEC_INST leaves the default InstallationLocation.
                                if (installationCode != null && locationCode != null &&
                                    (!string.IsNullOrEmpty(installationCode) || !string.IsNullOrEmpty(locationCode)))
                                {
                                    mtIL.InstallationCode = installationCode;
                                    mtIL.LocationCode = locationCode;
                                }
                            }
                            dwgNameMap[dwg.ID.DrawingPath] = new DrawingProperties(dwg, mtIL);
                            // The same map is passed by ref for every drawing, so it collects
                            // occurrences across all drawings, with a component tag as key and a
                            // collection of occurrences as value.
                            if (projStore.getComponentOccs(dwg.ID, OccType.ALLCOMPS, true,
                                DsToMtDataConverter.ComponentProperties, ref compOccsGrpByDwgMap) == false)
                                return false;
                        }
                    }

                    // every key represents a Component (ComponentTag) and the value is a collection of ComponentOcc, Convert one key, value pair at a time.
                    OrderedDictionary compGrpDataByDwgName = null;
                    // If no drawing qualified the map is still null here, and there is
                    // nothing to convert.
                    if (compOccsGrpByDwgMap != null)
                    foreach (DictionaryEntry compOccsGrpByDwg in compOccsGrpByDwgMap)
                    {
                        CheckCancelToken();
                        ComponentTag cTag = compOccsGrpByDwg.Key as ComponentTag;
                        Collection<ComponentOcc> cOccs = compOccsGrpByDwg.Value as Collection<ComponentOcc>;
                        if (cTag != null && cOccs != null && cOccs.Count > 0 && cOccs[0] != null)
                        {
                            // The converter is created from the group's occurrences, the shared
                            // cache and the catalog path. Convert receives compGrpDataByDwgName by
                            // ref, and its string keys are later looked up in dwgNameMap, so they
                            // must match drawing paths for the components to be attached.
                            DsToMtDataConverter converter = DsToMtDataConverterFactory.CreateCvt<ComponentOcc>(cOccs,
                                _mtCacheHelper, CatalogDbPath);
                            if (converter == null || converter.Convert(cTag, cOccs, 
                                ref compGrpDataByDwgName) == false)
                            {
                                return false;
                            }
                        }
                    }

                    // Create Mechatronics DrawingData Set from comp data set created above.
                    if (CreateMtDrawingData(compGrpDataByDwgName, dwgNameMap, ref mtDwgData) == false)
                        return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Drawings that have components come first, in the order of compDataGrpByDwgName. Every
        /// other drawing from dwgNameMap follows in insertion order with no components. Groups
        /// whose name is not in dwgNameMap are dropped. Always returns true, and the collection is
        /// created only when the first DrawingData is added.
        /// </summary>
        private bool CreateMtDrawingData(OrderedDictionary compDataGrpByDwgName, OrderedDictionary dwgNameMap, 
            ref Collection<DrawingData> dwgDataCollection)
        {
            if(dwgNameMap != null)
            {
                // some drawings may not have associated components. In such cases, components will not even be added to the compDataGrpByDwgName dictionary.
                // we will go through the dictionary having the complete list of drawings, and create DrawingData objects without the component information.
                Collection<string> processedDrawings = new Collection<string>();
                if (compDataGrpByDwgName != null)
                {
                    foreach (DictionaryEntry compGrpByDName in compDataGrpByDwgName)
                    {
                        CheckCancelToken();
                        string dName = compGrpByDName.Key as string;
                        Collection<ComponentData> compDataGrp = compGrpByDName.Value as Collection<ComponentData>;
                        if (!string.IsNullOrEmpty(dName) && compDataGrp != null && dwgNameMap.Contains(dName) == true)
                        {
                            // When the stored properties have no Drawing, this returns null and
                            // the name is not marked processed. The second pass then tries that
                            // drawing again and skips it the same way.
                            DrawingData mtDwgData = CreateMtDrawingData(dwgNameMap[dName] as DrawingProperties);
                            if (mtDwgData != null)
                            {
                                mtDwgData.Comps = compDataGrp;
                                if (dwgDataCollection == null)
                                    dwgDataCollection = new Collection<DrawingData>();
                                dwgDataCollection.Add(mtDwgData);
                                processedDrawings.Add(dName); // don't create drawingsdata object without any components later.
                            }
                        }
                    }
                }
                foreach (DictionaryEntry dwgNameMapEntry in dwgNameMap)
                {
                    CheckCancelToken();
                    string dName = dwgNameMapEntry.Key as string;
                    if(!string.IsNullOrEmpty(dName) && processedDrawings.Contains(dName) == false)
                    {
                        DrawingData mtDwgData = CreateMtDrawingData(dwgNameMapEntry.Value as DrawingProperties);
                        if(mtDwgData != null)
                        {
                            if(dwgDataCollection == null)
                                dwgDataCollection = new Collection<DrawingData>();
                            dwgDataCollection.Add(mtDwgData);
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// NAME is the drawing index as text, so index 3 gives NAME "3" next to INDEX 3.
        /// Installation and location come from the stored properties and keep the defaults when
        /// none were read.
        /// </summary>
        private DrawingData CreateMtDrawingData(DrawingProperties dp)
        {
            if (dp.Drawing != null)
            {
                DrawingData mtDwgData = new DrawingData();
                mtDwgData.SetAttributeValue(DrawingData.INDEX, dp.Drawing.Index);
                mtDwgData.SetAttributeValue(DrawingData.NAME, dp.Drawing.Index.ToString());
                mtDwgData.SetAttributeValue(DrawingData.INSTALLATION, dp.InstallationLocation.InstallationCode);
                mtDwgData.SetAttributeValue(DrawingData.LOCATION, dp.InstallationLocation.LocationCode);
                return mtDwgData;
            }
            return null;
        }

        /// <summary>
        /// Builds one ConnectionData for each non-null connection, even when an end cannot be
        /// resolved. It relies on _mtCacheHelper still holding what was cached during
        /// PrepareDrawingData. Returns true whenever the store is non-null, also when there are no
        /// connections, in which case mtConnData stays null.
        /// </summary>
        private bool PrepareConnectionData(IProjectDataAPI projStore, ref Collection<ConnectionData> mtConnData)
        {
            if (projStore != null)
            {
                Collection<string> propNames = new Collection<string>();
                propNames.Add("WIRENO");
                propNames.Add("CBL_WCLR");
                Collection<CompOccConn> compOccConnDataSet = null;
                projStore.getComponentOccConns(propNames, ref compOccConnDataSet);
                if (compOccConnDataSet != null)
                {
                    foreach (CompOccConn compOccConn in compOccConnDataSet)
                    {
                        CheckCancelToken();
                        if (compOccConn != null)
                        {
                            // Resolves one end to its cached component and pin using the drawing
                            // index and hex entity handle of each. A missing end or id gives null,
                            // and when the pin is not found the endpoint's component is cleared
                            // too, so both parts are null.
                            Func<CompOccConnPt, ConnectionPtData> get = (CompOccConnPt connPt) =>
                            {
                                if (connPt != null)
                                {
                                    if (connPt.CompOccId != null && connPt.PinOccId != null)
                                    {
                                        // we need to locate ComponentData and ComponentPinData for a given connection point.
                                        // Get the Cached Data
                                        DocHdlData compHdlData = new DocHdlData(connPt.CompOccId.DrawingIndex, connPt.CompOccId.HexEntityHandle);
                                        DocHdlData pinHdlData = new DocHdlData(connPt.PinOccId.DrawingIndex, connPt.PinOccId.HexEntityHandle);
                                        ComponentData compData = null;
                                        ComponentPinData pinData = _mtCacheHelper.GetCachedCompPinData(compHdlData, pinHdlData, connPt.Name, connPt.Description, out compData);
                                        if (pinData == null)
                                            compData = null; // if we don't find the pin, we get the compdata from the cache also as null.
                                        return new ConnectionPtData(compData, pinData);
                                    }
                                }
                                return null;
                            };
                            ConnectionPtData from = get(compOccConn.ConnPtAtStart);
                            ConnectionPtData to = get(compOccConn.ConnPtAtEnd);
                            ConnectionData newConnData = new ConnectionData(from, to);

                            string wireNo = compOccConn.Attributes["WIRENO"] as string;
                            string wireColor = compOccConn.Attributes["WIRECOLOR"] as string;
                            string wireSize = compOccConn.Attributes["WIRESIZE"] as string;
                            string wireLayerCatNo = compOccConn.Attributes["WLAY1"] as string;
                            string cableAssyWireColor = compOccConn.Attributes["CBL_WCLR"] as string;
                            string cableName = string.Empty;
                            string cableInst = string.Empty;
                            string cableLoc = string.Empty;
                            if (compOccConn.CableOccId != null)
                            {
                                // we need to locate ComponentData for the Cable Comp Occ.
                                // Get the Cached Data
                                int drawingIndex = compOccConn.CableOccId.DrawingIndex;
                                string entityHandle = compOccConn.CableOccId.EntityHandle;
                                // The cable lookup needs a non-empty handle and a drawing index
                                // above zero. The handle is converted to hex first, matching the
                                // form used for the pin lookups above.
                                if (string.IsNullOrEmpty(entityHandle) == false && drawingIndex > 0)
                                {
                                    entityHandle = OccID.ToHexEntityHandle(entityHandle);
                                    DocHdlData hdlData = new DocHdlData(drawingIndex, entityHandle);
                                    ComponentData cableData = _mtCacheHelper.GetCachedCompData(hdlData) as ComponentData;
                                    // Only an object whose exact type is CableData supplies the
                                    // cable name, installation and location, because a subclass
                                    // would fail this GetType comparison.
                                    if (cableData != null && cableData.GetType() == typeof(CableData))
                                    {
                                        cableName = cableData.GetAttributeValue(ComponentData.NAME) as string;
                                        cableInst = cableData.GetAttributeValue(ComponentData.INSTCODE) as string;
                                        cableLoc = cableData.GetAttributeValue(ComponentData.LOCCODE) as string;
                                    }
                                }
                            }
                            // Each attribute is written only when non-empty, so a missing or blank
                            // value is not stored on the connection.
                            if (string.IsNullOrEmpty(wireNo) == false)
                                newConnData.SetAttributeValue(ConnectionData.WIRENO, wireNo);
                            if (string.IsNullOrEmpty(wireColor) == false)
                                newConnData.SetAttributeValue(ConnectionData.COLOR, wireColor);
                            if (string.IsNullOrEmpty(wireSize) == false)
                                newConnData.SetAttributeValue(ConnectionData.GAUGE, wireSize);
                            if (string.IsNullOrEmpty(wireLayerCatNo) == false)
                                newConnData.SetAttributeValue(ConnectionData.CATALOGNUM, wireLayerCatNo);
                            if (string.IsNullOrEmpty(cableName) == false)
                                newConnData.SetAttributeValue(ConnectionData.CABLE, cableName);
                            if (string.IsNullOrEmpty(cableInst) == false)
                                newConnData.SetAttributeValue(ConnectionData.CABLEINST, cableInst);
                            if (string.IsNullOrEmpty(cableLoc) == false)
                                newConnData.SetAttributeValue(ConnectionData.CABLELOC, cableLoc);
                            if (string.IsNullOrEmpty(cableAssyWireColor) == false)
                                newConnData.SetAttributeValue(ConnectionData.CABLECOLOR, cableAssyWireColor);

                            if (mtConnData == null)
                                mtConnData = new Collection<ConnectionData>();
                            mtConnData.Add(newConnData);
                        }
                    }
                }
                return true;
            }
            return false;
        }

        #endregion Private methods
    }
}
