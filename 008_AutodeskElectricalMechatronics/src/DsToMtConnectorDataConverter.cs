/*
 * Converts connector component occurrences from the project data into mechatronics component data
 * by overriding a few hooks of a base converter. Before the base sorting runs, a connector whose
 * pins include both plug-side and jack-side pins is split into two deep clones. One clone keeps
 * only the plug pins and the other only the jack pins, and they are told apart by a " : [P]" or "
 * : [J]" suffix on their DISPNAME. The later hooks compare that DISPNAME to send pins and cached
 * occurrences to the matching half. When the jack side has no attached Component, its mating part
 * is looked up as a sub-assembly through a catalog store shared by all instances.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using Autodesk.Electrical.Data;
using Autodesk.Electrical.Database;
using Autodesk.Mechatronics.Core;

namespace Autodesk.Electrical.Mechatronics
{
    internal class DsToMtConnectorDataConverter : DsToMtCompDataConverter
    {
        #region Private Constants

        /// <summary>
        /// Only retrieveCorrespondingAssembly reads this path. When it is empty or names a missing
        /// file, the jack-side lookup is skipped and the jack gets empty catalog values.
        /// </summary>
        private string mCatalogDBPath = string.Empty; // path of the CatalogDB.
        /// <summary>
        /// Static, so it is created on the first lookup from whatever CatalogDBPath is set at that
        /// moment, and every later instance reuses it whatever its own path is.
        /// </summary>
        private static ICatalogStore mCatDbStore;
        /// <summary>
        /// These markers are used to match pins: by TermDesc equality for ACAD occurrences and by
        /// TermCode substring for PARAM ones. They are also the suffix written into split
        /// DISPNAMEs.
        /// </summary>
        private const string PLUGIDENTIFIER = "P";
        private const string JACKIDENTIFIER = "J";

        #endregion

        #region Constructors

        protected DsToMtConnectorDataConverter()
            : base(null)
        {
        }

        protected DsToMtConnectorDataConverter(MtDataCacheHelper cache)
            : base(cache)
        {
        }

        #endregion

        #region DsToMtDataConverter methods

        /// <summary>
        /// The catalog path is not set here. It has to be assigned through CatalogDBPath
        /// afterwards, or the jack-side lookup returns nothing.
        /// </summary>
        public static DsToMtDataConverter CreateInstance(MtDataCacheHelper cache)
        {
            return new DsToMtConnectorDataConverter(cache);
        }
        public string CatalogDBPath { get { return mCatalogDBPath; } set { mCatalogDBPath = value; } }


        #endregion

        #region Overridden methods

        /// <summary>
        /// Returns false for a null or empty collection without calling the base. Otherwise the
        /// base receives a new collection: paired connectors are replaced by their two clones,
        /// non-paired ones are passed on as the same objects, and null entries are dropped.
        /// </summary>
        protected override bool SortCompOccsByType(Collection<ComponentOcc> compOccs)
        {
            if (compOccs != null && compOccs.Count > 0)
            {
                // If the connector is a paired connector, set the relevant tags
                Collection<ComponentOcc> processedCompOccs = new Collection<ComponentOcc>();
                foreach (ComponentOcc compOcc in compOccs)
                {
                    if (compOcc != null)
                    {
                        if (isPairedConnector(compOcc) == true)
                        {
                            // If the connector is a paired connector, we explode it into two components: Plug Side and Jack Side. 
                            ComponentOcc plugOcc = Utils.DeepClone<ComponentOcc>(compOcc);
                            ComponentOcc jackOcc = Utils.DeepClone<ComponentOcc>(compOcc);
                            // For example, tag "X1" gives "X1 : [P]" and "X1 : [J]".
                            // AddMtChildPinData and CacheCompData later compare these DISPNAMEs
                            // against the parent's.
                            string plugTag = string.Format("{0} : [{1}]", plugOcc.Tag.Tag, PLUGIDENTIFIER);
                            string jackTag = string.Format("{0} : [{1}]", jackOcc.Tag.Tag, JACKIDENTIFIER);
                            plugOcc.Attributes["DISPNAME"] = plugTag;
                            jackOcc.Attributes["DISPNAME"] = jackTag;
                            // Each clone is trimmed to the pins of its own side.
                            arrangePins(plugOcc, PLUGIDENTIFIER);
                            arrangePins(jackOcc, JACKIDENTIFIER);

                            // Decide whether we need to set the jack side of the connector with the generic part or the corersponding part number of it's mating component.
                            string jackCatalogNo = string.Empty;
                            string jackMfg = string.Empty;
                            string asmCode = string.Empty;
                            // The plug clone keeps the original CAT, MFG and ASSYCODE, and only
                            // the jack clone's values are replaced. With an attached Component its
                            // attributes are used. Without one, an occurrence that has an ASSYCODE
                            // goes through the catalog lookup, and otherwise the jack gets empty
                            // strings. A missing attribute read through "as string" comes back
                            // null, not empty.
                            if (compOcc.Component != null)
                            {
                                jackCatalogNo = compOcc.Component.Attributes["CAT"] as string;
                                jackMfg = compOcc.Component.Attributes["MFG"] as string;
                                asmCode = compOcc.Component.Attributes["ASSYCODE"] as string;
                            }
                            else if(string.IsNullOrEmpty(compOcc.Attributes["ASSYCODE"] as string) == false) 
                            {
                                retrieveCorrespondingAssembly(compOcc, out jackCatalogNo, out jackMfg, out asmCode);
                            }

                            jackOcc.Attributes["CAT"] = jackCatalogNo;
                            jackOcc.Attributes["MFG"] = jackMfg;
                            jackOcc.Attributes["ASSYCODE"] = asmCode;
                            processedCompOccs.Add(plugOcc);
                            processedCompOccs.Add(jackOcc);
                        }
                        else
                        {
                            // Each call keeps only the pins of that side, and a call that matches
                            // no pin leaves the list as it is. For example, for an ACAD occurrence
                            // with only plug pins, the first call drops pins of neither side and
                            // the second call changes nothing.
                            arrangePins(compOcc, PLUGIDENTIFIER);
                            arrangePins(compOcc, JACKIDENTIFIER);
                            processedCompOccs.Add(compOcc);
                        }
                    }
                }
                return base.SortCompOccsByType(processedCompOccs); // we'll take the original flow after updating the comp occ tag based on the connector type.
            }

            return false;
        }

        /// <summary>
        /// Pins are added only from child occurrences whose DISPNAME equals the parent's, so a
        /// "[P]" parent collects plug pins and a "[J]" parent jack pins. If either name is empty,
        /// the pins are added without the check. Returns true whenever both arguments are non-null,
        /// even if nothing was added.
        /// </summary>
        protected override bool AddMtChildPinData(ComponentData parentCompData, Collection<ComponentOcc> childComps)
        {
            if(parentCompData != null && childComps != null)
            {
                string pCompDISPNAME = parentCompData.GetAttributeValue(ComponentData.DISPNAME) as string;
                foreach(ComponentOcc cO in childComps)
                {
                    if(cO != null)
                    {
                        string cODISPNAME = cO.Attributes["DISPNAME"] as string;
                        if (string.IsNullOrEmpty(pCompDISPNAME) || string.IsNullOrEmpty(cODISPNAME) || pCompDISPNAME.Equals(cODISPNAME))
                        {
                            Collection<ComponentPinData> newPinData = CreateMtComponentPinData(cO.Pins);
                            if (newPinData != null)
                            {
                                AddMtPinData(parentCompData, newPinData, true);
                            }
                        }
                    }
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Supplies the object the base conversion fills in: a ConnectorCompData.
        /// </summary>
        protected override ComponentData InstantiateCompData()
        {
            return new ConnectorCompData();
        }

        /// <summary>
        /// The data is cached only with occurrences whose DISPNAME matches its own, meaning both
        /// are non-empty and equal or both are empty. This ties each half of a split connector to
        /// its own clone. A null occurrence collection is passed on as null, and without a cache
        /// the method returns false.
        /// </summary>
        protected override bool CacheCompData(ComponentData compData, Collection<ComponentOcc> compOccs)
        {
            if(_mtCache != null)
            {
                string dispName = compData.GetAttributeValue(ComponentData.DISPNAME) as string;
                Collection<ComponentOcc> cOccs = null;
                if(compOccs != null)
                {
                    cOccs = new Collection<ComponentOcc>();
                    foreach(ComponentOcc cO in compOccs)
                    {
                        string cDispName = cO.Attributes["DISPNAME"] as string;
                        if (!string.IsNullOrEmpty(dispName) && !string.IsNullOrEmpty(cDispName) && dispName.Equals(cDispName))
                            cOccs.Add(cO);
                        else if (string.IsNullOrEmpty(dispName) && string.IsNullOrEmpty(cDispName))
                            cOccs.Add(cO);
                    }
                }
                return _mtCache.CacheCompData(compData, cOccs);
            }
            return false;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// An occurrence counts as paired when at least one pin matches the plug marker and at
        /// least one matches the jack marker. Occurrence types other than ACAD and PARAM never
        /// match any pin, so they are never split.
        /// </summary>
        private bool isPairedConnector(ComponentOcc cO)
        {
            bool plugFound = false;
            bool jackFound = false;
            if (cO.Pins == null)
                return false;
            else
            {
                foreach (ComponentPinOcc cpO in cO.Pins)
                {
                    if (checkRelevantPin(cO.OccurrenceGenericType, cpO, PLUGIDENTIFIER) == true)
                    {
                        plugFound = true;
                        break;
                    }
                }
                foreach (ComponentPinOcc cpO in cO.Pins)
                {
                    if (checkRelevantPin(cO.OccurrenceGenericType, cpO, JACKIDENTIFIER) == true)
                    {
                        jackFound = true;
                        break;
                    }
                }
            }
            return plugFound && jackFound;
        }

        /// <summary>
        /// For PARAM occurrences, the TermCode of a matching pin is cut at the first marker: "1P"
        /// with "P" gives IndexOf 1, so TermCode becomes "1". The search ignores case, so "1p" is
        /// cut the same way. Pins are changed in place.
        /// </summary>
        private void arrangePins(ComponentOcc cO, string connectorType)
        {
            if (cO.Pins == null)
                return;
            Collection<ComponentPinOcc> arrangedPins = new Collection<ComponentPinOcc>();
            foreach (ComponentPinOcc cpO in cO.Pins)
            {
                if (checkRelevantPin(cO.OccurrenceGenericType, cpO, connectorType) == true)
                {
                    if (cO.OccurrenceGenericType == OccGenericType.PARAM)
                    {
                        // for parameter occ, the termcode of the pin always contains the string "P,J".
                        int indexOfConnectorType = cpO.TermCode.IndexOf(connectorType, StringComparison.CurrentCultureIgnoreCase);
                        cpO.TermCode = cpO.TermCode.Substring(0, indexOfConnectorType);
                    }
                    arrangedPins.Add(cpO);
                }
            }
            // If no pin matches, the original list is kept rather than emptied.
            if(arrangedPins.Count > 0)
                cO.Pins = arrangedPins;
        }

        private bool checkRelevantPin(OccGenericType occType, ComponentPinOcc pin, string pinToFilter)
        {
            // ACAD needs the whole TermDesc to equal the marker, while PARAM only needs TermCode
            // to contain it. A code holding both letters therefore matches both markers.
            if (occType == OccGenericType.ACAD)
            {
                if(pin.TermDesc.Equals(pinToFilter, StringComparison.CurrentCultureIgnoreCase) == true)
                    return true;
            }
            else if (occType == OccGenericType.PARAM)
            {
                // for parameter occ, the termcode of the pin always contains the string "P,J".
                if(pin.TermCode.IndexOf(pinToFilter, StringComparison.CurrentCultureIgnoreCase) != -1)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The out values are set to empty first, so callers get empty strings when the path is
        /// unusable, the connection fails or no sub-assembly is found. Only the first sub-assembly
        /// returned is used. The method returns true once connected, whether or not one was found.
        /// </summary>
        private bool retrieveCorrespondingAssembly(ComponentOcc compOcc, out string altCatalogNo, out string altMfg, out string altAsmCode)
        {
            altCatalogNo = altMfg = altAsmCode = string.Empty;

            if (String.IsNullOrEmpty(CatalogDBPath) || !File.Exists(CatalogDBPath))
                return false;
            if (mCatDbStore == null)
            {
                mCatDbStore = CatalogStoreFactory.Instance.CreateCatalogStore(CatalogDBPath);
            }
            try
            {
                // connect is called on every lookup, and a false result or any exception ends the
                // lookup with empty values.
                if (!mCatDbStore.DbStore.connect())
                    return false;
            }
            catch
            {
                return false;
            }

            string catalogNumber = compOcc.Attributes["CAT"] as string;
            string mfg = compOcc.Attributes["MFG"] as string;
            string assyCode = compOcc.Attributes["ASSYCODE"] as string;
            string catType = compOcc.Attributes["*CATALOGCATEGORY"] as string;
            // The item is identified by manufacturer, catalog number and assembly code, and the
            // *CATALOGCATEGORY value is passed with it to the sub-assembly query.
            Autodesk.Electrical.Database.CatalogItemID compID = new CatalogItemID(mfg, catalogNumber, assyCode);
            Collection<CatalogItemID> subAssembly = mCatDbStore.getSubAssemblies(compID, catType);
            if (subAssembly != null && subAssembly.Count > 0)
            {
                altCatalogNo = subAssembly[0].CatalogNumber;
                altMfg = subAssembly[0].Manufacturer;
                altAsmCode = subAssembly[0].AssemblyCode;
            }

            return true;
        }
        #endregion
    }
}
