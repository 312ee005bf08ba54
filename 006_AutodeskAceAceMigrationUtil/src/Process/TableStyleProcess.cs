/*
 * Merges table styles from one drawing file into another through native calls that take
 * AutoLISP-style result buffers. Merge leaves a read-only destination untouched and lists the
 * style names in the source. When overwriting it backs up the destination, then copies each style
 * by name, choosing overwrite or merge by m_overwrite. Finally it deletes any .bak file beside the
 * destination.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using System;
using System.Collections;
using System.IO;

namespace Autodesk.Ace.AceMigrationUtil.Process
{
    internal class TableStyleProcess : FileProcess
    {
        public TableStyleProcess(string source, string destination, bool overwrite,
            string processType, string copyMergeOption, Dialog.CopyType copyType,
            bool recursive, bool firstFound, bool isBackup, string otherOptions,
            string defaultSource, string defaultDestination)
            : base(source, destination, overwrite, processType, copyMergeOption, copyType,
            recursive, firstFound, isBackup, otherOptions, defaultSource, defaultDestination)
        {
        }
        public override bool Merge()
        {
            // Check if read only
            if ((File.GetAttributes(Destination) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                return true;
            }

            // Read DwgTableStyle
            ArrayList sourceNames = GetStyleNames(Source);

            // Read destination DwgTableStyle
            ArrayList destNames = GetStyleNames(Destination);

            // Backup file
            if (m_overwrite)
            {
                // Backup happens only in overwrite mode and before any style is copied, so the
                // saved copy holds the destination as it was.
                m_backupPath = BackupFile(Destination);
            }

            // Copy the Table Style
            foreach (string name in sourceNames)
            {
                // Each name is copied on its own; CopyTableStyle swallows failures, so one failing
                // style does not stop the rest.
                CopyTableStyle(name);
            }

            // Cleanup .bak file
            string bakFile = Path.ChangeExtension(Destination, ".bak");
            if (File.Exists(bakFile))
            {
                File.Delete(bakFile);
            }
            return true;
        }

        /// <summary>
        /// Passes a buffer holding the path and an output buffer seeded with an empty DxfCode.Text
        /// entry to DbxGetTStyle, then takes every entry typed LispDataType.Text as a style name.
        /// The seed's type code differs from LispDataType.Text, so it is not collected. A native
        /// failure is ignored and the buffer is still read; any other exception returns null.
        /// </summary>
        private static ArrayList GetStyleNames(string file)
        {
            try
            {
                ResultBuffer sourceFile = new ResultBuffer();
                sourceFile.Add(new TypedValue((int)LispDataType.Text, file));

                ResultBuffer styleNames = new ResultBuffer();
                styleNames.Add(new TypedValue((int)DxfCode.Text, string.Empty));
                try
                {
                    NativeMethods.DbxGetTStyle(sourceFile.UnmanagedObject, styleNames.UnmanagedObject);
                }
                catch (System.Exception)
                {
                }

                ArrayList names = new ArrayList();
                ResultBufferEnumerator enumerator = styleNames.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    TypedValue value = enumerator.Current;
                    if (value.TypeCode.Equals((short)LispDataType.Text))
                    {
                        names.Add(value.Value);
                    }
                }
                return names;
            }
            catch (System.Exception)
            {
            }

            return null;
        }
        /// <summary>
        /// Arguments go in the order source, destination, style name; exceptions are swallowed, so
        /// a failed copy is silent.
        /// </summary>
        private void CopyTableStyle(string name)
        {
            try
            {
                // Copy the table style.
                ResultBuffer copyArgs = new ResultBuffer();
                copyArgs.Add(new TypedValue((int)LispDataType.Text, Source));
                copyArgs.Add(new TypedValue((int)LispDataType.Text, Destination));
                copyArgs.Add(new TypedValue((int)LispDataType.Text, name));
                if (m_overwrite)
                {
                    // Copy, Overwrite
                    NativeMethods.DbxOverwriteTStyle(copyArgs.UnmanagedObject);
                }
                else
                {
                    // Copy, Merge
                    NativeMethods.DbxCopyTStyle(copyArgs.UnmanagedObject);
                }
            }
            catch (System.Exception)
            {
            }
        }
    }
}
