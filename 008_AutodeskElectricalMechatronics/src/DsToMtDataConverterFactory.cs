/*
 * Picks the DsToMtDataConverter subclass for a set of occurrences. The lookup table maps a pair of
 * occurrence runtime type and generic type to a creator function, and the static constructor fills
 * it once. CreateCvt chooses one representative occurrence and builds its key. It then calls the
 * matching creator with the cache helper and, for connector converters only, passes a catalog
 * database path.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Autodesk.Electrical.Data;

namespace Autodesk.Electrical.Mechatronics
{
    internal class DsToMtDataConverterFactory
    {
        /// <summary>
        /// Keys are ComponentTypes pairs; CreateCvt builds a fresh ComponentTypes for each lookup.
        /// </summary>
        private static Dictionary<ComponentTypes, Func<MtDataCacheHelper, DsToMtDataConverter>> _cvtCreators = new Dictionary<ComponentTypes, Func<MtDataCacheHelper, DsToMtDataConverter>>();

        static DsToMtDataConverterFactory()
        {
            // Schematic component occurrence
            ComponentTypes compType = new ComponentTypes(typeof(ComponentOcc), OccGenericType.Undefined);
            ComponentTypes plcType = new ComponentTypes(typeof(ComponentOcc), OccGenericType.Plc);
            // Connector occurrence
            ComponentTypes connType = new ComponentTypes(typeof(ComponentOcc), OccGenericType.ConnectorFemale);
            ComponentTypes connType2 = new ComponentTypes(typeof(ComponentOcc), OccGenericType.ConnectorMale);
            // Cable occurrence
            ComponentTypes cableType = new ComponentTypes(typeof(ComponentOcc), OccGenericType.Wire);
            // Schematic terminal occurrence
            ComponentTypes termSchType = new ComponentTypes(typeof(TerminalSchOcc), OccGenericType.Undefined);
            // Panel terminal occurrence
            ComponentTypes termPanelType = new ComponentTypes(typeof(TerminalPanelOcc), OccGenericType.Undefined);

            // Plain components use Undefined as their generic type. Female and male connectors
            // share one creator, as do schematic and panel terminals, which differ only by
            // occurrence class.
            RegisterCvtCreator(compType, DsToMtCompDataConverter.CreateInstance);
            RegisterCvtCreator(plcType, DsToMtPlcDataConverter.CreateInstance);
            RegisterCvtCreator(connType, DsToMtConnectorDataConverter.CreateInstance);
            RegisterCvtCreator(connType2, DsToMtConnectorDataConverter.CreateInstance);
            RegisterCvtCreator(cableType, DsToMtCableDataConverter.CreateInstance);
            RegisterCvtCreator(termSchType, DsToMtTermDataConverter.CreateInstance);
            RegisterCvtCreator(termPanelType, DsToMtTermDataConverter.CreateInstance);

            // Note: There is no need to have a creator for the symbol occurrence type since symbol converts
            // the same as regular components.
        }

        /// <summary>
        /// Returns null for a null or empty collection, or when no creator matches the
        /// representative occurrence.
        /// </summary>
        public static DsToMtDataConverter CreateCvt<T>(Collection<T> compOccs, MtDataCacheHelper cacheHelper = null, string catalogDbPath ="")
            where T : ComponentOcc
        {
            ComponentOcc compOcc = null;
            if (compOccs != null && compOccs.Count > 0)
            {
                // The first element is the default representative. It is replaced by the first
                // schematic or symbol occurrence whose generic type is defined. For example,
                // [panel occurrence Undefined, schematic occurrence Plc] selects the second,
                // giving a PLC converter.
                compOcc = compOccs[0];

                // Check for any schematic occurrence that is defining the generic type
                foreach(T occ in compOccs)
                {
                    if (OccType.Schematic == occ.OccurrenceType || OccType.Symbol == occ.OccurrenceType)
                    {
                        if (OccGenericType.Undefined != occ.OccurrenceGenericType)
                        {
                            compOcc = occ;
                            break;
                        }
                    }
                }
            }

            if (null == compOcc)
            {
                return null;
            }

            Func<MtDataCacheHelper, DsToMtDataConverter> cvtCreatorFunc = null;
            // The key uses the exact runtime type, so an occurrence class with no registration
            // returns null rather than matching a base-class entry.
            ComponentTypes compType = new ComponentTypes(compOcc.GetType(), compOcc.OccurrenceGenericType);
            if (!_cvtCreators.TryGetValue(compType, out cvtCreatorFunc) || null == cvtCreatorFunc)
            {
                return null;
            }

            // cacheHelper is forwarded as given, including the null default.
            DsToMtDataConverter cvt = cvtCreatorFunc(cacheHelper);
            // The type test is exact, so a subclass of the connector converter does not receive
            // the path. An empty path leaves CatalogDBPath unset.
            if (cvt.GetType() == typeof(DsToMtConnectorDataConverter) &&
                !string.IsNullOrEmpty(catalogDbPath))
            {
                ((DsToMtConnectorDataConverter)cvt).CatalogDBPath = catalogDbPath;
            }

            return cvt;
        }

        private static void RegisterCvtCreator(ComponentTypes type, Func<MtDataCacheHelper, DsToMtDataConverter> creator)
        {
            // Assigning through the indexer lets a second registration for the same key replace
            // the first instead of throwing.
            _cvtCreators[type] = creator;
        }
    }
}
