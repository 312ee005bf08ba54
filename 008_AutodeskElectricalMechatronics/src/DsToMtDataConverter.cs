/*
 * Provides the abstract base for converters that turn occurrence collections into ComponentData
 * grouped under drawing names, plus a lazily built list of catalog property names. Subclasses
 * implement the two abstract overloads, which work on plain ComponentOcc collections and
 * dictionaries. The generic Convert<T,S> and ConvertToPanel<T,S> wrap those overloads. Each
 * wrapper copies the typed occurrences into a base collection and runs the abstract overload into
 * a private dictionary. It then copies each group into the caller's dictionary as a Collection<S>,
 * keeping only items that are S.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using Autodesk.Electrical.Data;
using Autodesk.Mechatronics.Core;

namespace Autodesk.Electrical.Mechatronics
{
    internal abstract class DsToMtDataConverter
    {
        /// <summary>
        /// Built on first access and cached in the static _compProps, so every caller receives the
        /// same collection instance in the same fixed order. Anything a caller adds to it is seen
        /// by all later callers.
        /// </summary>
        public static Collection<string> ComponentProperties
        {
            get
            {
                if (null == _compProps)
                {
                    _compProps = new Collection<string>();

                    //Catalog values
                    _compProps.Add("CAT");
                    _compProps.Add("ASSYCODE");
                    _compProps.Add("DESC1");
                    _compProps.Add("DESC2");
                    _compProps.Add("DESC3");
                    _compProps.Add("MFG");
                    _compProps.Add("ITEM");
                    _compProps.Add("RATING1");
                    _compProps.Add("RATING2");
                    _compProps.Add("*CATALOGCATEGORY");
                }

                return _compProps;
            }
        }

        /// <summary>
        /// Implementations fill compDataGrpByDwgName keyed by drawing name. The generic wrapper can
        /// only re-type values that are exactly Collection&lt;ComponentData&gt;.
        /// </summary>
        public abstract bool Convert(ComponentTag compTag, Collection<ComponentOcc> compOccs, ref OrderedDictionary compDataGrpByDwgName);

        public abstract bool ConvertToPanel(Collection<ComponentOcc> panelComps, ref OrderedDictionary compDataGrpByDwgName);

        public bool Convert<T, S>(ComponentTag compTag, Collection<T> compOccs, ref OrderedDictionary compDataGrpByDwgName)
            where T : ComponentOcc
            where S : ComponentData
        {
            if (null != compOccs)
            {
                // Collection<T> cannot be passed where Collection<ComponentOcc> is expected
                // because generic classes are invariant, so the occurrences are copied one by one.
                Collection<ComponentOcc> baseCompOccs = new Collection<ComponentOcc>();
                foreach(T occ in compOccs)
                {
                    baseCompOccs.Add(occ);
                }

                // The abstract conversion writes into its own dictionary, so the caller's
                // dictionary is changed only after that conversion reports success.
                OrderedDictionary baseCompDataGrpByDwgName = new OrderedDictionary();
                if (Convert(compTag, baseCompOccs, ref baseCompDataGrpByDwgName))
                {
                    IDictionaryEnumerator cvtDataEnum = baseCompDataGrpByDwgName.GetEnumerator();
                    if (null != cvtDataEnum)
                    {
                        while(cvtDataEnum.MoveNext())
                        {
                            Collection<S> typedList = null;
                            // If a group's value is not a Collection<ComponentData>, typedList
                            // stays null and the key is still added with a null value.
                            Collection<ComponentData> sampleData = cvtDataEnum.Value as Collection<ComponentData>;
                            if (null != sampleData)
                            {
                                typedList = new Collection<S>();
                                foreach(ComponentData data in sampleData)
                                {
                                    // Items of another ComponentData subtype are dropped. For
                                    // example, with S as TerminalData, a group holding one
                                    // TerminalData and one plain ComponentData becomes a one-item
                                    // list.
                                    S typedData = data as S;
                                    if (null != typedData)
                                    {
                                        typedList.Add(typedData);
                                    }
                                }
                            }

                            // A null dictionary from the caller is created here, and only when at
                            // least one group exists. A conversion that yields no groups returns
                            // true and leaves it null.
                            if (null == compDataGrpByDwgName)
                            {
                                compDataGrpByDwgName = new OrderedDictionary();
                            }
                            // OrderedDictionary.Add throws ArgumentException on a duplicate key,
                            // so the caller's dictionary must not already hold any drawing name
                            // this conversion produces. Groups keep the order of the base result.
                            compDataGrpByDwgName.Add(cvtDataEnum.Key, typedList);
                        }
                    }

                    return true;
                }
            }

            // Reached when compOccs is null or the abstract conversion fails; the caller's
            // dictionary is then left as it was passed.
            return false;
        }

        /// <summary>
        /// Follows the same steps as Convert&lt;T,S&gt;, but delegates to the abstract
        /// ConvertToPanel, which takes no ComponentTag.
        /// </summary>
        public bool ConvertToPanel<T, S>(Collection<T> panelComps, ref OrderedDictionary compDataGrpByDwgName)
            where T : ComponentOcc
            where S : ComponentData
        {
            if (null != panelComps)
            {
                Collection<ComponentOcc> baseCompOccs = new Collection<ComponentOcc>();
                foreach(T occ in panelComps)
                {
                    baseCompOccs.Add(occ);
                }

                OrderedDictionary baseCompDataGrpByDwgName = new OrderedDictionary();
                if (ConvertToPanel(baseCompOccs, ref baseCompDataGrpByDwgName))
                {
                    IDictionaryEnumerator cvtDataEnum = baseCompDataGrpByDwgName.GetEnumerator();
                    if (null != cvtDataEnum)
                    {
                        while(cvtDataEnum.MoveNext())
                        {
                            Collection<S> typedList = null;
                            Collection<ComponentData> sampleData = cvtDataEnum.Value as Collection<ComponentData>;
                            if (null != sampleData)
                            {
                                typedList = new Collection<S>();
                                foreach(ComponentData data in sampleData)
                                {
                                    S typedData = data as S;
                                    if (null != typedData)
                                    {
                                        typedList.Add(typedData);
                                    }
                                }
                            }

                            if (null == compDataGrpByDwgName)
                            {
                                compDataGrpByDwgName = new OrderedDictionary();
                            }
                            compDataGrpByDwgName.Add(cvtDataEnum.Key, typedList);
                        }
                    }

                    return true;
                }
            }

            return false;
        }
        static Collection<string> _compProps;
        /// <summary>
        /// Protected, so instances come only from subclasses.
        /// </summary>
        protected DsToMtDataConverter() { }

        string _catalogPath = String.Empty;
    }
}
