/*
 * Helpers for the catalog browser. ParseLibPaths splits a semicolon-separated path list into its
 * non-empty entries. ByCommandName builds a matcher for a '#'-prefixed command name.
 * sendCatalogContentWaypoint reports a selected catalog number and manufacturer through CipUtils,
 * but only when it is operational.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Autodesk.AutoCAD.Internal;

namespace Autodesk.Electrical.AceCatalogBrowser
{
    static class Util
    {
        /// <summary>
        /// Empty segments are dropped, so "a;;b" gives [a, b]. The result is null, not an empty
        /// collection, when the input is null or empty or holds only separators such as ";;".
        /// </summary>
        public static Collection<string> ParseLibPaths(string libPaths)
        {
            Collection<string> paths = null;

            if (libPaths != null && libPaths.Length > 0)
            {
                string[] parts = libPaths.Split(new char[] { ';' });

                foreach (string p in parts)
                {
                    if (p.Length > 0)
                    {
                        if (paths == null)
                        {
                            paths = new Collection<string>();
                        }
                        paths.Add(p);
                    }
                }
            }

            return paths;
        }

        /// <summary>
        /// cmdName is captured when the delegate is made and checked on each call. A candidate
        /// matches only if cmdName is '#' plus at least one character and the text after '#' begins
        /// with the candidate, using an ordinal comparison. For example, "#OPEN" matches "OP" but
        /// not "op", while "#" alone matches nothing.
        /// </summary>
        public static Predicate<string> ByCommandName(string cmdName)
        {
            return delegate (string name)
            {
                string foundCmd = null;

                if (cmdName.Length > 1 && cmdName[0] == '#')
                {
                    foundCmd = cmdName.Substring(1);
                }

                return foundCmd != null && foundCmd.StartsWith(name, StringComparison.Ordinal);
            };
        }

        public static void sendCatalogContentWaypoint(string catalogNum, string mfg)
        {
            // When CIP is not operational nothing is built or sent.
            if (CipUtils.Instance().IsOperational())
            {
                Dictionary<string, string> symbolWaypointParams = new Dictionary<string, string>();
                symbolWaypointParams.Add("A_ACE_CatalogNumber", catalogNum);
                symbolWaypointParams.Add("A_ACE_Manufacturer", mfg);

                CipUtils.Instance().WaypointReachedWithAttributes("W_ACE_CatalogBrowserContentSelected", "", symbolWaypointParams);

            }
        }
    }
}
