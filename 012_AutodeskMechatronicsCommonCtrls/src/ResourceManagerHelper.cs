/*
 * Finds a resource key by its text, scanning one culture's resource set for the first string entry
 * equal to the given value.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Resources;

namespace Autodesk.Mechatronics.CommonCtrls
{
    internal static class ResourceManagerHelper
    {
        /// <summary>
        /// The name of the string resource whose text, in the given culture, is value; null when
        /// none has it.
        /// </summary>
        public static string GetResourceName(ResourceManager resourceManager, string value, CultureInfo culture, bool ignoreCase)
        {
            if (resourceManager == null || value == null)
                return null;

            // The two flags let the manager load the set if it is not yet loaded, and fall back to
            // parent cultures.
            ResourceSet resources = resourceManager.GetResourceSet(culture, true, true);
            if (resources == null)
                return null;

            StringComparison comparison = ignoreCase ? StringComparison.CurrentCultureIgnoreCase : StringComparison.CurrentCulture;
            foreach (DictionaryEntry entry in resources)
            {
                string text = entry.Value as string;
                // Non-string entries are skipped; when several keys share the same text, the first
                // key enumerated wins.
                if (text != null && string.Equals(text, value, comparison))
                    return entry.Key as string;
            }
            return null;
        }
    }
}
