/*
 * Resolves a product's eClass group ID to an XmlCategory, using category lists cached per eClass
 * version. SetCachedCategories must run for a version before any lookup; otherwise
 * GetCategoryConfig throws, and GetCategoryFromGroupID logs the error and returns null. A lookup
 * first tries an exact identifier match. It then falls back to wildcard patterns whose trailing
 * 'X' characters stand for any digit. The fallback rebuilds the shared static pattern dictionary
 * on each call, so _categoryMap and _groupIDCategoryDict hold data for the version of the most
 * recent call that used them.
 */
using Autodesk.Electrical.Eclass.Common;
using Autodesk.Electrical.Eclass.Common.Enums;
using Autodesk.Electrical.Eclass.Localizable.Properties;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Electrical.Eclass.Importer.Utils.ConfigHelpers
{
    /// <summary>
    /// Provides methods to map eclass group IDs to categories based on XML configuration files.
    /// </summary>
    internal class EclassMappings
    {
        /// <summary>
        /// Wildcard character in group ID patterns; XmlParser upper-cases configured identifiers,
        /// so only a capital 'X' counts.
        /// </summary>
        private const char CharX = 'X';
        private static List<XmlCategory> _categoryMap;
        private static Dictionary<string, string> _groupIDCategoryDict = new Dictionary<string, string>();
        /// <summary>
        /// Keyed by eClass version string; a later SetCachedCategories call for the same version
        /// replaces the earlier list.
        /// </summary>
        private static Dictionary<string, List<XmlCategory>> eClassVersionCategoriesDict = new Dictionary<string, List<XmlCategory>>();

        public static void SetCachedCategories(string eClassVersion, List<XmlCategory> categories)
        {
            eClassVersionCategoriesDict[eClassVersion] = categories;
        }

        public static List<XmlCategory> GetCategoryConfig(string eClassVersion)
        {
            if (!eClassVersionCategoriesDict.TryGetValue(eClassVersion, out List<XmlCategory> categories))
            {
                throw new EclassImportException(ImportStages.ResourceLoading, ImportErrorCode.CategoryConfigNotLoaded, string.Format(Resources.CATEGORY_CONFIG_NOT_LOADED_FORMAT, eClassVersion));
            }

            return categories;
        }

        /// <summary>
        /// Retrieves an XmlCategory matching the provided group ID.
        /// </summary>
        /// <param name="groupID">The group ID to match.</param>
        /// <returns>The matching XmlCategory or default if not found.</returns>
        public static XmlCategory? GetCategoryFromGroupID(string groupID, string eClassVersion)
        {
            try
            {
                if (string.IsNullOrEmpty(groupID))
                {
                    return null;
                }

                _categoryMap = GetCategoryConfig(eClassVersion);

                // First try exact match
                var category = _categoryMap.FirstOrDefault(x => x.EclassIdentifiers.Contains(groupID));
                // The exact match is case-sensitive against the listed identifiers, so "27010101"
                // only hits a category that lists it verbatim.
                if (category == null)
                {
                    GetGroupIDCategoryDict(eClassVersion);
                    if (_groupIDCategoryDict is not null && _groupIDCategoryDict.Count > 0)
                    {
                        // Stops at the first pattern that matches; patterns were inserted with
                        // fewer 'X' first, so a more specific pattern is tried before a broader
                        // one.
                        foreach (var groupidentifier in _groupIDCategoryDict.Keys)
                        {
                            if (MatchGroupIDs(groupidentifier, groupID))
                            {
                                category = _categoryMap.FirstOrDefault(x => string.Equals(x.CategoryName, _groupIDCategoryDict[groupidentifier]));
                                break;
                            }
                        }
                    }
                }

                return category;
            }
            catch (EclassImportException ex)
            {
                // Only the missing-config error is handled here; the caller gets null, the same
                // result as for an unknown group ID.
                Logger.Error(ex.Message ?? "");
                return null;
            }
        }

        /// <summary>
        /// Compares only the first pattern.Length characters, so longer input still matches:
        /// "2701XX" matches "270112" and "27011299", but not "27011A" (X needs a digit) or "2701"
        /// (too short).
        /// </summary>
        private static bool MatchGroupIDs(string pattern, string input)
        {
            if (input.Length < pattern.Length)
            {
                return false;
            }

            for (int i = 0; i < pattern.Length; i++)
            {
                char patternChar = pattern[i];
                char inputChar = input[i];

                if (patternChar != CharX && patternChar != inputChar)
                {
                    return false;
                }

                if (patternChar == CharX && !char.IsDigit(inputChar))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Collects every wildcard identifier that passes IsValidGroupId, maps it to its category
        /// name and reorders the result by the number of 'X' characters.
        /// </summary>
        private static Dictionary<string, string> GetGroupIDCategoryDict(string eClassVersion)
        {
            _groupIDCategoryDict = new Dictionary<string, string>();

            _categoryMap = GetCategoryConfig(eClassVersion);

            // A pattern listed more than once keeps the category of its first occurrence.
            _groupIDCategoryDict = _categoryMap.Where(x => x.EclassIdentifiers.Any(id => id.Contains(CharX)))
                .ToList()
                .SelectMany(category => category.EclassIdentifiers
                    .Where(id => id.Contains(CharX) && IsValidGroupId(id))
                    .Select(id => new { id, category.CategoryName }))
                .GroupBy(x => x.id)
                .ToDictionary(g => g.Key, g => g.First().CategoryName);

            // OrderBy is stable, so patterns with the same X count keep their configuration order.
            _groupIDCategoryDict = _groupIDCategoryDict.OrderBy(pair => pair.Key.Count(c => c == CharX))
                 .ToDictionary(pair => pair.Key, pair => pair.Value);

            return _groupIDCategoryDict;
        }

        private static bool IsValidGroupId(string groupId)
        {
            int countX = groupId.Count(c => c == CharX);

            // Patterns with five or more 'X' are logged and rejected rather than thrown, so one
            // bad identifier does not drop its category.
            if (countX > 4)
            {
                Logger.Error($"Ignored group ID '{groupId}' because it is invalid (more than 4 'X's).");
                return false;
            }

            // Check if 'X' appears only at the end
            string suffix = groupId.Substring(groupId.Length - countX);
            // Takes the last countX characters: "2701XXXX" passes, while "27XX01XX" has four X but
            // its tail "01XX" fails.
            if (!suffix.All(c => c == 'X'))
            {
                Logger.Error($"Ignored group ID '{groupId}' because it is invalid ('X's not at the end).");
                return false;
            }

            return true;
        }
    }
}
