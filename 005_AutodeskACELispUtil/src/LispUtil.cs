using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using AceMgdUtils;
using Autodesk.AutoCAD.Geometry;
using System.Net.NetworkInformation;
using Autodesk.AutoCAD.ApplicationServices;
using System.Runtime.InteropServices;
using System.IO; 

namespace Autodesk.ACE.LispUtil
{
    /// <summary>
    /// Static helpers registered as Lisp functions. A Lisp function returning null yields nil,
    /// which is how "not found" reaches the caller.
    /// </summary>
    public class LispUtil
    {
        private const String TRMS_FAMILY = "TRMS";
        private const String PLCIO_FAMILY = "PLCIO";

        #region Constants
        /// <summary>
        /// A constant string object representing a space. 
        /// </summary>
        public const String spaceStr = " ";
        /// <summary>
        /// A constant string object representing nil. 
        /// </summary>
        public const String nilStr = "nil";
        /// <summary>
        /// A constant string object representing the number one. 
        /// </summary>
        public const String oneStr = "1";
        /// <summary>
        /// A constant string object representing the opening of the list function. 
        /// </summary>
        public const String listStartStr = "(list";
        /// <summary>
        /// A constant string object representing an opening bracket for just one element list. 
        /// </summary>
        public const String listStartBracket = "(";
        /// <summary>
        /// A constant string object representing the closing of the list function. 
        /// </summary>
        public const String listEndStr = ")";
        /// <summary>
        /// A constant string object representing a double quote character. 
        /// </summary>
        public const String doubleQuoteStr = "\"";
        #endregion

        // helper to check the IP address in a network file system
        // IP is ended by a back slash
        // return null, if the file path not on a network share
        private static string GetNetworkIPAddress(string filePath)
        {

            // Only UNC paths count as network paths. A mapped drive letter returns null here, so
            // it skips the ping and goes straight to File.Exists.
            if (filePath.StartsWith(@"\\", System.StringComparison.Ordinal))
            {
                const int startIndex = 2;  // skip the first two back slashes meanning the network share
                var endIndex = filePath.IndexOf(@"\", startIndex, System.StringComparison.Ordinal);
                // A bare \\host with no further back slash takes the rest of the string as the
                // host name.
                if (endIndex == -1)
                {
                    endIndex = filePath.Length;
                }
                return filePath.Substring(startIndex, endIndex - startIndex);
            }
            return null;
        }

        /// <summary>
        /// Checks for the existence of the file.
        /// </summary>
        /// <param name="args">The argument list contains a full path to a file.</param>
        /// <returns>Nil if the file does not exist or a string representing the full path to the file exists.</returns>
        [LispFunction("ACE_FIND_FILE_QUICK")]
        public static String AceFindFile(ResultBuffer args)
        {
            // AsArray is called before any null check, so a call with no arguments at all depends
            // on how the host passes an empty buffer.
            TypedValue[] values = args.AsArray();
            if (values != null && values.Length >= 1)
            {
                // A non-string first argument falls through to nil rather than raising an error
                // back into Lisp.
                if (values[0].TypeCode == (int)ResultBufferHelper.TypeCode.RTSTR)
                {
                    String filePath = values[0].Value as String;
                    
                    try
                    {
                        bool bCanAccessNetwork = false;
                        
                        // check if network drive is accessible and disconnect directly, for the ping need a wait time
                        string networkIP = GetNetworkIPAddress(filePath);
                        // Pinging first bounds the wait to about one second per call, instead of
                        // letting File.Exists block on an unreachable share.
                        if(null != networkIP)
                        {
                            Ping pinger = new Ping();
                            // The host part can be a name or an address. A name that fails to
                            // resolve throws, and the catch below turns that into nil.
                            PingReply pingReply = pinger.Send(networkIP, 1000);
                            if(pingReply.Status  == IPStatus.Success)
                            {
                                bCanAccessNetwork = true;
                            }
                        }

                        // File could a garbage path slipped through, System.Security.SecurityException, System.UnauthorizedAccessException are caught and return null
                        if(((null == networkIP)  || bCanAccessNetwork)  && System.IO.File.Exists(filePath))
                        {
                            return filePath;
                        }
                    }
                    catch (System.Exception) {/* Do nothing at this time */ }
                }
            }
            return null;
        }

        #region Public lisp functions 
        /// <summary>
        /// AEKABOOM deliberately raises an exception. 
        /// </summary>
        /// <param name="args">The arguments are ignored.</param>
        /// <returns>Never returns normally.</returns>
        [LispFunction("AEKABOOM")]
        public static ResultBuffer AeKaBoom(ResultBuffer args)
        {
            // The null dereference is the whole purpose of this function, so that the exception
            // path through the Lisp bridge can be exercised.
            String nullString = null;
            _ = nullString.Length;

            return null;
        }

        /// <summary>
        /// Retrieves the tolerance values used by AutoCAD.
        /// AutoCAD represents lengths in the current model units, and angles in degrees.
        /// </summary>
        /// <param name="args">The argument list contains no arguments for this lisp extension.</param>
        /// <returns>Returns ResultBuffer containing the equal points tolerance and the equal vectors tolerance.</returns>
        [LispFunction("ACE_GET_ACAD_TOLGLOBALS")]
        public static ResultBuffer AceGetAcadTolGlobals(ResultBuffer args)
        {
            // Both values are returned as reals, in the order EqualPoint then EqualVector. Lisp
            // callers read them by position.
            TypedValue[] arg = { new TypedValue((int)ResultBufferHelper.TypeCode.RTREAL, Tolerance.Global.EqualPoint),
                                 new TypedValue((int)ResultBufferHelper.TypeCode.RTREAL, Tolerance.Global.EqualVector)
                               };
            return new ResultBuffer(arg);
        } // AceGetAcadTolGlobals
        #endregion

        /* globals catalog file */
        public static String getCatalogFile()
        {
            return getCatalogDatabaseFilePath();
        }

        /// <summary>(ace_cb_figure_mccdb_fnam_int): the catalog database's path; "" when none is found.</summary>
        [LispFunction("ace_cb_figure_mccdb_fnam_int")]
        public static String AceCbFigureMccdbFnamInt(ResultBuffer args)
        {
            return getCatalogFile();
        }

        internal static String getCatalogDatabaseFilePath()
        {
            String filepath = String.Empty;
            // The search order runs from most specific to least: a project-named catalog, a
            // default catalog beside the project, the user folder, the catalogs folder, the
            // general file search, and finally the project setting.
            String projectpath = ProjectUtil.GetActiveProjectFileName();

            if (File.Exists(projectpath))
            {
                // Worked example: project C:\p\Job1.wdp gives C:\p\Job1_cat.mdb.
                filepath = Path.Combine(Path.GetDirectoryName(projectpath), Path.GetFileNameWithoutExtension(projectpath) + "_cat.mdb");
                if (File.Exists(filepath))
                    return filepath;

                filepath = Path.Combine(Path.GetDirectoryName(projectpath), "default_cat.mdb");
                if (File.Exists(filepath))
                    return filepath;
            }

            // search user folder
            if (!String.IsNullOrEmpty(filepath = LispUtil.getEnvValidFilePath("GBL_wd_usr", "default_cat.mdb")))
                return filepath;

            // search catalog folder
            if (!String.IsNullOrEmpty(filepath = LispUtil.getEnvValidFilePath("GBL_wd_catalogs", "default_cat.mdb")))
                return filepath;

            // search for some driectory defined in the GBL variables and filename is default_cat.mdb
            if (!String.IsNullOrEmpty(filepath = LispUtil.findAcadeFile(0, "default_cat.mdb")))
                return filepath;

            // The explicit project catalog path is consulted only after every folder search has
            // failed, and only when the setting equals exactly 1.
            int useprojectcatalogdbusage = 0;

            if (ProjectUtil.GetProjectSetting(ProjectUtil.USEPROJECTCATALOG, ref useprojectcatalogdbusage) &&
                1 == useprojectcatalogdbusage)
            {
                // When the setting is read but the file is missing, filepath still holds that
                // path, but the method returns String.Empty regardless.
                if (ProjectUtil.GetProjectSetting(ProjectUtil.PROJECTCATALOGPATH, ref filepath) &&
                    System.IO.File.Exists(filepath))
                    return filepath;
            }

            // This returns an empty string rather than null on failure, unlike the other lookups
            // here, so callers should test with IsNullOrEmpty.
            return string.Empty;
        }

        internal static String getPathUnderUserOrProject(String filename)
        {
            String filepath = String.Empty;
            // When WD_ACADPATHFIRST is "1", the host support path wins over the user and project
            // folders. findAcadeFile skips its own final host lookup in that case, so the host is
            // searched exactly once.
            if (General.GetCachedGblValue("WD_ACADPATHFIRST") == "1")
            {
                try
                {
                    // A host lookup failure surfaces as an AutoCAD runtime exception and is
                    // treated as not found.
                    filepath = HostApplicationServices.Current.FindFile(filename, null, FindFileHint.Default);
                    if (System.IO.File.Exists(filepath))
                        return filepath;
                }
                catch (Autodesk.AutoCAD.Runtime.Exception) { }
            }
            // If GBL_wd_usr is unset, Path.Combine yields the bare filename, which File.Exists
            // resolves against the current directory.
            filepath = Path.Combine(General.GetCachedGblValue("GBL_wd_usr"), filename);
            if (File.Exists(filepath))
                return filepath;

            String projectpath = ProjectUtil.GetActiveProjectFileName();
            if (File.Exists(projectpath))
            {
                filepath = Path.Combine(Path.GetDirectoryName(projectpath), filename);
                if (File.Exists(filepath))
                    return filepath;
            }

            // This returns null on failure. getCatalogDatabaseFilePath returns String.Empty
            // instead.
            return null;
        }

        internal static String getSetFilesPath()
        {
            String setfilesdir = General.GetCachedGblValue("WD_SET_FILES");
            // A missing or unset WD_SET_FILES folder gives null, so callers never combine a path
            // onto an invalid directory.
            if (!Directory.Exists(setfilesdir))
                return null;

            return setfilesdir;
        }

        /// <summary>
        /// find file using acad environment variables and the variables set in the environments.ini file andin the project settings.
        /// </summary>
        /// <param name="options">this options restrict the locations where to search the file</param>
        /// <param name="filename">can be filename or a absolut path,if a absolut path is used the path is returned if the file exists</param>
        /// <returns>fully qualified path of the file or null, if not not available</returns>
        internal static String findAcadeFile(int options, String filename)
        {
            // The option bits can be OR-ed together. With 0, the catalog, the docset plc subfolder
            // and the set files are all skipped.
            const int SEARCH_CATALOG = 1;
            const int SEARCH_DOCSET_TRMS = 2;
            const int SEARCH_SETFILES = 4;

            // A rooted path that does not exist is still searched by name in the folders below.
            // Path.Combine then returns the rooted path unchanged, so the searches effectively
            // re-test that same path.
            if (Path.IsPathRooted(filename) && File.Exists(filename))
                return filename;

            String filepath = String.Empty;
            // The set files folder, when requested, takes precedence over every other location.
            if (SEARCH_SETFILES == (options & SEARCH_SETFILES))
            {
                String setfilesdir = LispUtil.getSetFilesPath();
                if (!String.IsNullOrEmpty(setfilesdir))
                {
                    filepath = Path.Combine(setfilesdir, filename);
                    if (File.Exists(filepath))
                        return filepath;
                }
            }

            // search user local directory
            filepath = LispUtil.getPathUnderUserOrProject(filename);
            // The alternate support folder is searched before the catalog and docset folders, so a
            // file placed there overrides those locations.
            if (!String.IsNullOrEmpty(filepath) && File.Exists(filepath))
                return filepath;

            // internal support for translation of IDs which are used in computations
            // cannot translated and should not be messed up with the translations
            if (!String.IsNullOrEmpty(filepath = LispUtil.getEnvValidFilePath("GBL_wd_sup_alt", filename)))
                return filepath;

            // search catalog directory
            if (SEARCH_CATALOG == (options & SEARCH_CATALOG))
            {
                if (!String.IsNullOrEmpty(filepath = LispUtil.getEnvValidFilePath("GBL_wd_catalogs", filename)))
                    return filepath;
            }

            // Worked example: with option 2 this probes <GBL_wd_DocSetWDBase>\plc\<filename>
            // before the plain docset folder.
            if (SEARCH_DOCSET_TRMS == (options & SEARCH_DOCSET_TRMS))
            {
                if (!String.IsNullOrEmpty(filepath = LispUtil.getEnvValidFilePath("GBL_wd_DocSetWDBase", filename, "plc")))
                    return filepath;
            }

            // search also docset directories
            if (!String.IsNullOrEmpty(filepath = LispUtil.getEnvValidFilePath("GBL_wd_DocSetWDBase", filename)))
                return filepath;
            if (!String.IsNullOrEmpty(filepath = LispUtil.getEnvValidFilePath("GBL_wd_DocSetBase", filename)))
                return filepath;

            // search in the sup with all subfolders
            if (!String.IsNullOrEmpty(filepath = LispUtil.getEnvValidFilePath("GBL_wd_sup", filename)))
                return filepath;

            // search in the base install location
            if (!String.IsNullOrEmpty(filepath = LispUtil.getEnvValidFilePath("GBL_wd_BaseInstall", filename)))
                return filepath;

            // The host search runs last here only when it was not already run first by
            // getPathUnderUserOrProject.
            if (General.GetCachedGblValue("WD_ACADPATHFIRST") != "1")
            {
                try
                {
                    filepath = HostApplicationServices.Current.FindFile(filename, null, FindFileHint.Default);
                    if (System.IO.File.Exists(filepath))
                        return filepath;
                }
                catch (Autodesk.AutoCAD.Runtime.Exception) { }
            }

            // hmm theres no file
            return null;
        }

        /// <summary>
        /// Only the folder itself is checked. Subfolders are never searched, despite the caller's
        /// remark about the sup folder. An unset variable yields null rather than a relative path.
        /// </summary>
        private static String getEnvValidFilePath(String envvarname, String filename, String relativepath = null)
        {
            String envDir = General.GetCachedGblValue(envvarname);
            if (String.IsNullOrEmpty(envDir)) return null;
            String filepath = String.IsNullOrEmpty(relativepath) ? Path.Combine(envDir, filename) : Path.Combine(envDir, relativepath, filename);

            if (!File.Exists(filepath)) return null;
            return filepath;
        }

    }

    /// <summary>
    /// public class containing information which will be used to create a component.
    /// </summary>
    public class EditComponentData
    {
        #region Enumerations 
        /// <summary>
        /// Denotes the context in which this object was selected from the UI. 
        /// </summary>
        public enum EditContext //  : int 
        {
            /// <summary>
            /// InsertFromCatalogBrowser
            /// </summary>
            InsertFromCatalogBrowser = 0,
            /// <summary>
            /// EMXAccept
            /// </summary>
            EMXAccept = 1
        } // EditContext enum 
        #endregion // Enumerations 

        /// <summary>
        /// The default public constructor for this class.
        /// </summary>
        public EditComponentData()
        {
            // Insertion from the catalog browser is the default context until a caller sets
            // another one.
            this.Context = EditComponentData.EditContext.InsertFromCatalogBrowser;
        }
        /// <summary>
        /// Catalog number of the component.
        /// </summary>
        public String CatalogNumber { get; set; }
        /// <summary>
        /// Manufacturer of the component.
        /// </summary>
        public String Manufacturer { get; set; }
        /// <summary>
        /// Assembly Code of the device
        /// </summary>
        public String AssemblyCode { get; set; }
        /// <summary>
        /// A collection of strings object containing the list of available pins for the device being inserted.
        /// </summary>
        public System.Collections.ObjectModel.Collection<String> PinList { get; set; }
        /// <summary>
        /// A string that will be inserted to the wdTextValue property of the device.
        /// </summary>
        public String TextValue { get; set; }
        /// <summary>
        /// The category of the device being inserted.
        /// </summary>
        public String Category { get; set; }
        /// <summary>
        /// A web link containing information about the device.
        /// </summary>
        public String WebLink { get; set; }
        /// <summary>
        /// Installation of the device.
        /// </summary>
        public String Installation { get; set; }
        /// <summary>
        /// Location of the device.
        /// </summary>
        public String Location { get; set; }
        /// <summary>
        /// First line of the description for the device.
        /// </summary>
        public String Description1 { get; set; }
        /// <summary>
        /// Second line of the description for the device.
        /// </summary>
        public String Description2 { get; set; }
        /// <summary>
        /// Third line of the description for the device.
        /// </summary>
        public String Description3 { get; set; }
        /// <summary>
        /// Context of the component.
        /// </summary>
        public EditContext Context { get; set; }
        /// <summary>
        /// Alternative Catalog Number for the device.
        /// </summary>
        public String AltCatalogNumber1 { get; set; }
        /// <summary>
        /// Alternative Manufacturer for the device.
        /// </summary>
        public String AltManufacturer1 { get; set; }
        /// <summary>
        /// Alternative Assembly Code for the device.
        /// </summary>
        public String AltAssemblyCode1 { get; set; }
        /// <summary>
        /// Alternative Category for the device.
        /// </summary>
        public String AltCategory1 { get; set; }
        /// <summary>
        /// Puts all member elements into the given result buffer
        /// </summary>
        public void AddToResultBuffer(ResultBuffer rb)
        {
            // A null buffer raises an explicit exception rather than adding nothing.
            if (null == rb) throw new NullReferenceException();

            // Lisp reads the result as one list by position, so the order of the adds below is the
            // contract. Every property always occupies a slot: a null value becomes nil rather
            // than being dropped.
            rb.Add(new TypedValue((int)ResultBufferHelper.TypeCode.RTLB));
            AddPropertyValue(rb, this.CatalogNumber);
            AddPropertyValue(rb, this.Manufacturer);
            AddPropertyValue(rb, this.AssemblyCode);
            // An empty or null pin list becomes nil in its slot. Otherwise it becomes a nested
            // list of pin strings.
            if (this.PinList == null || 0 >= this.PinList.Count)
            {
                rb.Add(new TypedValue((int)ResultBufferHelper.TypeCode.RTNIL));
            }
            else
            {
                rb.Add(new TypedValue((int)ResultBufferHelper.TypeCode.RTLB));
                foreach (String pinNum in this.PinList)
                {
                    AddPropertyValue(rb, pinNum);
                }
                rb.Add(new TypedValue((int)ResultBufferHelper.TypeCode.RTLE));
            }

            AddPropertyValue(rb, this.TextValue);
            AddPropertyValue(rb, this.Category);
            AddPropertyValue(rb, this.WebLink);
            AddPropertyValue(rb, this.Installation);
            AddPropertyValue(rb, this.Location);
            AddPropertyValue(rb, this.Description1);
            AddPropertyValue(rb, this.Description2);
            AddPropertyValue(rb, this.Description3);
            // Context goes out as a short: 0 for the catalog browser, 1 for EMXAccept.
            AddPropertyValue(rb, (short)this.Context);
            AddPropertyValue(rb, this.AltCatalogNumber1);
            AddPropertyValue(rb, this.AltManufacturer1);
            AddPropertyValue(rb, this.AltAssemblyCode1);
            AddPropertyValue(rb, this.AltCategory1);
            rb.Add(new TypedValue((int)ResultBufferHelper.TypeCode.RTLE));
        } // AddToResultBuffer

        private void AddPropertyValue(ResultBuffer rb, String param)
        {
            if (param == null)
            {
                rb.Add(new TypedValue((int)ResultBufferHelper.TypeCode.RTNIL));
                return;
            }
            rb.Add(new TypedValue((int)ResultBufferHelper.TypeCode.RTSTR, param));
        } // AddPropertyValue
        private void AddPropertyValue(ResultBuffer rb, short param)
        {
            rb.Add(new TypedValue((int)ResultBufferHelper.TypeCode.RTSHORT, param));
        } // AddPropertyValue
    } // public class EditComponentData
}
