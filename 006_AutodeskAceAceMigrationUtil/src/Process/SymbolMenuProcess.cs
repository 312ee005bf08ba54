using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using Autodesk.Ace.AceMigrationUtil.Dialog;
using System.IO;
using Autodesk.Ace.AceMigrationUtil.Properties;
using Autodesk.Ace.AceMigrationUtil.Report;

namespace Autodesk.Ace.AceMigrationUtil.Process
{
    public class MenuFile
    {
        /// <summary>
        /// Maps a menu title such as "**M47" to its MenuInfo.
        /// </summary>
        public Hashtable menuTable = new Hashtable();
    }

    public class MenuInfo
    {
        /// <summary>
        /// The title line that opens the menu, for example "**M0".
        /// </summary>
        public string id;

        //the items here are not including the userName and imageName elements 
        public Collection<string> menuInfos = new Collection<string>();

        //command as key is used to find the valid item including userName and imageName element
        public Dictionary<string, CommandInfo> commandTable = new Dictionary<string, CommandInfo>();


        /// <summary>
        /// Full lines whose command was already in commandTable. They are kept so they can still be
        /// compared and merged.
        /// </summary>
        public Collection<string> duplicatedCommands = new Collection<string>();
    }

    public class CommandInfo
    {
        public string content;
        public string commandName;
        public string imageName;
        public string command;        
    }

    /// <summary>
    /// Lines to change or add within a single menu, collected by Compare.
    /// </summary>
    public class MarkMenu
    {
        //mark all lines in a menu group
        public Collection<string> addedContentList = new Collection<string>();
        public Collection<string> changedContentList = new Collection<string>();
    }

    public class SymbolMenuProcess : TextFileProcess
    {
        /// <summary>
        /// Keyed by menu title, with a MarkMenu value. A non-empty table means the destination
        /// needs an update.
        /// </summary>
        private Hashtable m_markForChangeTable = new Hashtable();
        public Hashtable MarkResultTable
        {
            get { return m_markForChangeTable; }
        }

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
        public SymbolMenuProcess(string source,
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
                defaultDestination)
        {
        }

        /// <summary>
        /// <see cref="TextFileProcess.IsChanged"/>
        /// </summary>
        public override bool IsChanged()
        {
            return m_markForChangeTable.Count > 0;
        }

        protected override bool IsComment(string text)
        {
            // Blank lines are treated as comments, so they are skipped and never end a menu.
            return String.IsNullOrEmpty(text) || text.StartsWith(";", StringComparison.Ordinal);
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

                using (StreamReader sReader = new StreamReader(file, Encoding.Default, true))
                {
                    string readText = string.Empty;
                    while (!sReader.EndOfStream)
                    {
                        // grab a line
                        readText = sReader.ReadLine();

                        /*           
                        #Customize file mark the existing item(**M[0-9])
                        **M0
                        [^.]*Footprint TI1|[^.]*FPTI1|.FPT_CMD_
                        [^.]*Footprint TI2|[^.]*FPTI12|.FPT_CMD_
                        [^.]*Footprint TI3|[^.]*FPTI13|.FPT_CMD_
                        [^.]*Footprint OPTION|[^.]*FPOP|.FPT_CMD_


                        #Customize file mark the new item(;**M[0-9]
                        **M47
                        bad data alignment report|BADALIGN|FPT_CMD_ 
                        bad data edge report|BADEDGES|FPT_CMD_ 
                         */
                        if (readText.StartsWith("**M", StringComparison.Ordinal))
                        {
                            // Only the lines after a "**M" title are checked, and only up to a
                            // blank line. The file is valid once one line splits into exactly
                            // three "|" fields.
                            while (!sReader.EndOfStream && !String.IsNullOrEmpty(readText = sReader.ReadLine()))
                            {
                                if (readText.Split('|').Length == 3)
                                {
                                    return true;
                                }
                            }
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
            m_markForChangeTable.Clear();
            m_mergedText.Clear();

            //Create the format data of the file info
            MenuFile srcMenuFile = CreateMenuFile(Source);
            MenuFile destMenuFile = CreateMenuFile(Destination);
            m_comparedSource = Source;
            m_comparedDest = Destination;

            // CreateMenuFile never returns null, so this guard does not change the result.
            if (srcMenuFile == null || destMenuFile == null)
            {
                return true;
            }

            IDictionaryEnumerator srcEnum = srcMenuFile.menuTable.GetEnumerator();
            int index;
            Collection<string> destLines;
            IDictionaryEnumerator markEnum;
            while (srcEnum.MoveNext())
            {
                MenuInfo srcMenuInfo = srcEnum.Value as MenuInfo;
                if (srcMenuInfo == null)
                {
                    continue;
                }

                string key = srcEnum.Key.ToString();
                if (!destMenuFile.menuTable.ContainsKey(key))
                {
                    // A whole menu missing from the destination is recorded as added, including
                    // its title line.
                    AddToChangedList(key, srcMenuInfo, true);
                }
                else
                {
                    MenuInfo destMenuInfo = destMenuFile.menuTable[key] as MenuInfo;

                    IDictionaryEnumerator srcCommandEnum = (IDictionaryEnumerator)srcMenuInfo.commandTable.GetEnumerator();
                    while (srcCommandEnum.MoveNext())
                    {
                        string srcKey = srcCommandEnum.Key.ToString();
                        CommandInfo srcCommandInfo = srcCommandEnum.Value as CommandInfo;

                        // Commands are matched by their third field. A new command is added, and
                        // an existing one is marked changed only with Overwrite and when its name
                        // or image differs, ignoring case.
                        if (!destMenuInfo.commandTable.ContainsKey(srcKey))
                        {
                            AddToChangedList(key, srcCommandInfo.content, true);
                        }
                        else if (Overwrite)
                        {
                            //add changed line here.
                            CommandInfo destCommandInfo = destMenuInfo.commandTable[srcKey];
                            if (string.Compare(srcCommandInfo.commandName, destCommandInfo.commandName, StringComparison.CurrentCultureIgnoreCase) != 0 ||
                                string.Compare(srcCommandInfo.imageName, destCommandInfo.imageName, StringComparison.CurrentCultureIgnoreCase) != 0)
                            {
                                AddToChangedList(key, srcCommandInfo.content, false);
                            }
                        }
                    }

                    //add duplicatedcommmand infomation, because the dictionary contains unique key.
                    if (srcMenuInfo.duplicatedCommands.Count > 0)
                    {
                        foreach (string text in srcMenuInfo.duplicatedCommands)
                        {
                            if (!destMenuInfo.duplicatedCommands.Contains(text))
                            {
                                AddToChangedList(key, text, true);
                            }
                        }
                    }
                }
            }

            //update the file array then write to the file
            index = 0;
            // The destination is read again as raw lines, because CreateMenuFile keeps no
            // positions for where to insert.
            destLines = Common.ReadFileInfo(Destination);
            markEnum = m_markForChangeTable.GetEnumerator();
            while (markEnum.MoveNext())
            {
                string key = markEnum.Key.ToString();
                MarkMenu markMenu = markEnum.Value as MarkMenu;

                //Normally menu title **M[0-9]... is existed in destination fileset, but some special dest menu maybe not same as 
                //source due to totally customized one, so create new menu(**M) and insert it to the file.
                index = destLines.IndexOf(key);
                if (index > -1)
                {
                    index += 1;
                    // Walks to the next "**M" title. A changed command overwrites its line in
                    // place, matched by the third field.
                    while (index < destLines.Count && !destLines[index].StartsWith("**M", StringComparison.Ordinal))
                    {
                        string[] contentText = destLines[index].Split('|');
                        if (contentText.Length != 3)
                        {
                            index++;
                            continue;
                        }

                        //find command for *footprint* commands: TI1/TI2/TI3/FPOP
                        foreach (string changedValue in markMenu.changedContentList)
                        {
                            string[] changedContents = changedValue.Split('|');
                            if (changedContents.Length != 3)
                            {
                                continue;
                            }

                            if (changedContents[2].Trim().Equals(contentText[2].Trim(), StringComparison.CurrentCultureIgnoreCase))
                            {
                                destLines[index] = changedValue + " IDS_MERGE_CHANGED_LINE";
                                break;
                            }
                        }

                        index++;
                    }

                    // Additions go at the end of the menu block, just before the next title or at
                    // the end of the file.
                    foreach (string addedValue in markMenu.addedContentList)
                    {
                        destLines.Insert(index++, addedValue + " IDS_MERGE_ADDED_LINE");
                    }
                }
                else
                {
                    //Insert menu to path: #**M48; #**M49; #**M50; #**M51; #**M53; #**M52; #**M54; 
                    //E.g.:insert **M48:
                    string number = markEnum.Key.ToString().Replace("**M", "");
                    int numIndex = 0;
                    for (; numIndex < number.Length; numIndex++)
                    {
                        if (!char.IsNumber(number, numIndex))
                        {
                            break;
                        }
                    }

                    int menuNumber = -1;
                    if (numIndex > 0)
                    {
                        //**M47--> 47
                        menuNumber = Convert.ToInt32(number.Substring(0, numIndex));
                    }

                    //search the bottom line item: 46,45,44...., insert the new menu after this line.
                    while (menuNumber >= 0)
                    {
                        menuNumber -= 1;
                        string findKeyName = "**M" + menuNumber.ToString();
                        index = destLines.IndexOf(findKeyName);
                        if (index >= 0)
                        {
                            break;
                        }
                    }

                    //not match, insert the end of the file.
                    int insertIndex = destLines.Count - 1;

                    //find the ending line by #** and **
                    if (index > 0)
                    {
                        insertIndex = index + 1;
                        for (; insertIndex < destLines.Count; insertIndex++)
                        {
                            if (destLines[insertIndex].StartsWith("**M", StringComparison.Ordinal) || destLines[insertIndex].StartsWith(";**M", StringComparison.Ordinal))
                            {
                                break;
                            }
                        }

                        //now the index pointer to the ********, and need to move the before line, then insert left added content.
                        insertIndex--;
                    }

                    foreach (string addedValue in markMenu.addedContentList)
                    {
                        destLines.Insert(++insertIndex, addedValue + " IDS_MERGE_ADDED_LINE");
                    }
                }
            }

            m_mergedText = destLines;

            return m_markForChangeTable.Count <= 0 ? true : false;
        }

        /// <summary>
        /// Parses a menu file into its titled menus. Trimmed "**M" lines start a menu, and
        /// "name|image|command" lines become commands. An empty file gives an empty MenuFile.
        /// </summary>
        private MenuFile CreateMenuFile(string file)
        {
            /*Read the file first
            #Menu with title: **M[0-9]
            **M0
            [^.]*Footprint TI1|[^.]*FPTI1|.FPT_CMD_
            [^.]*Footprint TI2|[^.]*FPTI12|.FPT_CMD_
            [^.]*Footprint TI3|[^.]*FPTI13|.FPT_CMD_
            [^.]*Footprint OPTION|[^.]*FPOP|.FPT_CMD_
            #normally, There is a *** between menus;
            **
            **M48
            #Footprint|Footprint|FPT_CMD_DESCTEMPLATES
            #Custom Footprint|CUSTFPRINT|FPT_CMD_CUSTOMFOOTPRINT
            **
            #Menu with title: ;**M[0-9]
            ;**M47
            #Customize file
            #bad data alignment report|BADALIGN|FPT_CMD_
            #bad data edge report|BADEDGES|FPT_CMD_ 
          
            //Search the menu line between **M49 and ** then parse other line: ;**M47; ;**M48; ;**M50; ,..., ;**M57;
            ;* check LOD report has been finished (for bad datapoint database update)
            ;* 7  LOD_REPLACE_ALIGNS       [LOD_REPLACE_ALIGNS()]        ALIGNSTATUSREPORT LD [221] [258] [226] [351] _YN
            ;* 8  BADALIGN                 [_BADALIGN]                  ;ALIGNSTATUSREPORT BD [221] [260] [226] [372]
            */
            MenuFile menu = new MenuFile();
            using (StreamReader sReader = new StreamReader(file, Encoding.Default, true))
            {
                if (sReader.EndOfStream)
                {
                    return menu;
                }

                string line = string.Empty;
                do
                {
                    // A "**M" title that ended the previous menu is already held in line, so
                    // it is not read again.
                    if (!line.StartsWith("**M", StringComparison.Ordinal))
                    {
                        line = sReader.ReadLine().Trim();
                    }

                    //replace *** space (e.g.;   **69) and the menu should start with **M keyword.
                    if (!IsComment(line) && line.StartsWith("**M", StringComparison.Ordinal))
                    {
                        MenuInfo loadMenu = new MenuInfo();
                        loadMenu.id = line;

                        bool isMenuLine = true;
                        //The menu should have content which is not ended with **;
                        while (!sReader.EndOfStream)
                        {
                            //get next menu
                            line = sReader.ReadLine().Trim();
                            if (line.StartsWith("**M", StringComparison.Ordinal))
                            {
                                break;
                            }

                            // The "||" separator line is ignored, so it never counts as a command
                            // or a menu line.
                            if (!IsComment(line) && !line.Equals("||"))
                            {
                                try
                                {
                                    string[] values = line.Split('|');
                                    if (values.Length == 3)
                                    {
                                        // After the first command line, later lines without three
                                        // fields are no longer collected as menu lines.
                                        isMenuLine = false;
                                        CommandInfo command = new CommandInfo();
                                        command.content = line.Trim();
                                        command.commandName = values[0].Trim();
                                        command.imageName = values[1].Trim();
                                        command.command = values[2].Trim();

                                        if (!string.IsNullOrEmpty(command.command))
                                        {
                                            if (!loadMenu.commandTable.ContainsKey(command.command))
                                            {
                                                loadMenu.commandTable.Add(command.command, command);
                                            }
                                            else
                                            {
                                                loadMenu.duplicatedCommands.Add(command.content);
                                            }
                                        }
                                    }
                                    else if (isMenuLine)
                                    {
                                        //include the command controled by CMDECHO like: CMDECHO IDS_CMD_SIDE_ONLY|||CMDECHO
                                        loadMenu.menuInfos.Add(line.Trim());
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }

                        // If a title repeats, the first menu is kept and the later one is dropped.
                        if (!menu.menuTable.ContainsKey(loadMenu.id))
                        {
                            menu.menuTable.Add(loadMenu.id, loadMenu);
                        }
                    }

                } while (!sReader.EndOfStream);
            }

            return menu;
        }

        /// <summary>
        /// Adds the value to the added or changed list of the named menu, creating the MarkMenu on
        /// first use.
        /// </summary>
        private void AddToChangedList(string key, string value, bool isAddedValue)
        {
            MarkMenu markMenu = m_markForChangeTable[key] as MarkMenu;
            if (markMenu == null)
            {
                markMenu = new MarkMenu();
            }

            if (isAddedValue)
            {
                markMenu.addedContentList.Add(value);
            }
            else
            {
                markMenu.changedContentList.Add(value);
            }

            if (!m_markForChangeTable.ContainsKey(key))
            {
                m_markForChangeTable.Add(key, markMenu);
            }
        }

        /// <summary>
        /// Marks a whole menu: the title, then the menu lines, commands and duplicates, in the
        /// order they are later inserted.
        /// </summary>
        private void AddToChangedList(string key, MenuInfo menu, bool isAdded)
        {
            AddToChangedList(key, menu.id, isAdded);

            foreach (string menuValue in menu.menuInfos)
            {
                AddToChangedList(key, menuValue, isAdded);
            }

            IDictionaryEnumerator commandEnum = (IDictionaryEnumerator)menu.commandTable.GetEnumerator();

            while (commandEnum.MoveNext())
            {
                CommandInfo commandInfo = commandEnum.Value as CommandInfo;
                if (commandInfo == null)
                {
                    continue;
                }

                AddToChangedList(key, commandInfo.content, isAdded);
            }

            foreach (string nameContent in menu.duplicatedCommands)
            {
                AddToChangedList(key, nameContent, isAdded);
            }
        }
    }
}
