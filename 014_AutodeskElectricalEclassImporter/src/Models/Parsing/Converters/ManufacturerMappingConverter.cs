/*
 * Normalizes a manufacturer name and maps it to a configured database name. The first Convert call
 * loads an XML file from an Eclass folder, found under a registry-given path or My Documents, into
 * a static dictionary shared by all instances. That dictionary is keyed by DatabaseName and holds
 * upper-cased alias lists. Later calls and IsManufacturerFromMapping read the same dictionary.
 */
using Autodesk.Electrical.Eclass.Common;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Autodesk.Electrical.Eclass.Importer.Models.Parsing.Converters
{
    internal sealed class ManufacturerMappingConverter : IParsingStringConverter
    {
        private static readonly string _mappingFilePath = @"Resources\ManufacturerMappingConfig.xml";

        private static readonly string _xmlNodeName = "Manufacturer";
        private static readonly string _xmlMainNodeName = "ManufacturerMappings";
        private static readonly string _xmlAttributeDatabase = "DatabaseName";
        private static readonly string _xmlAttributeValues = "Values";
        private static readonly char _xmlSplitter = ';';
        /// <summary>
        /// Stays null until loading reaches the dictionary creation, so a failing doc.Load leaves
        /// it null and the next call retries.
        /// </summary>
        private static IDictionary<string, List<string>> _mapping = null;

        /// <summary>
        /// Returns false until a Convert call has loaded the mapping. Keys are compared exactly as
        /// stored in the file.
        /// </summary>
        public static bool IsManufacturerFromMapping(string manufacturer) => _mapping?.ContainsKey(manufacturer) ?? false;

        public string Convert(string value, BMEcatProduct product)
        {
            // For example, '  maker   gmbh ' becomes 'MAKER GMBH'.
            var upValue = NormalizeWhitespace(value).ToUpper();
            try
            {
                if (_mapping == null)
                {
                    var doc = new XmlDocument();
                    string path = (Registry.GetValue(Common.Constants.FileConstants.CatalogsPathKey, "RoamingUserMyDocsAcadeFolder", null) as string
                        ?? Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments));
                    path = Path.Combine(path, "Eclass");
                    string fileName = Path.GetFileName(_mappingFilePath);
                    string filePath = Path.Combine(path, fileName);
                    doc.Load(filePath);

                    // The dictionary is assigned before the nodes are read. If a node throws
                    // below, the entries read so far stay and the file is not read again.
                    _mapping = new Dictionary<string, List<string>>();

                    var nodes = doc.SelectNodes(_xmlMainNodeName)?[0]?.SelectNodes(_xmlNodeName);
                    if (nodes == null)
                    {
                        return upValue;
                    }

                    for (int i = 0; i < nodes.Count; i++)
                    {
                        var node = nodes[i];
                        if (node == null)
                        {
                            throw new NullReferenceException();
                        }

                        XmlAttribute key = node.Attributes?[_xmlAttributeDatabase];
                        if (key == null)
                        {
                            throw new NullReferenceException();
                        }

                        XmlAttribute val = node.Attributes?[_xmlAttributeValues];
                        if (val == null)
                        {
                            throw new NullReferenceException();
                        }

                        // Aliases are upper-cased so they can be compared case-sensitively with
                        // upValue.
                        var values = val.Value.ToUpper().Split(_xmlSplitter);

                        _mapping[key.Value] = new List<string>(values);
                    }
                }

                if (_mapping.ContainsKey(upValue))
                {
                    return upValue;
                }

                // For example, DatabaseName 'MAKER' with Values 'MAKER GMBH;MAKER AG' turns 'Maker
                // GmbH' into 'MAKER'. The first entry whose list contains the name wins.
                foreach (var map in _mapping)
                {
                    if (map.Value.Contains(upValue))
                    {
                        return map.Key;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "Unable to initialize manufacturer mapping. Message: " + e.Message);
            }

            // Unmapped names and any load error fall back to the normalized upper-case input.
            return upValue;
        }
        private static string NormalizeWhitespace(string input)
        {
            if (string.IsNullOrEmpty(input))
                return input;

            return System.Text.RegularExpressions.Regex.Replace(input, @"\s+", " ").Trim();
        }
    }
}
