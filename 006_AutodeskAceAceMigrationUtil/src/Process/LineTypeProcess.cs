using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using Autodesk.Ace.AceMigrationUtil.Properties;
using Autodesk.Ace.AceMigrationUtil.Dialog;

namespace Autodesk.Ace.AceMigrationUtil.Process
{
    public class LineTypeProcess : TextFileProcess
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="source">source path</param>
        /// <param name="destination">destination path</param>
        /// <param name="overwrite">overwrite destination file or not</param>
        /// <param name="processType">current process type</param>
        /// <param name="copyMergeOption">Merge file or copy directly.</param> 
        /// <param name="copyType">Validate dest file or not</param>
        /// <param name="recursive">repeated check all subfolders or top folder</param>
        /// <param name="firstFound">just do for the first selected item or do all selected one </param>
        /// <param name="isBackup">backup the file in destination folder when overwrite file</param>
        /// <param name="otherOptions">other process options</param>
        /// <param name="defaultSource">Default source file path</param>
        /// <param name="defaultDestination">Default destination file path</param>
        public LineTypeProcess(string source,
                               string destination,
                               bool overwrite,
                               string processType,
                               string copyMergeOption,
                               CopyType copyType,
                               bool recursive,
                               bool firstFound,
                               bool isBackup,
                               string otherOptions,
                               string defaultSource,
                               string defaultDestination) :
            base(source, destination, overwrite, processType, copyMergeOption,
                copyType, recursive, firstFound, isBackup, otherOptions, defaultSource,
                defaultDestination, Encoding.Default)
        {
        }

        /// <summary>
        /// <see cref="TextFileProcess.IsChanged"/>
        /// </summary>
        public override bool IsChanged()
        {
            // True when the merge changed or added at least one line.
            return m_changedText.Count > 0 || m_addedText.Count > 0;
        }


        protected override bool IsComment(string line)
        {
            // Only lines starting with ";" count as comments. An empty line is not a comment here,
            // unlike in SymbolMenuProcess.
            return line.StartsWith(";", StringComparison.Ordinal);
        }

        /// <summary>
        /// <see cref="FileProcess.ValidateContent"/>
        /// </summary>
        public override bool ValidateContent(string file, bool isSource)
        {
            try
            {
                if (String.IsNullOrEmpty(file) || !File.Exists(file))
                {
                    return false;
                }

                //check it's readOnly or not
                if (!isSource && (File.GetAttributes(file) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    return true;
                }

                // The system default code page is used, but a byte-order mark takes precedence.
                using (StreamReader sReader = new StreamReader(file, Encoding.Default, true))
                {
                    while (!sReader.EndOfStream)
                    {
                        // grab a line
                        string readText = sReader.ReadLine();

                        /*
                        #Customize file LineType this options sure is first line.
                        *LineType 

                        #Customize file LineType first contain element should be A,
                        A,3_dot,TXTLTYP_FOOTPRINT_3_DOT,""," __ __ __ __ __ __ __ __ __ _","",""
                         */
                        if (readText.StartsWith("*", StringComparison.Ordinal) && sReader.ReadLine().StartsWith("A", StringComparison.Ordinal))
                        {
                            return true;                                
                        }
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                ErrMsg = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// <see cref="FileProcess.Compare"/>
        /// </summary>
        public override bool Compare()
        {
            try
            {
                /*
               Read the file first
               *LineType 
               #Customize file LineType first contain element should be A,
               A,3_dot,TXTLTYP_FOOTPRINT_3_DOT,""," __ __ __ __ __ __ __ __ __ _","",""

               #Source file: should not contain A,3_dot,
               #Destination file: A,3_dot, TXTLTYP_FOOTPRINT_3_DOT2, and ignore A,,A,3_dot,      
               The same number E.g.: A,4,A_LEADER_1024,..., A,4_TXTLTYP_FOOTPRINT_1,.....A,3_dot,TXTLTYP_FOOTPRINT_2,
               
                           A,1,TXTLTYP_FOOTPRINT_3,""," __ __ __ __ __ __ __ __ __ _","",""
                           A,2,TXTLTYP_FOOTPRINT_4,""," __ _ _ _ _ _ _ _ _ _ _ _ _","",""
                           A,3,TXTLTYP_FOOTPRINT_1,""," __ _ _ _ _ _ _ _ _ _ _ _ _ _","",""
                           A,4,TXTLTYP_FOOTPRINT_2,""," _ _ _ _ _ _ _ _ _ _ _ _ _ _ _","",""
                           A,5,TXTLTYP_FOOTPRINT_3,""," __ __ __ _ _ _ _ _ _ _ _ _ _ _","",""
                           A,6,TXTLTYP_FOOTPRINT_4,""," __ __ __ _ _ _ _ _ _ _ _ _ _ _","",""
                           A,7,TXTLTYP_FOOTPRINT_1,""," __ __ _ _ _ _ _ _ _ _ _ _ _ _ _","",""
                           A,8,TXTLTYP_FOOTPRINT_2,""," __ _ _ _ _ _ _ _ _ _ _ _ _ _ _ _","",""
                */
                Collection<string> sourceText = Common.ReadFileInfo(Source);
                Collection<string> destText = Common.ReadFileInfo(Destination);
                
                //init the destination index
                int destIndex = 0;
                bool sameName = false;
                // The count is captured before any inserts, so the name search below never reaches
                // lines added in this pass.
                int destTextCount = destText.Count;
                m_comparedSource = Source;
                m_comparedDest = Destination;
               
                for (int i = 0; i < sourceText.Count; i++)
                {
                    if (IsComment(sourceText[i]))
                    {
                        continue;
                    }

                    // An identical line moves the insertion anchor to that line, so later
                    // additions land after the last line that matched.
                    if (destText.Contains(sourceText[i]))
                    {
                        destIndex = destText.IndexOf(sourceText[i]);
                        continue;
                    }

                    // The text before the first comma, such as "*LineType", is the key used to look
                    // for a same-named definition; a line of "A" takes the field after it too.
                    string[] sourceValues = sourceText[i].Split(',');
                    int index = 0;
                    sameName = false;

                    //linetype name are same text, but line description or other property are diff.
                    for (; index < destTextCount; index++)
                    {
                        // The key must match exactly, and for a line of "A" the field after it too.
                        string[] destValues = destText[index].Split(',');
                        if (String.Equals(destValues[0], sourceValues[0], StringComparison.Ordinal) &&
                            (sourceValues.Length < 2 || sourceValues[0].StartsWith("*", StringComparison.Ordinal) ||
                             (destValues.Length > 1 && String.Equals(destValues[1], sourceValues[1], StringComparison.Ordinal))))
                        {
                            // Without Overwrite, a same-named line is neither replaced nor added.
                            if (Overwrite)
                            {
                                // The marker text is appended to the line itself. Later steps rely
                                // on it to show which lines were changed.
                                destText[index] = sourceText[i] + " IDS_MERGE_CHANGED_LINE";
                                m_changedText.Add(destText[index]);
                            }

                            sameName = true;
                            break;
                        }
                    }

                    if (!sameName)
                    {
                        //It's need to mark source and dest: E.g.: mark ZIGZAG
                        //A,44_dot_ZIGZAG20,ZIGZAG20_dot,"",".  .  .  .  .  .  .  .  .  .  .  .  .  .  ."
                        //A,45_ZIGZAG_002,ZIGZAG_002,"","--  .  .  . --  .  .  . --  .  .  . --- --  .  N  .  .  N  .  .  N  .  .  N  .  .  N  .  .  N  .  .  N  . --  .  .  .  .  .  .  .  .  .  .  ."
                        //A,ZIGZAG_002,ZIGZAG_002,"","--  .  .  . --  .  .  . --  .  .  . --- --  .  N  .  .  N  .  .  N  .  .  N  .  .  N  .  .  N  .  .  N  . --  .  .  .  .  .  .  .  .  .  .  ."
                        //A,49_dot,dot,"",".  .  .  .  .  .  .  .  .  .  .  .  .  .  ."
                        //A,50_dot2,dot2,"",".  .  .  .  .  .  .  .  .  .  .  .  .  .  ."
                        //A,51_ZIGZAG_GRAPH2,ZIGZAG_GRAPH2,"","-  .  .  .  .  .  .  .  .  .  .  N  .  .  N  .  .  .  .  .  .  .  .  .  .  .  .  .  .  .  .  .  .  ."
                        //A,52_FOOTPRINT_LINE4,FOOTPRINT_LINE4,"","--  . --  .  N  .  .  N  .  .  N  .  . "
                        string newAddLine = sourceText[i] + " IDS_MERGE_ADDED_LINE";
                        
                        //the same destination index: e.g. dest index =3, new A,3,******, insert the dest index = 4.
                        destText.Insert(++destIndex, newAddLine);
                        m_addedText.Add(newAddLine);
                        
                        /*
                        E.g.:A,9_dot,dot,"",".  .  .  .  .  .  .  .  .  .  .  .  .  .  ." : then it should also merge A,10_dot2,dot2,"",".  .  .  .  .  .  .  .  .  .  .  .  .  .  ."       
                        3  A,2,dot2,"",".  .  .  .  .  .  .  .  .  .  .  .  .  .  ."
                        4 #insert A, 10_dot2,dot2,"",".  .  .  .  .  .  .  .  .  .  .  .  .  .  ."
                        5 A,3,dot,"",".  .  .  .  .  .  .  .  .  .  .  .  .  .  ."
                        6 #insert A,9_dot,dot,"",".  .  .  .  .  .  .  .  .  .  .  .  .  .  ."
                        7 A,4,dot_line,"","--  .  .  . --  .  .  . --  .  .  . --- --  .  N  .  .  N  .  .  N  .  .  N  .  .  N  .  . "
                        8 A,5,dot_line2,"","--  . --  .  N  .  .  N  .  .  N  .  . "
                        */
                        if (i + 1 < sourceText.Count)
                        {
                            newAddLine = sourceText[++i] + " IDS_MERGE_ADDED_LINE";
                            destText.Insert(++destIndex, newAddLine);
                            m_addedText.Add(newAddLine);
                        }
                    }

                } //for (int i = 0; i < sourceText.Count; i++)

                m_mergedText = destText;
                // True means the files already agree and nothing needs to be written.
                return m_changedText.Count <= 0 && m_addedText.Count <= 0 ? true : false;
            }
            catch
            {
                return false;
            }
        }
    }
}
