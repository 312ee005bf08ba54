/*
 * Converts terminal occurrences into a single TerminalData by overriding hooks of
 * DsToMtCompDataConverter. SortCompOccsByType splits occurrences into schematic and panel groups
 * held in fields. The IsCreate… and Create… overrides read those fields, so the sort must run
 * first. Schematic data takes precedence over panel-only data. The schematic path takes level
 * numbers from the occurrences, while the panel path reads them from the terminal's level
 * attributes. Both paths store one TerminalData under the representative occurrence's drawing
 * path.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Autodesk.Electrical.Data;
using Autodesk.Mechatronics.Core;

namespace Autodesk.Electrical.Mechatronics
{
    internal class DsToMtTermDataConverter : DsToMtCompDataConverter
    {
        /// <summary>
        /// Rebuilt by each SortCompOccsByType call; a field stays null when no occurrence of its
        /// kind was seen.
        /// </summary>
        Collection<ComponentOcc> _schTermOccs;
        Collection<ComponentOcc> _panelTermOccs;

        protected DsToMtTermDataConverter() : base(null) { }
        protected DsToMtTermDataConverter(MtDataCacheHelper cache) : base(cache) { }
        public static new DsToMtDataConverter CreateInstance(MtDataCacheHelper cache)
        {
            return new DsToMtTermDataConverter(cache);
        }
        /// <summary>
        /// Skips sorting and treats the whole collection as panel terminals.
        /// </summary>
        public override bool ConvertToPanel(Collection<ComponentOcc> panelComps, ref OrderedDictionary compDataGrpByDwgName)
        {
            return CreateMtPanelTerminalData(panelComps, ref compDataGrpByDwgName);
        }

        protected override bool IsApplicable(OccType occType)
        {
            if (OccType.Terminal == occType
                || OccType.TerminalSchematic == occType)
            {
                return true;
            }

            return false;
        }

        protected override bool SortCompOccsByType(Collection<ComponentOcc> compOccs)
        {
            // Cleared first so groups from an earlier call on the same instance do not carry over.
            _schTermOccs = null;
            _panelTermOccs = null;

            if ( null != compOccs && compOccs.Count > 0 )
            {
                foreach (ComponentOcc occ in compOccs)
                {
                    if (null != occ)
                    {
                        OccType occType = occ.OccurrenceType;

                        // Other occurrence types are ignored. The method still returns true for
                        // any non-empty input, even if nothing matched.
                        switch (occType)
                        {
                            case OccType.Terminal:
                                {
                                    if (null == _panelTermOccs)
                                        _panelTermOccs = new Collection<ComponentOcc>();

                                    _panelTermOccs.Add(occ);
                                    break;
                                }
                            case OccType.TerminalSchematic:
                                {
                                    if (null == _schTermOccs)
                                        _schTermOccs = new Collection<ComponentOcc>();

                                    _schTermOccs.Add(occ);
                                    break;
                                }
                        }
                    }
                }

                return true;
            }

            return false;
        }

        protected override bool IsCreateSchematicData()
        {
            if (null != _schTermOccs && _schTermOccs.Count > 0)
            {
                return true;
            }

            return false;
        }

        protected override bool IsCreatePanelOnlyData()
        {
            // Panel-only data is produced only when there are no schematic terminals at all.
            if (!IsCreateSchematicData() && null != _panelTermOccs && _panelTermOccs.Count > 0)
            {
                return true;
            }

            return false;
        }

        protected override bool CreateSchematicData(ref OrderedDictionary compDataGrpByDwgName)
        {
            // Returns true whatever CreateMtSchTerminalData reports.
            CreateMtSchTerminalData(_schTermOccs, ref compDataGrpByDwgName);
            return true;
        }

        protected override bool CreatePanelOnlyData(ref OrderedDictionary compDataGrpByDwgName)
        {
            CreateMtPanelTerminalData(_panelTermOccs, ref compDataGrpByDwgName);
            return true;
        }

        bool CreateMtSchTerminalData(Collection<ComponentOcc> schTerms, ref OrderedDictionary compDataGrpByDwgName)
        {
            if (null != schTerms && schTerms.Count > 0)
            {
                TerminalSchOcc firstTerm = null;
                int lowestLevelIndex = -1;
                Dictionary<int, string> termNumberCache = new Dictionary<int, string>();
                // The foreach casts each item to TerminalSchOcc, so a non-null element of another
                // type throws InvalidCastException.
                foreach (TerminalSchOcc termOcc in schTerms)
                {
                    // Only the first occurrence for each positive LevelIndex is kept, and the one
                    // with the lowest level becomes firstTerm. For example, levels 2, 1, 2 cache
                    // {2, 1} and set firstTerm to the level-1 occurrence.
                    if (null != termOcc && termOcc.LevelIndex > 0 && !termNumberCache.ContainsKey(termOcc.LevelIndex))
                    {
                        termNumberCache.Add(termOcc.LevelIndex, termOcc.Number);
                        
                        if (lowestLevelIndex < 0 || termOcc.LevelIndex < lowestLevelIndex)
                        {
                            lowestLevelIndex = termOcc.LevelIndex;
                            firstTerm = termOcc;
                        }
                    }
                }

                Collection<TerminalLevelData> termLevelData = null;
                // Level data is built only when every occurrence had a distinct positive
                // LevelIndex. In the example above, 3 occurrences against 2 cache entries falls to
                // the else branch, and schTerms[0] becomes the representative.
                if (schTerms.Count == termNumberCache.Count && null != firstTerm)
                {
                    Terminal terminal = firstTerm.Component as Terminal;
                    if (null != terminal)
                    {
                        int levelCount = terminal.LevelCount;
                        if (levelCount > 0)
                        {
                            Collection<TerminalLevelData> levelData = new Collection<TerminalLevelData>();
                            bool termLevelsValid = true;
                            // Terminal levels are indexed from 1 to LevelCount inclusive.
                            for (int levelIndex = 1; levelIndex <= levelCount; ++levelIndex)
                            {
                                TermLevel termLevel = terminal[levelIndex];
                                if (null != termLevel)
                                {
                                    TerminalLevelData termLvlData = new TerminalLevelData();
                                    string termNumber = null;
                                    // A level with a schematic occurrence uses that occurrence's
                                    // number; other levels use the TERM attribute. For example,
                                    // occurrences on levels 1 and 3 of a three-level terminal
                                    // leave level 2 taking TERM.
                                    if (termNumberCache.ContainsKey(levelIndex))
                                    {
                                        termNumber = termNumberCache[levelIndex];
                                    }
                                    else
                                    {
                                        termNumber = termLevel.Attributes["TERM"] as string;
                                    }

                                    string label = termLevel.Attributes["LABEL"] as string;
                                    string pinL = termLevel.Attributes["PINL"] as string;
                                    string pinR = termLevel.Attributes["PINR"] as string;
                                    termLvlData.SetAttributeValue(TerminalLevelData.NUMBER, termNumber);
                                    termLvlData.SetAttributeValue(TerminalLevelData.LABEL, label);
                                    // PINL is stored as the internal pin name and PINR as the
                                    // external one.
                                    termLvlData.SetAttributeValue(TerminalLevelData.INTERNALPINNAME, pinL);
                                    termLvlData.SetAttributeValue(TerminalLevelData.EXTERNALPINNAME, pinR);
                                    levelData.Add(termLvlData);
                                }
                                else
                                {
                                    //If for any reason we can't
                                    termLevelsValid = false;
                                    break;
                                }
                            }

                            // If any level is missing, every level is discarded and the
                            // single-number fallback below is used.
                            if (termLevelsValid)
                            {
                                termLevelData = levelData;
                            }
                        }
                    }
                }
                else if (schTerms.Count > 0 && null != schTerms[0])
                {
                    firstTerm = schTerms[0] as TerminalSchOcc;
                }

                // Even if no terminal levels, still convert the number
                if (null != firstTerm)
                {
                    // The fallback is one level holding the representative's own Number.
                    if (null == termLevelData)
                    {
                        termLevelData = new Collection<TerminalLevelData>();

                        TerminalLevelData lvlData = new TerminalLevelData();
                        lvlData.SetAttributeValue(TerminalLevelData.NUMBER, firstTerm.Number);

                        termLevelData.Add(lvlData);
                    }

                    TerminalData mtData = CreateMtTerminalData(firstTerm, termLevelData);
                    // The group key is the representative's drawing path. CacheCompData runs only
                    // on this schematic path, with every schematic occurrence, not just the
                    // representative.
                    if ( null != mtData && AddMtCompDataToDict(ref compDataGrpByDwgName, firstTerm.ID.DrawingPath, mtData))
                    {
                        CacheCompData(mtData, schTerms);
                        return true;
                    }
                }
            }

            return false;
        }

        bool CreateMtPanelTerminalData(Collection<ComponentOcc> panelTerms, ref OrderedDictionary compDataGrpByDwgName)
        {
            if ( null != panelTerms )
            {
                TerminalPanelOcc firstTerm = null;
                // The loop does not break, so the last occurrence whose terminal CATEGORY is
                // exactly "1" or "3" (ordinal comparison) is used. Any other category yields no
                // data and a false result.
                foreach (TerminalPanelOcc term in panelTerms)
                {
                    if (null != term)
                    {
                        Terminal terminal = term.Component as Terminal;
                        if (null != terminal)
                        {
                            string category = terminal.Attributes["CATEGORY"] as string;
                            if (!string.IsNullOrEmpty(category))
                            {
                                if (0 == string.Compare(category, "1", StringComparison.Ordinal) || 0 == string.Compare(category, "3", StringComparison.Ordinal))
                                {
                                    firstTerm = term;
                                }
                            }
                        }
                    }
                }

                if (null != firstTerm)
                {
                    Terminal terminal = firstTerm.Component as Terminal;
                    Collection<TerminalLevelData> termLevelData = null;
                    if (null != terminal)
                    {
                        int levelCount = terminal.LevelCount;
                        if (levelCount > 0)
                        {
                            Collection<TerminalLevelData> levelData = new Collection<TerminalLevelData>();
                            bool termLevelsValid = true;
                            for (int levelIndex = 1; levelIndex <= levelCount; ++levelIndex)
                            {
                                TermLevel termLevel = terminal[levelIndex];
                                if (null != termLevel)
                                {
                                    TerminalLevelData termLvlData = new TerminalLevelData();
                                    string termNumber = termLevel.Attributes["TERM"] as string;
                                    string label = termLevel.Attributes["LABEL"] as string;
                                    string pinL = termLevel.Attributes["PINL"] as string;
                                    string pinR = termLevel.Attributes["PINR"] as string;
                                    termLvlData.SetAttributeValue(TerminalLevelData.NUMBER, termNumber);
                                    termLvlData.SetAttributeValue(TerminalLevelData.LABEL, label);
                                    termLvlData.SetAttributeValue(TerminalLevelData.INTERNALPINNAME, pinL);
                                    termLvlData.SetAttributeValue(TerminalLevelData.EXTERNALPINNAME, pinR);
                                    levelData.Add(termLvlData);
                                }
                                else
                                {
                                    //If for any reason we can't
                                    termLevelsValid = false;
                                    break;
                                }
                            }

                            if (termLevelsValid)
                            {
                                termLevelData = levelData;
                            }
                        }

                        // Only convert the number for terminal without terminal levels 
                        if (null == termLevelData && !terminal.IsAccessory)
                        {
                            termLevelData = new Collection<TerminalLevelData>();

                            TerminalLevelData lvlData = new TerminalLevelData();
                            lvlData.SetAttributeValue(TerminalLevelData.NUMBER, firstTerm.Number);

                            termLevelData.Add(lvlData);
                        }

                        TerminalData mtData = CreateMtTerminalData(firstTerm, termLevelData);
                        // Unlike the schematic path, no CacheCompData call is made here.
                        if (null != mtData && AddMtCompDataToDict(ref compDataGrpByDwgName, firstTerm.ID.DrawingPath, mtData))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns null when the occurrence is null or its component is not a Terminal. Data is
        /// filled from the occurrence first, then from the terminal's attribute dictionary, and
        /// then the level data is attached.
        /// </summary>
        TerminalData CreateMtTerminalData(TerminalOcc termOcc, Collection<TerminalLevelData> termLevelData)
        {
            if (null != termOcc)
            {
                Terminal term = termOcc.Component as Terminal;
                if (null != term)
                {
                    TerminalData mtData = new TerminalData();

                    PopulateMtComponentDataFromOcc(termOcc, mtData);
                    PopulateMtComponentDataFromAttDict(term.Attributes, mtData);
                    mtData.LevelData = termLevelData;

                    if (term.IsAccessory)
                    {
                        // Accessories additionally record the occurrence number under
                        // ACCESSORYNAME, after all other population steps.
                        mtData.SetAttributeValue(TerminalData.ACCESSORYNAME, termOcc.Number);
                    }

                    return mtData;
                }
            }

            return null;
        }
    }
}
