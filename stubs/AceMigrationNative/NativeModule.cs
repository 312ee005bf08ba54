// Stand-in for the product's native module that the migration utility calls. Its drawings hold
// their table styles as lines "name=definition" (the drawing format of this stand-in); the style
// calls read and write those lines. The controller category defaults are product settings that
// do not exist here, so they are empty.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace AceMigrationNative
{
    public static class NativeModule
    {
        public static string GetPlcDefaultSettingString(int type)
        {
            return string.Empty;
        }

        /// <summary>Adds the names of the table styles of the drawing named in sourceFile to styleNames.</summary>
        public static void DbxGetTStyle(IntPtr sourceFile, IntPtr styleNames)
        {
            string file = (string)ResultBuffer.Create(sourceFile, false).AsArray()[0].Value;
            ResultBuffer names = ResultBuffer.Create(styleNames, false);
            foreach (string name in ReadStyles(file).Keys)
                names.Add(new TypedValue((int)LispDataType.Text, name));
        }

        /// <summary>Copies a style (source drawing, destination drawing, name), replacing one of the same name.</summary>
        public static void DbxOverwriteTStyle(IntPtr copyArgs)
        {
            CopyStyle(copyArgs, true);
        }

        /// <summary>Copies a style (source drawing, destination drawing, name) unless the destination has one of that name.</summary>
        public static void DbxCopyTStyle(IntPtr copyArgs)
        {
            CopyStyle(copyArgs, false);
        }

        private static void CopyStyle(IntPtr copyArgs, bool overwrite)
        {
            string[] args = ResultBuffer.Create(copyArgs, false).AsArray().Select(v => (string)v.Value).ToArray();
            string definition = ReadStyles(args[0])[args[2]];
            Dictionary<string, string> destination = ReadStyles(args[1]);
            if (destination.ContainsKey(args[2]) && !overwrite)
                return;
            destination[args[2]] = definition;
            File.WriteAllLines(args[1], destination.Select(s => s.Key + "=" + s.Value));
        }

        private static Dictionary<string, string> ReadStyles(string drawing)
        {
            var styles = new Dictionary<string, string>();
            foreach (string line in File.ReadAllLines(drawing).Where(l => l.Contains("=")))
                styles[line.Substring(0, line.IndexOf('='))] = line.Substring(line.IndexOf('=') + 1);
            return styles;
        }
    }
}
