/*
 * Compares and merges line-based text files, treating the first comma-separated field of a line as
 * its key. Compare walks the source's non-comment lines against the destination, tags destination
 * lines it replaced or inserted, and keeps the edited list plus the changed and added lines in
 * fields. Merge reuses that result when it was made for the same Source and Destination, otherwise
 * compares again. It writes only when IsChanged says so, after a backup, with the tags turned into
 * dated comment lines. WdEnvProcess supplies the comment rules, a content check and a key match
 * that ignores one leading asterisk.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using Autodesk.Ace.AceMigrationUtil.Dialog;
using Autodesk.Ace.AceMigrationUtil.Properties;

namespace Autodesk.Ace.AceMigrationUtil.Process
{
    public class TextFileProcess : FileProcess
    {
        #region Member variables

        /// <summary>
        /// Destination lines replaced by Compare in overwrite mode, each still carrying the
        /// IDS_MERGE_CHANGED_LINE tag.
        /// </summary>
        protected Collection<string> m_changedText = new Collection<string>();

        /// <summary>
        /// Source lines Compare inserted because no destination line had their key, tagged with
        /// IDS_MERGE_ADDED_LINE.
        /// </summary>
        protected Collection<string> m_addedText = new Collection<string>();

        /// <summary>
        /// After Compare this is the edited destination list itself, which FormatMergedResult then
        /// changes in place before Merge writes it.
        /// </summary>
        protected Collection<string> m_mergedText = new Collection<string>();

        /// <summary>
        /// Source and Destination as they were at the last Compare; Merge uses them to decide
        /// whether m_mergedText is still current.
        /// </summary>
        protected string m_comparedSource;

        protected string m_comparedDest;

        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        public TextFileProcess(string source, string destination, bool overwrite,
            string processType, string copyMergeOption, CopyType copyType,
            bool recursive, bool firstFound, bool isBackup, string otherOptions,
            string defaultSource, string defaultDestination)
            : base(source, destination, overwrite, processType, copyMergeOption, copyType,
            recursive, firstFound, isBackup, otherOptions, defaultSource, defaultDestination, Encoding.UTF8)
        {
        }
        /// <summary>
        /// Lets subclasses pick the encoding Merge writes with; the public constructor uses UTF-8.
        /// </summary>
        protected TextFileProcess(string source, string destination, bool overwrite,
            string processType, string copyMergeOption, CopyType copyType,
            bool recursive, bool firstFound, bool isBackup, string otherOptions,
            string defaultSource, string defaultDestination, Encoding outputEncoding)
            : base(source, destination, overwrite, processType, copyMergeOption, copyType,
            recursive, firstFound, isBackup, otherOptions, defaultSource, defaultDestination, outputEncoding)
        {
        }

        /// <summary>
        /// Gets the collection of changed data.
        /// </summary>
        /// <remarks>
        /// The collection of changed data between the compared file and the current file.
        /// </remarks>
        public Collection<string> ChangedText
        {
            get { return m_changedText; }
        }

        /// <summary>
        /// Gets the collection of added data.
        /// </summary>
        /// <remarks>
        /// The collection of added data between compared file and the current file.
        /// </remarks>
        public Collection<string> AddedText
        {
            get { return m_addedText; }
        }

        /// <summary>
        /// Gets the collection of result data.
        /// </summary>
        /// <remarks>
        /// The collection of the merged data between the compared file and the current file.
        /// </remarks>
        public Collection<string> MergedText
        {
            get { return m_mergedText; }
        }

        /// <summary>
        /// Merge writes only when this returns true, so the base class never writes a file;
        /// subclasses decide what counts as a change.
        /// </summary>
        public virtual bool IsChanged()
        {
            return false;
        }

        /// <summary>
        /// Lines for which this returns true are skipped by Compare; the base treats every line as
        /// data.
        /// </summary>
        protected virtual bool IsComment(string line)
        {
            return false;
        }

        /// <summary>
        /// Returns true when no line was changed or added, false when any was or when reading
        /// failed.
        /// </summary>
        public override bool Compare()
        {
            try
            {
                Collection<string> sourceInfo = Common.ReadFileInfo(Source);
                Collection<string> destInfo = Common.ReadFileInfo(Destination);

                // Index after which unmatched source lines are inserted; it starts at 0, so lines
                // added before any exact match go in after the first destination line: destination
                // [A, B] plus a new key X gives [A, X, B].
                int lastExistIndex = 0;
                bool foundAndChanged = false;
                m_comparedSource = Source;
                m_comparedDest = Destination;

                foreach (string src in sourceInfo)
                {
                    if (!IsComment(src))
                    {
                        // Check whether the same line exists.
                        // it's match if the same line exists in destInfo.
                        if (destInfo.Contains(src))
                        {
                            // IndexOf gives the first equal line, which becomes the anchor for
                            // later insertions so new lines stay next to the source line before
                            // them.
                            lastExistIndex = destInfo.IndexOf(src);
                            continue;
                        }

                        // if the same line doesn't exist,
                        // Check whether same LineNo exists.
                        string[] srcFields = src.Split(',');
                        int j;
                        foundAndChanged = false;
                        for (j = 0; j < destInfo.Count; j++)
                        {
                            // A destination line whose first comma field equals the source's
                            // first comma field counts as the same entry.
                            if (destInfo[j].Split(',')[0].Equals(srcFields[0], StringComparison.Ordinal))
                            {
                                // Without Overwrite a key match leaves the destination line as it
                                // is but still counts as found, so the line is neither changed nor
                                // added.
                                if (Overwrite)
                                {
                                    destInfo[j] = src + " IDS_MERGE_CHANGED_LINE";
                                    m_changedText.Add(destInfo[j]);
                                }
                                foundAndChanged = true;
                                break;
                            }
                        }
                        // Same LineNo doesn't exist in destInfo
                        if (!foundAndChanged)
                        {
                            string addedValue = src + " IDS_MERGE_ADDED_LINE";
                            // Pre-increment inserts after the anchor and moves the anchor onto the
                            // new line, so new lines in a row keep source order: with anchor 3,
                            // two new lines land at 4 and 5.
                            destInfo.Insert(++lastExistIndex, addedValue);
                            m_addedText.Add(addedValue);
                        }
                    }
                }
                // Keep merged data
                m_mergedText = destInfo;
                if (m_changedText.Count > 0 || m_addedText.Count > 0)
                {
                    return false;
                }
            }
            catch (System.Exception e)
            {
                // Any read or parse error also returns false; its message is kept in ErrMsg
                // for the caller.
                ErrMsg = e.Message;
                return false;
            }
            return true;
        }

        public override bool Merge()
        {
            // Check if read only
            if ((File.GetAttributes(Destination) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                return true;
            }

            // Compare is rerun when there is no cached result or the paths differ, ignoring case,
            // from those it ran on; if that fresh compare finds no difference nothing is written.
            if (string.IsNullOrEmpty(m_comparedSource) ||
                string.IsNullOrEmpty(m_comparedDest) ||
                m_mergedText == null ||
                !m_comparedSource.Equals(Source, StringComparison.CurrentCultureIgnoreCase) ||
                !m_comparedDest.Equals(Destination, StringComparison.CurrentCultureIgnoreCase))
            {
                // Executes compare.
                if (Compare())
                {
                    return true;
                }
            }
            if (!IsChanged())
            {
                return true;
            }
            // Backup existing file
            BackupPath = BackupFile(Destination);

            // Save result to destination file
            FormatMergedResult(m_mergedText);
            // The destination is overwritten, not appended to, with the formatted lines in
            // OutputEncoding.
            using (StreamWriter writer = new StreamWriter(Destination, false, OutputEncoding))
            {
                foreach (string text in m_mergedText)
                {
                    writer.WriteLine(text);
                }
            }

            return true;
        }

        /// <summary>
        /// Turns each tag into a comment line just above the tagged line: "* " plus the resource
        /// text and today's short date for WdEnvProcess, "; " otherwise. When the line above
        /// already holds that resource text, such as a comment from an earlier merge, it is
        /// overwritten with the new date instead of stacking a second comment. After an insert, idx
        /// moves forward so it points at the data line again.
        /// </summary>
        private void FormatMergedResult(Collection<string> mergedText)
        {
            // For SymbolMenuProcess and LineTypeProcess this is set after an added line containing
            // "*" gets its comment; while it is set, later added lines get no comment of their own
            // until a line containing "*" clears it, so added lines under one "*" header share one
            // comment.
            bool skipFlg = false;
            // Add IDS_MERGE_CHANGED_LINE and IDS_MERGE_ADDED_LINE marks.
            for (int idx = 0; idx < mergedText.Count; idx++)
            {
                if (this is SymbolMenuProcess || this is LineTypeProcess)
                {
                    if (mergedText[idx].Contains("*") & skipFlg)
                    {
                        skipFlg = false;
                    }
                }
                if (mergedText[idx].Contains("IDS_MERGE_CHANGED_LINE"))
                {
                    mergedText[idx] = mergedText[idx].Replace(" IDS_MERGE_CHANGED_LINE", string.Empty);
                    string dataComment = Resources.IDS_MERGE_CHANGED_LINE + " " + DateTime.Now.ToShortDateString();
                    if (this is WdEnvProcess)
                    {
                        dataComment = "* " + dataComment;
                    }
                    else
                    {
                        dataComment = "; " + dataComment;
                    }
                    if (idx > 0 && mergedText[idx - 1].Contains(Resources.IDS_MERGE_CHANGED_LINE))
                    {
                        mergedText[idx - 1] = dataComment;
                    }
                    else
                    {
                        mergedText.Insert(idx, dataComment);
                        idx++;
                    }
                }
                if (mergedText[idx].Contains("IDS_MERGE_ADDED_LINE"))
                {
                    mergedText[idx] = mergedText[idx].Replace(" IDS_MERGE_ADDED_LINE", string.Empty);

                    if ((this is SymbolMenuProcess || this is LineTypeProcess))
                    {
                        if (skipFlg)
                        {
                            // The tag was already stripped above, so a skipped line is written
                            // without a comment.
                            continue;
                        }
                        if (mergedText[idx].Contains("*"))
                        {
                            skipFlg = true;
                        }
                    }

                    string dataComment = Resources.IDS_MERGE_ADDED_LINE + " " + DateTime.Now.ToShortDateString();
                    if (this is WdEnvProcess)
                    {
                        dataComment = "* " + dataComment;
                    }
                    else
                    {
                        dataComment = "; " + dataComment;
                    }
                    if (idx > 0 && mergedText[idx - 1].Contains(Resources.IDS_MERGE_ADDED_LINE))
                    {
                        mergedText[idx - 1] = dataComment;
                    }
                    else
                    {
                        mergedText.Insert(idx, dataComment);
                        idx++;
                    }
                }
            }
        }
    }

    public class WdEnvProcess : TextFileProcess
    {
        #region Method

        public WdEnvProcess(string source, string destination, bool overwrite,
            string processType, string copyMergeOption, CopyType copyType,
            bool recursive, bool firstFound, bool isBackup, string otherOptions,
            string defaultSource, string defaultDestination)
            : base(source, destination, overwrite, processType, copyMergeOption, copyType,
            recursive, firstFound, isBackup, otherOptions, defaultSource, defaultDestination)
        {
        }
        /// <summary>
        /// Unlike the base, any changed or added line makes Merge write the file.
        /// </summary>
        public override bool IsChanged()
        {
            return m_changedText.Count > 0 || m_addedText.Count > 0;
        }

        /// <summary>
        /// A line such as "*KEY,..." is not a comment here; it is data, and Compare matches it
        /// against "KEY,...".
        /// </summary>
        protected override bool IsComment(string text)
        {
            return
                string.IsNullOrEmpty(text) ||
                text.StartsWith("* ", StringComparison.Ordinal) ||
                text.StartsWith("**", StringComparison.Ordinal) ||
                text.Equals("*", StringComparison.Ordinal);
        }

        /// <summary>
        /// Valid means the file exists and some line, upper-cased, contains WD,%PF_DIR%/SUPPORT/. A
        /// read-only destination is accepted without being read, as Merge also returns true for it
        /// without writing. Any error stores its message in ErrMsg and returns false.
        /// </summary>
        public override bool ValidateContent(string file, bool isSource)
        {
            try
            {
                if (string.IsNullOrEmpty(file) || !File.Exists(file))
                {
                    return false;
                }
                if (!isSource)
                {
                    // Check if read only
                    if ((File.GetAttributes(file) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        return true;
                    }
                }
                // Encoding.Default is used unless the file starts with a byte order mark, which
                // the third argument lets the reader detect.
                using (StreamReader reader = new StreamReader(file, Encoding.Default, true))
                {
                    while (!reader.EndOfStream)
                    {
                        string text = reader.ReadLine();
                        if (text.ToUpper().Contains("WD,%PF_DIR%/SUPPORT/"))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            catch (System.Exception e)
            {
                ErrMsg = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Same walk as TextFileProcess.Compare, except that key matching strips one leading "*".
        /// </summary>
        public override bool Compare()
        {
            try
            {
                Collection<string> sourceInfo = Common.ReadFileInfo(Source);
                Collection<string> destInfo = Common.ReadFileInfo(Destination);

                int lastExistIndex = 0;
                bool foundAndChanged = false;
                m_comparedSource = Source;
                m_comparedDest = Destination;
                foreach (string src in sourceInfo)
                {
                    if (!IsComment(src))
                    {
                        // Check whether the same line exists.
                        // it's match if the same line exists in destInfo.
                        if (destInfo.Contains(src))
                        {
                            lastExistIndex = destInfo.IndexOf(src);
                            continue;
                        }

                        // if the same line doesn't exist,
                        // Check whether same LineNo exists.
                        string[] srcFields = src.Split(',');
                        int j;
                        for (j = 0, foundAndChanged = false; j < destInfo.Count; j++)
                        {
                            string destLine = destInfo[j];
                            string srcKey = srcFields[0];
                            // One leading "*" is removed from both sides before the key compare,
                            // so "WD_A,1" in the source matches "*WD_A,0" in the destination and,
                            // in overwrite mode, replaces it.
                            if (destInfo[j].StartsWith("*", StringComparison.Ordinal))
                            {
                                destLine = destInfo[j].Substring(1);
                            }
                            if (srcKey.StartsWith("*", StringComparison.Ordinal))
                            {
                                srcKey = srcFields[0].Substring(1);
                            }
                            if (destLine.Split(',')[0].Equals(srcKey, StringComparison.Ordinal))
                            {
                                if (Overwrite)
                                {
                                    destInfo[j] = src + " IDS_MERGE_CHANGED_LINE";
                                    m_changedText.Add(destInfo[j]);
                                }
                                foundAndChanged = true;
                                break;
                            }
                        }
                        // Same LineNo doesn't exist in destInfo
                        if (!foundAndChanged)
                        {
                            string addedValue = src + " IDS_MERGE_ADDED_LINE";
                            destInfo.Insert(++lastExistIndex, addedValue);
                            m_addedText.Add(addedValue);
                        }
                    }
                }
                // Keep merged data
                m_mergedText = destInfo;
                if (m_changedText.Count > 0 || m_addedText.Count > 0)
                {
                    return false;
                }
            }
            catch (System.Exception e)
            {
                ErrMsg = e.Message;
                return false;
            }
            return true;
        }
        #endregion
    }
}
