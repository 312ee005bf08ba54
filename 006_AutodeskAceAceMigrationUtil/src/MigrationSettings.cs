/*
 * Loads a migration settings XML, either from a given file or from an embedded default resource,
 * and turns it into a shared two-level map: entry groups hold entries, and each entry holds a list
 * of FileProcess objects. Alias tokens such as %WD_DIR% are resolved to real folders. Source paths
 * use the selected product's folders and destination paths use the current product's folders.
 * InitializeSettings runs the build in order: read the XML, fill both alias dictionaries, build
 * the entries map, then prune processes whose source file is missing. Paths read from a wd.env
 * file build a second map, which is used to move processes to env-defined folders or back to their
 * defaults. ExportSettings turns resolved paths back into aliases, and SaveSettingsToFile writes
 * the result out as XML.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Reflection;
using Autodesk.Ace.AceMigrationUtil.Process;

namespace Autodesk.Ace.AceMigrationUtil
{
	/// <summary>
	/// All state lives in the fields of a single shared instance reached through Instance, and
	/// InitializeSettings rebuilds most of it.
	/// </summary>
	public class MigrationSettings
	{
		#region Fields

		/// <summary>
		/// Created lazily by the Instance getter, which does no locking.
		/// </summary>
		static MigrationSettings m_instance;
		/// <summary>
		/// Replaced on every InitializeSettings call; it is null when ReadXml fails, and then
		/// InitializeEntriesMap leaves the map empty.
		/// </summary>
		Settings m_defaultSettings = new Settings();
		//Dictionary EntriesInfo which contains EntryInfo's dictionary(id,Fileprocess),entryName and copyType.
		Dictionary<string, EntriesInfo> m_entriesMap = new Dictionary<string, EntriesInfo>();
		//Dictionary value is the aliasName and key is the aliasString for selected product. i.e (WD_DIR,C:\AcadeData\11.8\....).
		Dictionary<string, string> m_selectedProductPath = new Dictionary<string, string>();
		//Dictionary value is the aliasName and key is the aliasString........ (WD_DIR,C:\Data.2007\...)
		Dictionary<string, string> m_currentProductPath = new Dictionary<string, string>();
		string m_externalFilePath;
		/// <summary>
		/// Snapshot of the most recently loaded wd.env; GetItemsWithEnvPath, IsCustomizedPaths and
		/// UpdateProcessToDefaultPaths read it.
		/// </summary>
		EnvFileInfo m_currentWdEnv;
		/// <summary>
		/// Holds the wd.env that was current before the last ResolvePathsBasedOnWdEnv call;
		/// UpdateProcessWithWdEnvCustomizedPaths matches destinations against this one rather than
		/// the new one.
		/// </summary>
		EnvFileInfo m_prevWdEnv;
		//Dictionary to check whether which entry is define in WdEnv.
		Dictionary<string, RollBackInfo> m_wdEnvItemMap = new Dictionary<string, RollBackInfo>();
		/// <summary>
		/// Maps an entry name to its group name for every entry flagged DefineInWdEnv, so code that
		/// starts from an entry name can reach its EntriesInfo; Add throws if two such entries
		/// share a name.
		/// </summary>
		Dictionary<string, string> m_rollBackEntryMap = new Dictionary<string, string>();
		/// <summary>
		/// Starts as true when no product is installed; in custom mode entries are marked
		/// unselected and no processes are built.
		/// </summary>
		bool m_isCustom = (ProductInfo.InstalledProducts.Length == 0);

		#endregion

		#region C'ors

		/// <summary>
		/// Private, so the only instance is the one handed out by Instance.
		/// </summary>
		MigrationSettings()
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// Every member below that goes through Instance.SettingData reads this same object's
		/// m_entriesMap.
		/// </summary>
		public static MigrationSettings Instance
		{
			get
			{
			if (m_instance ==null)
				 m_instance = new MigrationSettings();

			return m_instance;
			}
		}

		//Dictionary of Entries which contains Entryname and a collection of EntyInfo.
		// A Single Entry contains Entryname and a hastable of EntryInfo.
		// Single EntryInfo contains copytype and a collection of fileprocesses.
		public Dictionary<string, EntriesInfo> SettingData
		{
			// Returns the live dictionary rather than a copy, so changes callers make show up in
			// every later call here.
			get { return m_entriesMap; }
		}
			
		public bool IsCustom
		{
			get { return m_isCustom; }
			set{ m_isCustom = value; }
		}

		/// <summary>
		/// Alias-to-folder map for the product being migrated to; destination paths are resolved
		/// against it.
		/// </summary>
		public Dictionary<string, string> CurrentProductPaths
		{
			get { return m_currentProductPath; }
		}

		/// <summary>
		/// Alias-to-folder map for the product being migrated from; source paths are resolved
		/// against it.
		/// </summary>
		public Dictionary<string, string> SelectedProductPaths
		{
			get { return m_selectedProductPath; }
		}

		public string CurrentWdEnvFilePath
		{
			get 
			{
				// Empty until ResolvePathsBasedOnWdEnv has loaded a wd.env file.
				if (null != m_currentWdEnv)
					return m_currentWdEnv.WdEnvFile;
				else
					return String.Empty;
			}
		}

		#endregion

		#region Public / Internal Methods

		public void InitializeSettings(string settingFilePath, bool custom)
		{
			m_externalFilePath = settingFilePath;
			m_isCustom = custom;
			// Rollback entries depend on the entries map that is about to be rebuilt, so stale
			// names are dropped first.
			m_rollBackEntryMap.Clear();

			// ReadXml returns null on any failure; the steps below still run and then leave both
			// the alias maps and the entries map built from nothing.
			m_defaultSettings = ReadXml(settingFilePath);
			m_prevWdEnv = null;
			m_currentWdEnv = null;

			// Only when an explicit file was read does its first version name become the selected
			// product; with the embedded default the selected product stays as it was.
			if (m_defaultSettings != null && !string.IsNullOrEmpty(settingFilePath))
			{
				var version = m_defaultSettings.Versions[0];
				if (version == null)
					return;

				ProductInfo.SelectedProduct = version.VersionName;
			}
			// The alias dictionaries must be filled before the entries map is built, because every
			// path resolution in InitializeEntriesMap reads them.
			InitializeWdEnvAliasDictionary();
			InitializeEntriesMap();
			// Runs last so it sees every process that both passes of InitializeEntriesMap created.
			RemoveInValidProcesses();
		}

		//Read Migration setting file and convert to managed objects.
		public Settings ReadXml(string path)
		{
			// A non-empty path that names no file makes XmlTextReader throw, and the catch below
			// turns that into null.
			try
			{
				Settings migrationSettings = null;
				var xmlSerializer = new XmlSerializer(typeof(Settings));
				if (!string.IsNullOrEmpty(path) || Common.FileExisted(path))
				{
					var settingsData = new XmlTextReader(path);
					// With no resolver, the reader does not fetch external DTDs or entities
					// referenced by the settings file.
					settingsData.XmlResolver = null;
					migrationSettings = xmlSerializer.Deserialize(settingsData) as Settings;
					settingsData.Close();
				}
				else 
				{
					// GetManifestResourceStream(Type, string) prefixes the name with the namespace
					// of MigrationSettings to find the embedded default settings.
					Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(typeof(MigrationSettings), "Resources.DefaultSettings.migr");
					migrationSettings = xmlSerializer.Deserialize(stream) as Settings;
					stream.Close();
				}
				return migrationSettings;
			}
			catch (Exception)
			{
				// Malformed XML, an unreadable file or a missing resource all end up as null here.
				return null ;
			}
		}

		//Initialize selected product aliases(A:%WD_Dir,V:c\....)in selectedProductPath
		// And entriesMap in which contians Entryname and a collection of EntyInfo,a Single Entry contains Entryname and a collection of  EntryInfo,
		// Single EntryInfo contains copytype and a collection of fileprocesses.
		public void InitializeEntriesMap()
		{
			// Both maps are rebuilt from scratch, so any process added earlier through
			// AddNewProcess is discarded.
			m_rollBackEntryMap.Clear();
			m_entriesMap.Clear();

			// With no settings or no versions the map stays empty and nothing else is initialised.
			if (m_defaultSettings == null || m_defaultSettings.Versions.Count == 0 )
				return ;

			// The first version is the base layer; a later version whose name matches the selected
			// product is overlaid on it below.
			var selectedVersion = m_defaultSettings.Versions[0];
			if (selectedVersion == null)
				return;
			Dictionary<string, string> updatedAlisasDictionary = new Dictionary<string, string>();

			// Makes a copy of the selected product's aliases in which %WD_DIR% may point into a
			// language subfolder; only the three catalog-type groups resolve against this copy.
			UpdateSourceDbPath(m_selectedProductPath, updatedAlisasDictionary);

			// Marks the file whose paths become the entry's default source and destination; it is
			// reset for each entry and again whenever a file's destination is missing.
			bool first = true;
			bool isCatlib =false;
			
			foreach (Entries entries in selectedVersion.AllEntries)
			{
				string entriesName = entries.EntriesName;
				// These three group names are treated as catalog content, so their source aliases
				// resolve through the language-aware copy.
				if (0 == string.Compare(entriesName, "IDS_CATALOG_LOOKUP", StringComparison.OrdinalIgnoreCase)
					|| 0 == string.Compare(entriesName, "IDS_CONTENT", StringComparison.OrdinalIgnoreCase)
					|| 0 == string.Compare(entriesName, "IDS_MISCELLANEOUS_CONTENT", StringComparison.OrdinalIgnoreCase))
				{
					isCatlib = true;
				}
				else
				{
					isCatlib = false;
				}
				
				//Dictionary collection contains EntryName and a collection of processs ,copytype.
				Dictionary<string, EntryInfo> entryInfos = new Dictionary<string, EntryInfo>();
				// Enum.Parse is case-sensitive and throws for an unknown CopyType name; this call
				// sits outside any try, so the exception leaves InitializeEntriesMap.
				Autodesk.Ace.AceMigrationUtil.Dialog.CopyType copyType = (Autodesk.Ace.AceMigrationUtil.Dialog.CopyType)Enum.Parse(typeof(Autodesk.Ace.AceMigrationUtil.Dialog.CopyType), entries.CopyType);

				foreach (Entry entry in entries.AllEntry)
				{

					// Collection contains different types processes.
					EntryInfo entryInfo = new EntryInfo();
					first = true;
					ArrayList processes = new ArrayList();
					foreach (FileInformation file in entry.Files)
					{
						// Any exception while handling one file is swallowed by the empty catch
						// below, so only that file is skipped.
						try
						{
							// Overwritten for every file reached, so the entry ends up with the
							// flag of the last file processed.
							entryInfo.createDestFolder = file.CreateDestFolder;
							if (null != file.Source)
							{
								// A registry-backed source takes its folder from the selected
								// product's user registry root and gets a trailing backslash; this
								// happens only when selected-product aliases exist.
								if (!string.IsNullOrEmpty(file.Source.RegistryKey))
								{
									if (m_selectedProductPath.Count != 0)
									{
										file.Source.Path = ProductInfo.GetRootRegistryValue(ProductInfo.SelectedProductInfo.userRegistryProductRootKey, file.Source.RegistryKey, false);
										if (!file.Source.Path.EndsWith("\\", StringComparison.Ordinal))
										{
											file.Source.Path = file.Source.Path + "\\";
										}

										entryInfo.sourceRegistryKey = file.Source.RegistryKey;
									}
							   }
								else if (!string.IsNullOrEmpty(file.Source.Path))
								{
									if (file.Source.Path.Contains("%"))
									{
										// Files flagged CustomizedPath resolve their source
										// against the current product's aliases instead of the
										// selected product's.
										if (file.CustomizedPath)
											ResolveAliasPath(ref file.Source.Path, m_currentProductPath, false, ProductInfo.CurrentProductInfo);
										else
										{
											 ResolveAliasPath(ref file.Source.Path,
															 (isCatlib? updatedAlisasDictionary: m_selectedProductPath),
															 false, ProductInfo.SelectedProductInfo);
										}
										
									}
									else
									{
										// A path without any alias is only normalised through
										// Common.GetDirectory.
										file.Source.Path = Common.GetDirectory(file.Source.Path);
									}
								}
                            }

                            if (null != file.Destination)
							{
								// The destination registry lookup uses the source's registry key
								// under the current product's root, while the key recorded for
								// export is Destination.RegistryKey.
								if (!string.IsNullOrEmpty(file.Source.RegistryKey))
								{
									if (m_currentProductPath.Count != 0)
									{
										file.Destination.Path = ProductInfo.GetRootRegistryValue(ProductInfo.CurrentProductInfo.userRegistryProductRootKey, file.Source.RegistryKey, false);
										if (!file.Destination.Path.EndsWith("\\", StringComparison.Ordinal))
										{
											file.Destination.Path = file.Destination.Path + "\\";
										}

										entryInfo.destinationRegistryKey = file.Destination.RegistryKey;
									}
								}
								else if (!string.IsNullOrEmpty(file.Destination.Path))
								{
									if (file.Destination.Path.Contains("%"))
									{
										// Resolution also creates the destination folder when the
										// file asks for CreateDestFolder.
										ResolveAliasPath(ref file.Destination.Path, m_currentProductPath, file.CreateDestFolder, ProductInfo.CurrentProductInfo);
									}
									else
									{
										file.Destination.Path = Common.GetDirectory(file.Destination.Path);
									}
								}
                            }
							
				
							// Full paths are folder plus filename when a filename is given, for
							// example "C:\Data\" and "wd.mdb" give "C:\Data\wd.mdb"; otherwise the
							// folder alone is used.
							string sourcePath = file.Source.Path;
							string destinationPath = file.Destination.Path;
							if (!string.IsNullOrEmpty(file.Source.Filename))
							{
								 sourcePath = Path.Combine(file.Source.Path, file.Source.Filename);
							}
							if (!string.IsNullOrEmpty(file.Destination.Filename))
							{
								
								destinationPath = Path.Combine(file.Destination.Path, file.Destination.Filename);
							}
						
							// Default paths are taken from the first usable file of the entry, or
							// from any file that creates its destination folder.
							if (first || file.CreateDestFolder)
							{
								if (!string.IsNullOrEmpty(file.Source.DefaultPath))
								{
									entryInfo.defaultSource = file.Source.DefaultPath;
									// When no selected product is known, the default source is
									// resolved against the current product's aliases instead.
									if (m_selectedProductPath.Count < 1)
									{
										ResolveAliasPath(ref entryInfo.defaultSource, m_currentProductPath, false, ProductInfo.SelectedProductInfo);
									}
									else
									{
											ResolveAliasPath(ref entryInfo.defaultSource, (isCatlib? updatedAlisasDictionary
                                                : m_selectedProductPath), false, ProductInfo.SelectedProductInfo);

									}
								}
								else
								{
									entryInfo.defaultSource = file.Source.Path;
								}
								// A trailing backslash is added unless the path already ends in
								// one or ends in %, so an unresolved token such as "%WD_DIR%" is
								// left intact.
								if (!entryInfo.defaultSource.EndsWith("\\", StringComparison.Ordinal) && !entryInfo.defaultSource.EndsWith("%", StringComparison.Ordinal))
								{
									entryInfo.defaultSource += "\\";
								}

								if (!string.IsNullOrEmpty(file.Destination.DefaultPath))
								{
									entryInfo.defaultDest = file.Destination.DefaultPath;
									ResolveAliasPath(ref entryInfo.defaultDest, m_currentProductPath, file.CreateDestFolder, ProductInfo.CurrentProductInfo);
								}
								else
								{
									entryInfo.defaultDest = file.Destination.Path;
								}

								// A backslash is added to the default destination unless it
								// already ends in one or the default source ends in %.
								if (!entryInfo.defaultDest.EndsWith("\\", StringComparison.Ordinal) && !entryInfo.defaultSource.EndsWith("%", StringComparison.Ordinal))
								{
									entryInfo.defaultDest += "\\";
								}

								if (!string.IsNullOrEmpty(file.CopyMergeOption))
								{
									entryInfo.defaultCopyMergeOption = file.CopyMergeOption;
									entryInfo.defaultOverwrite = file.Overwrite;
								}

								first = false;
							}

							// A missing destination resets first, so the next file can supply the
							// defaults; a non-customized file is then skipped, while a customized
							// one carries on.
							if (!Common.FileExisted(destinationPath))
							{
								first = true;
								//Destination path not exists and custom path is false, continue to next filepath.
								if (!file.CustomizedPath)
								{
									continue;
								}
							}
							// A missing source is blanked. FirstFound entries move on to look for
							// a file that exists. Other entries still get a process with an empty
							// source, which RemoveInValidProcesses later drops.
							if (!Common.FileExisted(sourcePath))
							{
								sourcePath = string.Empty;
								if (entry.FirstFound)
								{
									continue;
								}
							}
							//Create and add process only if not custom.
							if (!m_isCustom)
							{
								// CreateProcess appends the new process to the processes list
								// through the ref argument, which is how the entry collects them.
								FileProcess process = CreateProcess(copyType, entry.ProcessType, file.CopyMergeOption, sourcePath, destinationPath, file.Overwrite,
								   entry.Recursive, entry.FirstFound, entry.IsBackup,file.OtherOptions, entryInfo.defaultSource, entryInfo.defaultDest,ref processes);
								// Merge processes whose source or destination content fails
								// validation are removed again; customized-path files keep theirs.
								if(process != null && process.CopyMergeOption.Equals("IDS_OPTION_MERGE") && ! file.CustomizedPath)
								{
									//if content is not valid then remove
									if (!process.ValidateContent(sourcePath, true) || !process.ValidateContent(destinationPath, false))
									{
										processes.Remove(process);
									}
								}
                                process.CustomizedExtension   = file.CustomizedExtension;
								// A process that carries a customized extension starts hidden.
								process.Visible                = string.IsNullOrEmpty(file.CustomizedExtension) ? true : false;
							}
							// For FirstFound entries only the first file that reaches this point
							// is used.
							if (entry.FirstFound)
							{
								break;
							}
						}
						catch
						{
						}
					}
					// Custom mode always starts with nothing selected.
					entryInfo.selected = (!m_isCustom) ? entry.Selected : false;
					entryInfo.processType = entry.ProcessType;
					entryInfo.processes = processes;
					entryInfo.extensions = entry.ExtSupported;
					entryInfo.name = entry.EntryName;
					entryInfo.defineInWdEnv = entry.DefineInWdEnv;
					entryInfo.backup = entry.IsBackup;
					entryInfo.recursive = entry.Recursive;
					// Add throws if a group lists the same entry name twice; this line is outside
					// the per-file try.
					entryInfos.Add(entry.EntryName, entryInfo);

					if (entry.DefineInWdEnv)
					{
						// Records which group owns this env-defined entry so the wd.env methods
						// can find it by entry name alone.
						m_rollBackEntryMap.Add(entry.EntryName, entries.EntriesName);
					}
				}
                EntriesInfo entriesInfo = new EntriesInfo();
                entriesInfo.selected = (!m_isCustom) ? entries.Selected : false;
                entriesInfo.copyType = copyType;
				
				entriesInfo.entryData = entryInfos;
				entriesInfo.name = entries.EntriesName;
				
				// Add throws on a repeated group name within the version.
				m_entriesMap.Add(entries.EntriesName, entriesInfo);
			}
			// If the base version already is the selected product there is nothing to overlay.
			if (selectedVersion.VersionName.Equals(ProductInfo.SelectedProduct, StringComparison.CurrentCultureIgnoreCase))
				return;
			
			Version currentVersion = null;
			foreach (Version version in m_defaultSettings.Versions)
			{
				// Version names are compared case-insensitively under the current culture.
				if (ProductInfo.SelectedProduct.Equals(version.VersionName, StringComparison.CurrentCultureIgnoreCase))
				{
					currentVersion = version;
					break;
				}
			}
			if (currentVersion == null)
				return;

			// The overlay pass uses the same catalog-group rule as the first pass for choosing the
			// source alias map.
			foreach (Entries entries in currentVersion.AllEntries)
			{
				string entriesName = entries.EntriesName;
				if (0 == string.Compare(entriesName, "IDS_CATALOG_LOOKUP", StringComparison.OrdinalIgnoreCase)
					|| 0 == string.Compare(entriesName, "IDS_CONTENT", StringComparison.OrdinalIgnoreCase)
					|| 0 == string.Compare(entriesName, "IDS_MISCELLANEOUS_CONTENT", StringComparison.OrdinalIgnoreCase))
				{
					isCatlib = true;
				}
				else
				{
					isCatlib = false;
				}

				Autodesk.Ace.AceMigrationUtil.Dialog.CopyType copyType = (Autodesk.Ace.AceMigrationUtil.Dialog.CopyType)Enum.Parse(typeof(Autodesk.Ace.AceMigrationUtil.Dialog.CopyType), entries.CopyType);

				// A group absent from the first version is created here and added to the map.
				EntriesInfo entriesInfo;
				if (!m_entriesMap.TryGetValue(entries.EntriesName, out entriesInfo) || entriesInfo == null)
				{
					entriesInfo = new EntriesInfo();
					entriesInfo.entryData = new Dictionary<string, EntryInfo>();
					entriesInfo.name = entries.EntriesName;
					m_entriesMap[entries.EntriesName] = entriesInfo;
				}
                entriesInfo.selected = (!m_isCustom) ? entries.Selected : false;
                entriesInfo.copyType = copyType;

				foreach (Entry entry in entries.AllEntry)
				{
					// Collection contains different types processes.
					EntryInfo entryInfo;
					// An entry missing from the base version is created here with an empty process
					// list.
					if (!entriesInfo.entryData.TryGetValue(entry.EntryName, out entryInfo) || entryInfo == null)
					{
						entryInfo = new EntryInfo();
						entryInfo.processes = new ArrayList();
						entriesInfo.entryData[entry.EntryName] = entryInfo;
					}
					ArrayList processes = entryInfo.processes;
					entryInfo.selected = (!m_isCustom) ? entry.Selected : false;
					entryInfo.processType = entry.ProcessType;
					entryInfo.extensions = entry.ExtSupported;
					entryInfo.name = entry.EntryName;
					//define in wdEnv.
					entryInfo.defineInWdEnv = entry.DefineInWdEnv;
					entryInfo.backup = entry.IsBackup;
		
					// In custom mode the overlay only updates flags and names; processes from the
					// first pass are left as they are.
					if (!m_isCustom)
					{
						if (processes != null)
						{
							// Processes built from the base version are dropped so that this
							// version's files replace them.
							processes.Clear();
						}
						foreach (FileInformation file in entry.Files)
						{
							//Source
							if (!file.Source.Path.Contains("%") && !file.Source.Path.ToLower(CultureInfo.CurrentCulture).Contains("registry:"))
							{
								file.Source.Path = Common.GetDirectory(file.Source.Path);
							}
							else if (m_selectedProductPath.Count != 0)
							{
								ResolveAliasPath(ref file.Source.Path,
                                    (isCatlib ? updatedAlisasDictionary 
                                    : m_selectedProductPath), false, ProductInfo.SelectedProductInfo);
							}
							//Destination
							if (!file.Destination.Path.Contains("%") && !file.Destination.Path.ToLower(CultureInfo.CurrentCulture).Contains("registry:"))
							{
								file.Destination.Path = Common.GetDirectory(file.Destination.Path);
							}
							else if (m_currentProductPath.Count != 0)
							{
								ResolveAliasPath(ref file.Destination.Path, m_currentProductPath, file.CreateDestFolder, ProductInfo.CurrentProductInfo);
							}

							// Unlike the first pass, the filename is always combined here, so
							// these are always full file paths.
							string sourcePath = Path.Combine(file.Source.Path, file.Source.Filename);
							string destinationPath = Path.Combine(file.Destination.Path, file.Destination.Filename);

							//Set default Source,default Destination and default CopyMergeOption and Overwrite for richtextbox view.
							if (first)
							{
								entryInfo.defaultSource = file.Source.Path;
								if (!entryInfo.defaultSource.EndsWith("\\", StringComparison.Ordinal))
								{
									entryInfo.defaultSource += "\\";
								}

								entryInfo.defaultDest = file.Destination.Path;

								if (!entryInfo.defaultDest.EndsWith("\\", StringComparison.Ordinal))
								{
									entryInfo.defaultDest += "\\";
								}

								if (!string.IsNullOrEmpty(file.CopyMergeOption))
								{
									entryInfo.defaultCopyMergeOption = file.CopyMergeOption;
									entryInfo.defaultOverwrite = file.Overwrite;
								}
								first = false;
							}
							//Source or destination path not exists, continue to next filepath.
							if (!Common.FileExisted(sourcePath) || !Common.FileExisted(destinationPath))
							{
								first = true;
								continue;
							}

							// The full source and destination paths also serve as the process
							// defaults here, and the returned process is not needed because it is
							// appended to processes.
							CreateProcess(copyType, entry.ProcessType, file.CopyMergeOption, sourcePath, destinationPath, file.Overwrite,
								entry.Recursive, entry.FirstFound, entry.IsBackup,file.OtherOptions, sourcePath, destinationPath, ref processes);
							if (entry.FirstFound)
							{
								break;
							}
						}
					}
				}
			}
		}


		//Map(prev build mapping path)(WD_DIR) -> (previous build release path)(C:\AcadeData\15.0)
		private bool UpdateSourceDbPath(Dictionary<string, string> aliasPathDictionary, Dictionary<string, string> newAliasPathDictionary)
		{
			// Copies every non-empty alias into the new dictionary. For %WD_DIR%, it looks for a
			// subfolder named after the current language that holds a Catalogs or Plc folder with
			// at least one .mdb file; if found, the value becomes that language folder with a
			// trailing backslash. For example, "C:\Data" with "C:\Data\L\Catalogs\a.mdb" and
			// current language L becomes "C:\Data\L\".
			if (null == newAliasPathDictionary)
				return false;

			foreach (KeyValuePair<string, string> data in aliasPathDictionary)
			{
				// Aliases with an empty key are not copied at all.
				if (data.Key.Length == 0)
					continue;

				string key = data.Key;
				string aliasPathValue = data.Value;
				if (0 == string.Compare(key, "%WD_DIR%", StringComparison.OrdinalIgnoreCase))
				{
					//Check for the Language folder.
					string[] allLanguage = Directory.Exists(aliasPathValue) ? Directory.GetDirectories(aliasPathValue) : new string[0];
					string currLanguage = AceMgdUtils.General.GetCurrentLanguage();
					string folderName = string.Empty;
					foreach (string name in allLanguage)
					{
						folderName = Path.GetFileName(name);
						if (folderName.Equals(currLanguage, StringComparison.CurrentCultureIgnoreCase))
						{
							//Check for the catlog and plc folder if exists.
							string langPath = Path.Combine(aliasPathValue, currLanguage);
							string[] langFolders = Directory.GetDirectories(langPath);
							foreach (string langName in langFolders)
							{
								folderName = Path.GetFileName(langName);
								if (folderName.Equals("Catalogs", StringComparison.CurrentCultureIgnoreCase)
									||
									folderName.Equals("Plc", StringComparison.CurrentCultureIgnoreCase))
								{
									//if mdb file is present then only update the path
									if (Directory.GetFiles(langName, "*.mdb").Length != 0)
									{
										aliasPathValue = langPath;

										if (!aliasPathValue.EndsWith("\\", StringComparison.Ordinal))
											aliasPathValue = aliasPathValue + "\\";

										// Stops at the first Catalogs or Plc folder that holds a
										// database.
										break;
									}
								}
							}
							// Only the folder matching the current language is examined, whether
							// or not it led to a redirect.
							break;
						}
					}
				}
				newAliasPathDictionary.Add(key, aliasPathValue);
			}
			return true;
		}


		//Key is Alias and value is the associated path.
		// only the key value pair is not empty then add into dictionary.
		private bool InitializeWdEnvAliasDictionary()
		{
			// Both maps are rebuilt each time; a null product info leaves its map empty, which
			// makes ResolveAliasPath return early and skips the registry lookups that check these
			// counts.
			m_selectedProductPath.Clear();
			m_currentProductPath.Clear();

			if (ProductInfo.SelectedProductInfo != null)
			{
				ProductPaths prdPath = ProductInfo.SelectedProductInfo;
				// Setting Support Path as DS_DIR and Data folder as WD_DIR
				m_selectedProductPath.Add("%DS_DIR%", prdPath.supportDir);
				m_selectedProductPath.Add("%WD_DIR%", prdPath.aeDataFolder);
				m_selectedProductPath.Add("%PF_DIR%", prdPath.installDir);
				m_selectedProductPath.Add("%SL_DIR%", prdPath.libraryDir);
				m_selectedProductPath.Add("%WD_LANG%", prdPath.lang);
			}
			if (ProductInfo.CurrentProductInfo != null)
			{
				ProductPaths prdPath = ProductInfo.CurrentProductInfo;
				// Setting Support Path as DS_DIR and Data folder as WD_DIR
				m_currentProductPath.Add("%DS_DIR%", prdPath.supportDir);
				m_currentProductPath.Add("%WD_DIR%", prdPath.aeDataFolder);
				m_currentProductPath.Add("%PF_DIR%", prdPath.installDir);
				m_currentProductPath.Add("%SL_DIR%", prdPath.libraryDir);
				m_currentProductPath.Add("%WD_LANG%", prdPath.lang);
			}
			return true;
		}

		/// <summary>
		/// Replaces every occurrence of each alias key, case-insensitively, with its folder.
		/// Forward slashes become backslashes and doubled backslashes are collapsed. For example,
		/// "%WD_DIR%/Catalogs" with WD_DIR "C:\Data\" becomes "C:\Data\\Catalogs" and then
		/// "C:\Data\Catalogs". Null, empty, or an empty alias map leaves the path untouched.
		/// </summary>
		private void ResolveAliasPath(ref string path, Dictionary<string, string> aliasPathDictionary, bool createDestFolder, ProductPaths productInfo)
		{
			if (string.IsNullOrEmpty(path))
				return;

			if (aliasPathDictionary.Count == 0)
				return;

			string temppath = path.Replace("/", "\\");
			foreach (KeyValuePair<string, string> data in aliasPathDictionary)
			{
				//Check for empty aliases
				if (data.Key.Length == 0) continue;

				int index;
				// Loops until no occurrence of the key remains, so repeated tokens in one path are
				// all replaced.
				while (0 <= (index = temppath.IndexOf(data.Key, StringComparison.CurrentCultureIgnoreCase)))
				{
					temppath = temppath.Substring(0, index) + data.Value
						+ temppath.Substring(index + data.Key.Length);
				}
			}

			// Replace runs once from left to right, so each pair of backslashes becomes one.
			path = temppath.Replace("\\\\", "\\");

			// The folder is created only for destinations that ask for it, after resolution so the
			// real path is created.
			if (createDestFolder && !Directory.Exists(path))
			{
				Directory.CreateDirectory(path);
			}
		}


		//dictionary of WdEnv  (key is the entry name) and value is resolvedPath Info
		private void InitializeWdEnvMap()
		{
			// Rebuilds the env map from m_rollBackEntryMap. Each env-defined entry is paired with
			// a RollBackInfo holding the wd.env folder for its kind and the entry's default
			// source. Entry names outside the three known kinds are stored with a null value.
			m_wdEnvItemMap.Clear();

			IDictionaryEnumerator iter = (IDictionaryEnumerator)m_rollBackEntryMap.GetEnumerator();

			while (iter.MoveNext())
			{
				try
				{
					string entryName = iter.Key.ToString();

					//get the entry info
					EntryInfo entryInfo = m_entriesMap[iter.Value.ToString()].entryData[entryName];

					if (null == entryInfo)
						continue;

					RollBackInfo rBlInfo = null;
					if ((entryName == "IDS_CATALOG_LOOKUP")
					|| (entryName == "IDS_DINRAIL_LOOKUP")
					|| (entryName == "IDS_FOOTPRINT_LOOKUP")
					|| (entryName == "IDS_SCHEMATIC_LOOKUP")
					|| (entryName == "IDS_PICKLIST_DATABASE")
					|| (entryName == "IDS_LANGUAGE_DATABASE")
					)
					{
						// A wd.env folder equal to the entry's default source is blanked on the
						// snapshot, so it no longer counts as customized in IsCustomizedPaths or
						// GetWdEnvPath.
						if (m_currentWdEnv.CatalogPath.Equals(entryInfo.defaultSource, StringComparison.CurrentCultureIgnoreCase))
						{
							m_currentWdEnv.CatalogPath = string.Empty;
						}
						rBlInfo = new RollBackInfo(m_currentWdEnv.CatalogPath, entryInfo.defaultSource);
					}
					//WD_SLB
					else if ((entryName == "IDS_LIBRARIES")
						||
						(entryName == "IDS_INDEPENDENT"))
					{
						if (m_currentWdEnv.WdSlb.Equals(entryInfo.defaultSource, StringComparison.CurrentCultureIgnoreCase))
						{
							m_currentWdEnv.WdSlb = string.Empty;
						}
						rBlInfo = new RollBackInfo(m_currentWdEnv.WdSlb, entryInfo.defaultSource);
					}
					//USERCKTDIR
					else if ((entryName == "IDS_USER_CIRCUITS")
						||
						(entryName == "IDS_USER_CIRCUIT"))
					{
						if (m_currentWdEnv.WdUsercktdir.Equals(entryInfo.defaultSource, StringComparison.CurrentCultureIgnoreCase))
						{
							m_currentWdEnv.WdUsercktdir = string.Empty;
						}
						rBlInfo = new RollBackInfo(m_currentWdEnv.WdUsercktdir, entryInfo.defaultSource);
					}

					// Entries that match none of the three kinds are still added, with a null
					// value that later callers skip.
					m_wdEnvItemMap.Add(entryName, rBlInfo);
				}
				catch (Exception)
				{

				}
			}
		}


		public RollBackInfo GetEnvResolvedPath(string key)
		{
			   
			// The indexer throws KeyNotFoundException for a name that is not env-defined, and the
			// value may be null.
			return m_wdEnvItemMap[key];
		}

		public string GetItemsWithEnvPath()
		{
		   // Needs a loaded wd.env with at least one customized folder; otherwise the result is
		   // empty.
		   if(m_currentWdEnv == null)
				return string.Empty;
			
			//Check: whether customized path is exists or not.
		   if(! IsCustomizedPaths())
			return string.Empty;


			//Name of the items which defined in wd.env.
		   System.Text.StringBuilder itemNamesWithEnv  = new System.Text.StringBuilder();
		   // Collects the localized display name, looked up by entry key, of each entry whose
		   // rollback info holds a customized path.
		   IDictionaryEnumerator iter = (IDictionaryEnumerator)m_wdEnvItemMap.GetEnumerator();

			while (iter.MoveNext())
			{
				if (iter.Value != null)
				{
					var rollbackInfo = iter.Value as RollBackInfo;
					//if custom path is not null. need to show message box.
					if (rollbackInfo != null && !string.IsNullOrEmpty(rollbackInfo.envCustomizedPath))
					{
						itemNamesWithEnv.Append(Autodesk.Ace.AceMigrationUtil.Properties.Resources.ResourceManager.GetString(iter.Key.ToString()));
						itemNamesWithEnv.Append(", ");
					}
				}
			}
			// Drops the final ", ", so two matches give "A, B" instead of "A, B, ".
			if (itemNamesWithEnv.Length > 0)
				itemNamesWithEnv = itemNamesWithEnv.Remove(itemNamesWithEnv.Length - 2, 2);
			return itemNamesWithEnv.ToString();
		}

		/// <summary>
		/// Creates a FileProcess of the passed type using the correct ProcessFactory creator method.
		/// </summary>
		/// <param name="copyType"></param>
		/// <param name="processType"></param>
		/// <param name="copyMergeOption"></param>
		/// <param name="source"></param>
		/// <param name="destination"></param>
		/// <param name="overwrite"></param>
		/// <param name="recursive"></param>
		/// <param name="firstFound"></param>
		/// <param name="isBackup"></param>
		/// <param name="processes"></param>
		/// <returns></returns>
		private FileProcess CreateProcess(Dialog.CopyType copyType ,string processType, string copyMergeOption, string source, string destination, bool overwrite,
			bool recursive, bool firstFound, bool isBackup, string otherOptions, string defaultSource, string defaultDestination, ref ArrayList processes)
		{
			FileProcess proc;
			// All arguments are passed to the factory, which keeps them for whichever concrete
			// process it creates.
			ProcessFactory procFactory = new ProcessFactory(source, destination, overwrite, processType, copyMergeOption, copyType, recursive, firstFound, isBackup,otherOptions,defaultSource,defaultDestination);
			if (procFactory == null)
			{
				return null;
			}

			// The process type string chooses the concrete FileProcess; a null result adds nothing
			// to the list.
			proc  =  procFactory.CreateProcessByType(processType);
			
			if (null == proc) return null;
			// Appending to the caller's list is how both InitializeEntriesMap and AddNewProcess
			// collect new processes.
			processes.Add(proc);
			return proc;
		}		

		public bool IsValidSettingsFile(string file)
		{
			try
			{
				// Only an existing file with a .migr extension, compared case-insensitively, is
				// tried; it is valid if it deserializes into Settings, and any exception means
				// invalid.
				if (string.IsNullOrEmpty(file) || !Common.FileExisted(file) || !Path.GetExtension(file).Equals(".migr", StringComparison.CurrentCultureIgnoreCase))
				{
					return false;
				}

				var settingsData = new XmlTextReader(file);
				settingsData.XmlResolver = null;
				var xmlSerializer = new XmlSerializer(typeof(Settings));
				var migrationSettings = xmlSerializer.Deserialize(settingsData) as Settings;
				settingsData.Close();

				return migrationSettings != null;
			}
			catch (Exception)
			{
				return false;

			}
		}

		/// <summary>
		/// Takes a semicolon-separated list such as "C:\a\x.mdb;C:\b\*.dwg". Each piece's folder
		/// must exist, and a piece without * must also be an existing file. Null or empty input
		/// gives false.
		/// </summary>
		bool IsValidSourcePath(string path)
		{
			if (string.IsNullOrEmpty(path))
			{
				return false;
			}
			string[] relativePaths = path.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

			foreach (string eachPath in relativePaths)
			{
				if (!Directory.Exists(Common.GetDirectory(eachPath)))
				{
					return false;
				}
				if ((!eachPath.Contains("*")) && (!File.Exists(eachPath)))
				{
					return false;
				}
			}

			return true;
		}


		//checked initially after converting path into file.
		public bool AddNewProcess(string source, string destination, bool overwrite, string processType, string copyMergeOption, Autodesk.Ace.AceMigrationUtil.Dialog.CopyType copyType, bool recursive, bool firstFound, string entriesName, string entryName, bool isBackup, string otherOptions, string defaultSource, string defaultDestination)
		{

			// The process is built into a temporary list, so nothing reaches the entry if creation
			// fails.
			ArrayList processes = new ArrayList();
			   FileProcess process = this.CreateProcess(copyType, processType, copyMergeOption, source, destination, overwrite, recursive, firstFound, isBackup,otherOptions,defaultSource,defaultDestination, ref processes);
			   if (null == process)
			   {
				   return false;
			   }
			   // These indexers throw KeyNotFoundException for unknown group or entry names, and
			   // the exception reaches the caller.
			   EntryInfo entryInfo = m_entriesMap[entriesName].entryData[entryName];
			   if (entryInfo == null)
			   {
				   return false;
			   }


			   entryInfo.processes.AddRange(processes);

			return true;
		}

		public void RemoveProcessFromMap(string entriesName, string entryName, FileProcess proc)
		{
			// Empty names are ignored, but unknown non-empty names throw from the dictionary
			// indexers.
			if (string.IsNullOrEmpty(entriesName) || string.IsNullOrEmpty(entryName)) return;
			EntryInfo entryInfo = m_entriesMap[entriesName].entryData[entryName];
			if (entryInfo == null) return;
			entryInfo.processes.Remove(proc);
		}
 
		/// <summary>
		/// Method creates the ehtirety of the settings file with aliases resolved and content which has 
		/// been validated by mending the relevant process with context-specific string values.
		/// 
		/// The output of this method represents the final validated settings. Checkout method SaveSettingsToFile()
		/// for the method and format in which this file is written on the disk. This method does not do any writing,
		/// only does replacements of aliases with real paths and validates processes before exporting into actual file.
		/// </summary>
		/// <returns></returns>
		Settings ExportSettings()
		{
			Settings settings = new Settings();
			var version = new Version();
			// Instance is this same singleton, so this enumerates m_entriesMap.
			IDictionaryEnumerator iter = (IDictionaryEnumerator)Instance.SettingData.GetEnumerator();
			// The export always contains a single version, named after the selected product and
			// marked selected.
			version.VersionName = ProductInfo.SelectedProduct;
			version.Selected = true;

			while (iter.MoveNext())
			{
				var entriesInfo = iter.Value as EntriesInfo;

				if (null != entriesInfo)
				{
					var iter2 = (IDictionaryEnumerator)entriesInfo.entryData.GetEnumerator();

					var entries = new Entries();
					entries.EntriesName =entriesInfo.name;
					entries.CopyType = entriesInfo.copyType.ToString();
					entries.Selected = entriesInfo.selected;

					while (iter2.MoveNext())
					{
						var entry = new Entry();
						var entryInfo = iter2.Value as EntryInfo;
						if (entryInfo != null)
						{
							entry.EntryName = entryInfo.name;
							entry.ProcessType = entryInfo.processType;
							entry.Selected = entryInfo.selected;
							entry.ExtSupported = entryInfo.extensions;
							entry.IsBackup = entryInfo.backup;
							entry.FirstFound = entryInfo.firstFound;
							entry.Recursive = entryInfo.recursive;
							//define in wdEnv
							entry.DefineInWdEnv = entryInfo.defineInWdEnv;

							// An entry with no processes still writes one file record carrying its
							// defaults, with the paths turned back into aliases, so the entry
							// survives a save and reload.
							if (entryInfo.processes.Count < 1)
							{
								FileInformation f1 = new FileInformation();
								f1.CopyMergeOption = entryInfo.defaultCopyMergeOption;
								f1.Overwrite = entryInfo.defaultOverwrite;
								f1.CreateDestFolder = entryInfo.createDestFolder;
								if (!string.IsNullOrEmpty(entryInfo.defaultDest))
								{
									f1.Destination.DefaultPath = GetAliasForPath(m_currentProductPath, entryInfo.defaultDest);
								}
								if (!string.IsNullOrEmpty(entryInfo.defaultSource))
								{
									f1.Source.DefaultPath = GetAliasForPath(m_selectedProductPath, entryInfo.defaultSource);
								}
								if (!string.IsNullOrEmpty(entryInfo.destinationRegistryKey))
								{
									f1.Destination.RegistryKey = entryInfo.destinationRegistryKey;
								}
								if (!string.IsNullOrEmpty(entryInfo.sourceRegistryKey))
								{
									f1.Source.RegistryKey = entryInfo.sourceRegistryKey;
								}
								entry.Files.Add(f1);
							}
							else
							{
	
								foreach (FileProcess proc in entryInfo.processes)
								{
									FileInformation f = new FileInformation();
									// A null or invalid process first gets the entry defaults. If
									// it is null or its paths contain illegal characters, only
									// those defaults are written; otherwise the real paths below
									// are added to the same record.
									if (proc == null || !proc.IsValid)
									{
										f.CopyMergeOption = entryInfo.defaultCopyMergeOption;
										f.Overwrite = entryInfo.defaultOverwrite;
										f.CreateDestFolder = entryInfo.createDestFolder;
										
										if (!string.IsNullOrEmpty(entryInfo.defaultDest))
										{
											f.Destination.DefaultPath = GetAliasForPath(m_currentProductPath, entryInfo.defaultDest);
										}

										if (!string.IsNullOrEmpty(entryInfo.defaultSource))
										{
											f.Source.DefaultPath = GetAliasForPath(m_selectedProductPath, entryInfo.defaultSource);
										}

										if (!string.IsNullOrEmpty(entryInfo.destinationRegistryKey))
										{
											f.Destination.RegistryKey = entryInfo.destinationRegistryKey;
										}

										if (!string.IsNullOrEmpty(entryInfo.sourceRegistryKey))
										{
											f.Source.RegistryKey = entryInfo.sourceRegistryKey;
										}

										if (proc == null || Common.HasIllegalCharacter(proc.Source) || Common.HasIllegalCharacter(proc.Destination))
										{
											entry.Files.Add(f);
											continue;
										}
									}

									string destinationPath = Common.GetDirectory(proc.Destination);
									string sourcePath = Common.GetDirectory(proc.Source);

									f.CopyMergeOption = proc.CopyMergeOption;
									f.Overwrite = proc.Overwrite;
									f.CreateDestFolder = entryInfo.createDestFolder;
									// check wd
									string envPath = GetWdEnvPath(entryInfo.name, m_currentWdEnv);
									if (!string.IsNullOrEmpty(proc.CustomizedExtension))
									{
										f.CustomizedExtension = proc.CustomizedExtension;
									}
									//if defined in wd.env
									if (entryInfo.defineInWdEnv && !string.IsNullOrEmpty(destinationPath) &&
										destinationPath.Equals(envPath, StringComparison.CurrentCultureIgnoreCase))
									{
										f.Destination.Path = GetAliasForPath(m_selectedProductPath, destinationPath);
										f.Source.Path = GetAliasForPath(m_currentProductPath, sourcePath);
										f.CustomizedPath = true;
									}
									else
									{
										f.Destination.Path = GetAliasForPath(m_currentProductPath, destinationPath);
										f.Source.Path = GetAliasForPath(m_selectedProductPath, sourcePath);
										f.CustomizedPath = false;
									}
									// If aliasing left no path, the process default path is
									// written instead.
									if (string.IsNullOrEmpty(f.Destination.Path))
									{
										f.Destination.DefaultPath = GetAliasForPath(m_currentProductPath, Common.GetDirectory(proc.DefaultDestination));
									}

									if (string.IsNullOrEmpty(f.Source.Path))
									{
										f.Source.DefaultPath = GetAliasForPath(m_selectedProductPath, Common.GetDirectory(proc.DefaultSource));
									}

									if (!string.IsNullOrEmpty(Path.GetFileName(proc.Destination)))
									{
										f.Destination.Filename = Path.GetFileName(proc.Destination);
									}
									if (!string.IsNullOrEmpty(Path.GetFileName(proc.Source)))
									{
										f.Source.Filename = Path.GetFileName(proc.Source);
									}
									// Registry-backed paths are written as keys with no path, so a
									// reload takes them from the registry again.
									if (!string.IsNullOrEmpty(entryInfo.destinationRegistryKey))
									{
										f.Destination.RegistryKey = entryInfo.destinationRegistryKey;
										f.Destination.Path = null;
									}
									if (!string.IsNullOrEmpty(entryInfo.sourceRegistryKey))
									{
										f.Source.RegistryKey = entryInfo.sourceRegistryKey;
										f.Source.Path = null;
									}

									// Catalog database options are stored as tokens in
									// OtherOptions; all three set gives
									// "IDS_OPTION_USER;IDS_OPTION_TEXTVAL;IDS_OPTION_WEBLINK".
									DefaultCatalogDBProcess dbProc = proc as DefaultCatalogDBProcess;
									if (dbProc != null)
									{
										f.OtherOptions += (dbProc.DbOptions.maintainUserFields ? "IDS_OPTION_USER;" : "");
										f.OtherOptions += (dbProc.DbOptions.maintainTextValue ? "IDS_OPTION_TEXTVAL;" : "");
										f.OtherOptions += (dbProc.DbOptions.maintainWebLink ? "IDS_OPTION_WEBLINK" : "");
									}
									entry.Files.Add(f);
								}
							}
							entries.AllEntry.Add(entry);
						}
					}
	
					version.AllEntries.Add(entries);
				}
			}
			settings.Versions.Add(version);

			return settings;
		}

		public void SaveSettingsToFile(string path)
		{
			// Aliases are restored by ExportSettings before serialising, so the file holds %...%
			// tokens rather than machine paths.
			Settings settings = ExportSettings();

			FileStream fileStream = null;

			var xmlSerializer = new XmlSerializer(typeof(Settings));
			// FileMode.Create replaces any existing file, and IO errors reach the caller.
			fileStream = new FileStream(path, FileMode.Create, FileAccess.Write);

			xmlSerializer.Serialize(fileStream, settings);

			fileStream.Close();
		}

		/// <summary>
		/// Retreive the path information from the wd.env file and store it in the 
		/// env file info structure in the memory. Few methods use this information to
		/// resolve the path of the catalog, component libraries and user circuit templates 
		/// directories.
		/// </summary>
		/// <param name="fileName"></param>
		public void ResolvePathsBasedOnWdEnv(string fileName)
		{
			// Reads the file's lines through Common.ReadFileInfo and hands them to the overload
			// below.
			Collection<string> wdEnvInfo = Common.ReadFileInfo(fileName);
			ResolvePathsBasedOnWdEnv(wdEnvInfo, fileName);
		}

		public void ResolvePathsBasedOnWdEnv(Collection<string> wdEnv, string fileName)
		{
			// The old snapshot is kept as previous so UpdateProcessWithWdEnvCustomizedPaths can
			// still match destinations that point at the old env folders.
			m_prevWdEnv = m_currentWdEnv;
			m_currentWdEnv = new EnvFileInfo(wdEnv, fileName);
			// Reads the entries map's default sources, so it must run after InitializeEntriesMap.
			InitializeWdEnvMap();
			// On the first load, previous and current are the same snapshot.
			if (null == m_prevWdEnv)
				m_prevWdEnv = m_currentWdEnv;
		}

		private string GetWdEnvPath(string entryName, EnvFileInfo wdEnvInfo)
		{
			// Maps an entry name to one of the three wd.env folders (catalog, WD_SLB, USERCKTDIR);
			// any other name, or no env loaded, gives an empty string.
			if (wdEnvInfo == null) return string.Empty;
			string wdenvPath = string.Empty;
			if ((entryName == "IDS_CATALOG_LOOKUP")
				|| (entryName == "IDS_DINRAIL_LOOKUP")
				|| (entryName == "IDS_FOOTPRINT_LOOKUP")
				|| (entryName == "IDS_SCHEMATIC_LOOKUP")
				|| (entryName == "IDS_PICKLIST_DATABASE")
				|| (entryName == "IDS_LANGUAGE_DATABASE")
				)
			{
				wdenvPath = wdEnvInfo.CatalogPath;
			}
			//WD_SLB
			else if ((entryName == "IDS_LIBRARIES")
				||
				(entryName == "IDS_INDEPENDENT"))
			{
				wdenvPath = wdEnvInfo.WdSlb;
			}
				//USERCKTDIR
			else if ((entryName == "IDS_USER_CIRCUITS")
				||
				(entryName == "IDS_USER_CIRCUIT"))
			{
				wdenvPath = wdEnvInfo.WdUsercktdir;
			}
			return wdenvPath;
		}

		//Check any customized path is there or not in wd.env
		public bool IsCustomizedPaths()
		{
			// True when a wd.env is loaded and at least one of its three folders is non-empty,
			// after InitializeWdEnvMap has blanked the ones equal to a default.
			if (m_currentWdEnv == null || (string.IsNullOrEmpty(m_currentWdEnv.CatalogPath) && string.IsNullOrEmpty(m_currentWdEnv.WdSlb) && string.IsNullOrEmpty(m_currentWdEnv.WdUsercktdir)))
			{
				return false;
			}

			return true;
		}

		public void UpdateProcessWithWdEnvCustomizedPaths(bool isFixedPath)
		{
			// Walks every env-defined entry and moves its processes between default paths and the
			// wd.env folder. With isFixedPath set, only the source or destination that still
			// equals its default is rewritten.
			IDictionaryEnumerator iter = (IDictionaryEnumerator)m_wdEnvItemMap.GetEnumerator();

			while (iter.MoveNext())
			{
				try
				{
					var rollbackInfo = iter.Value as RollBackInfo;

					// Entries with a null value are skipped.
					if (rollbackInfo == null)
						continue;

					string entryName = iter.Key.ToString();
					// Unknown names throw here, and the catch below skips the whole entry.
					string entriesName = m_rollBackEntryMap[entryName];
					var entryInfo = m_entriesMap[entriesName].entryData[entryName];

					ArrayList processes = GetProcesses(entriesName, entryName);
					// Get the path information from the Wd EnvInfo
					//Using previous enviornment variables
					string envPath = GetWdEnvPath(entryName, m_prevWdEnv);
               
					foreach (FileProcess proc in processes)
					{
						if (proc != null && !Common.HasIllegalCharacter(proc.Source)
							&& !Common.HasIllegalCharacter(proc.Destination))
						{
							string destinationDirectory = Common.GetDirectory(proc.Destination);
							// Only processes whose destination folder is still the default, or is
							// the previous env folder, are touched.
							if ((!string.IsNullOrEmpty(destinationDirectory) && destinationDirectory.Equals(proc.DefaultDestination, StringComparison.CurrentCultureIgnoreCase)
								|| (!string.IsNullOrEmpty(envPath) && destinationDirectory.Equals(envPath, StringComparison.CurrentCultureIgnoreCase))))
							{
								string sourceFileName = Path.GetFileName(proc.Source);
								string destinationFileName = Path.GetFileName(proc.Destination);

								if (!string.IsNullOrEmpty(rollbackInfo.envCustomizedPath) || rollbackInfo.envCustomizedPath.Contains("%"))
								{
									// For a copy, the source becomes the file under the old
									// default destination and the destination becomes the env
									// folder itself; for a merge, both sides keep file names.
									if (proc.CopyMergeOption.Equals("IDS_OPTION_COPY"))
									{
										if (!isFixedPath || (isFixedPath && (proc.Source.Equals(proc.DefaultSource))))
											proc.Source = Path.Combine(proc.DefaultDestination, sourceFileName);

										if (!isFixedPath || (isFixedPath && (proc.Destination.Equals(proc.DefaultDestination))))
											proc.Destination = rollbackInfo.envCustomizedPath;
									}
									else
									{
										if (!isFixedPath || (isFixedPath && (proc.Source.Equals(proc.DefaultSource))))
											proc.Source = Path.Combine(proc.DefaultDestination, destinationFileName);
										if (!isFixedPath || (isFixedPath && proc.Destination.Equals(proc.DefaultDestination)))
											proc.Destination = Path.Combine(rollbackInfo.envCustomizedPath, sourceFileName);
									}

									//copyoption
									if (entryName.Equals("IDS_LIBRARIES"))
									{
										proc.CopyMergeOption = "IDS_OPTION_COPY";
										proc.Overwrite = true;
									}
									else if ((entryName.Equals("IDS_INDEPENDENT"))
										|| (entryName.Equals("IDS_USER_CIRCUIT"))
										|| (entryName.Equals("IDS_USER_CIRCUITS"))
										)
									{
										proc.CopyMergeOption = "IDS_OPTION_COPY";
										proc.Overwrite = false;

									}

									// A miscellaneous-content entry is deselected once its paths
									// move to an env folder.
									if (entriesName.Equals("IDS_MISCELLANEOUS_CONTENT", StringComparison.CurrentCultureIgnoreCase) && entryInfo.selected)
									{
										entryInfo.selected = false;
									}
									// A customized extension becomes visible and is added to the
									// entry's extension list once, checked case-insensitively.
									if (!string.IsNullOrEmpty(proc.CustomizedExtension))
									{
										proc.Visible = true;
										if (!entryInfo.extensions.ToLower().Contains(proc.CustomizedExtension.ToLower()))
										{
											entryInfo.extensions = entryInfo.extensions + ";" + proc.CustomizedExtension;
										}
									}

								}
								else
								{
									//copyoption
									if (entryName.Equals("IDS_LIBRARIES"))
									{
										proc.CopyMergeOption = "IDS_OPTION_COPY";
										proc.Overwrite = false;
									}
									else if ((entryName.Equals("IDS_INDEPENDENT"))
										|| (entryName.Equals("IDS_USER_CIRCUIT"))
										|| (entryName.Equals("IDS_USER_CIRCUITS"))
										)
									{
										proc.CopyMergeOption = "IDS_OPTION_COPY";
										proc.Overwrite = true;

									}
									// Without a customized folder, processes are reset to their
									// default source and destination.
									if (proc.CopyMergeOption.Equals("IDS_OPTION_COPY"))
									{
										proc.Source = Path.Combine(proc.DefaultSource, sourceFileName);
										proc.Destination = proc.DefaultDestination;
									}
									else
									{
										proc.Source = Path.Combine(proc.DefaultSource, sourceFileName);
										proc.Destination = Path.Combine(proc.DefaultDestination, destinationFileName);
									}

									// The customized extension is hidden again and removed from
									// the extension list.
									if (!string.IsNullOrEmpty(proc.CustomizedExtension))
									{
										proc.Visible = false;
										entryInfo.extensions = entryInfo.extensions.Replace(proc.CustomizedExtension, "");
									}

								}
							}
							// Every process that passed the checks above is validated, whichever
							// branch it took; a copy passes true as the last argument for the
							// destination check.
							bool copy = false;
							//set process invalid to show warning symbol.
							if (proc.CopyMergeOption.Equals("IDS_OPTION_COPY"))
							{
								copy = true;
							}

							//Validate only first found is false and file not exists.
							if (!Common.ValidateFiles(proc.Source, entryInfo.extensions, false) ||
								!Common.ValidateFiles(proc.Destination, entryInfo.extensions, copy))
							{
								// An invalid process is written with entry defaults by
								// ExportSettings.
								proc.IsValid = false;
							}
						}
					}
				}
				catch (Exception)
				{
				}
			}
		}
	
		public void UpdateProcessToDefaultPaths()
		{
			// Moves processes whose destination is the current env folder back to their defaults;
			// entries without an env folder are skipped.
			if (null == m_rollBackEntryMap || m_rollBackEntryMap.Count == 0)
				return;
			IDictionaryEnumerator iter = (IDictionaryEnumerator)m_rollBackEntryMap.GetEnumerator();

			while (iter.MoveNext())
			{
				try
				{
					string entryName = iter.Key.ToString();
					string envPath = GetWdEnvPath(entryName, m_currentWdEnv);
					if(string.IsNullOrEmpty(envPath))
						continue;

					string entriesName = m_rollBackEntryMap[entryName];
					ArrayList processes = GetProcesses(entriesName, entryName);
					var entryInfo = m_entriesMap[entriesName].entryData[entryName] ;
					foreach (FileProcess proc in processes)
					{
						if (null == proc || string.IsNullOrEmpty(proc.Destination)
							|| Common.HasIllegalCharacter(proc.Source)
							|| Common.HasIllegalCharacter(proc.Destination))
							continue;

						if ((Common.GetDirectory(proc.Destination).Equals(envPath, StringComparison.CurrentCultureIgnoreCase)))
						{
							string sourceFileName = Path.GetFileName(proc.Source);
							string destinationFileName = Path.GetFileName(proc.Destination);
							// A copy targets the default destination folder; a merge combines the
							// defaults with file names, taking the source name from the old
							// destination and the destination name from the old source.
							if (proc.CopyMergeOption.Equals("IDS_OPTION_COPY"))
							{
								proc.Source = Path.Combine(proc.DefaultSource, sourceFileName);
								proc.Destination = proc.DefaultDestination;
							}
							else
							{
								proc.Source = Path.Combine(proc.DefaultSource, destinationFileName);
								proc.Destination = Path.Combine(proc.DefaultDestination, sourceFileName);
							}

							//copyoption
							if (entryName.Equals("IDS_LIBRARIES"))
							{
								proc.CopyMergeOption = "IDS_OPTION_COPY";
								proc.Overwrite = false;
							}
							else if ((entryName.Equals("IDS_INDEPENDENT"))
								|| (entryName.Equals("IDS_USER_CIRCUIT"))
								|| (entryName.Equals("IDS_USER_CIRCUITS"))
								)
							{
								proc.CopyMergeOption = "IDS_OPTION_COPY";
								proc.Overwrite = true;

							}

							// Removes the customized extension and one trailing ';', so
							// "*.dwg;*.x" without "*.x" becomes "*.dwg;" and then "*.dwg".
							if (!string.IsNullOrEmpty(proc.CustomizedExtension))
							{
								proc.Visible = false;
								entryInfo.extensions = entryInfo.extensions.Replace(proc.CustomizedExtension, "");
								if (entryInfo.extensions.EndsWith(";", StringComparison.Ordinal))
									entryInfo.extensions = entryInfo.extensions.Remove(entryInfo.extensions.Length - 1);
							}
						}
					}
				}
				catch (Exception)
				{
					//Context has been changed.
				}
			}
		}

		public ArrayList GetProcesses(string entriesName, string entryName)
		{
			// Returns the entry's live list, and unknown names throw from the indexers.
			EntryInfo entryinfo = Instance.SettingData[entriesName].entryData[entryName];

			if (null == entryinfo) return null;

			return entryinfo.processes;
		}

		/// <summary>
		/// Concatenates the processes of every entry when all is true, otherwise only those of
		/// selected entries.
		/// </summary>
		public ArrayList GetProcesses(string entriesName, bool all)
		{
			ArrayList processes = new ArrayList();
			IDictionaryEnumerator iterEntryData = (IDictionaryEnumerator)Instance.SettingData[entriesName].entryData.GetEnumerator();
			while (iterEntryData.MoveNext())
			{
				EntryInfo entryinfo = (EntryInfo)iterEntryData.Value;
				if (entryinfo.processes.Count > 0)
				{
					if (all || entryinfo.selected)
					{
						processes.AddRange(entryinfo.processes);
					}
				}
			}
			return processes;
		}

		/// <summary>
		/// Maps a flat index into the list from GetProcesses(entriesName, true) back to its entry
		/// by adding up process counts in the same order. With entries of 2 and 3 processes, index
		/// 3 passes the first (i = 2) and returns the second (i = 5 ≥ 4). An index past the end
		/// gives an empty string.
		/// </summary>
		public string GetEntryName(string entriesName, int index)
		{
			IDictionaryEnumerator iterEntryData = (IDictionaryEnumerator)Instance.SettingData[entriesName].entryData.GetEnumerator();
			int i = 0;
			while (iterEntryData.MoveNext())
			{
				var entryInfo = iterEntryData.Value as EntryInfo;
				if (entryInfo == null) continue;
				if (entryInfo.processes.Count > 0)
				{
					if (i < index + 1)
					{
						i += entryInfo.processes.Count;
					}
					if (i >= index + 1)
					{
						return entryInfo.name;
					}
				}

			}
			return string.Empty;
		}

		public string GetExtensions(string entriesName, string entryName)
		{
			
			// Unknown names throw from the indexers rather than returning empty.
			EntryInfo entryInfo = Instance.SettingData[entriesName].entryData[entryName];
			if (null != entryInfo)
			{
				return entryInfo.extensions;
			}
			return string.Empty;
		}

		public string GetExtensions(string entriesName)
		{
			// Merges every entry's semicolon list, each item followed by ';', so "*.dwg;*.dxf" and
			// "*.dwg" give "*.dwg;*.dxf;"; an entry with no list replaces what was gathered so far
			// with "*".
			IDictionaryEnumerator iterEntryData = (IDictionaryEnumerator)Instance.SettingData[entriesName].entryData.GetEnumerator();
			string extensions = string.Empty;
			while (iterEntryData.MoveNext())
			{
				EntryInfo entryInfo = (EntryInfo)iterEntryData.Value;
				if (string.IsNullOrEmpty(entryInfo.extensions))
				{
					extensions = "*";
				}
				else
				{
					var fileExt = entryInfo.extensions.Split(';');
					foreach (string ext in fileExt)
					{
						// Items already present as a substring of the gathered string are not
						// added again.
						if (!extensions.Contains(ext))
						{
							extensions = extensions + ext + ";";
						}
					}
				}
			}
			return extensions;
		}

		//Useful to replace path with alias path :
		//used to get alias value of the  value .i.e(%PF_DIR%,C:\Prog) *** pass value(c:\prog\x.dwg,
		// if selection path,c:\prog\) then return alias will be %PF_DIR%\x.dwg
		//Key is the alias and value is the product path.
		public string GetAliasForPath(Dictionary<string, string> productPaths, string path)
		{
			if (string.IsNullOrEmpty(path))
				return string.Empty;

			IDictionaryEnumerator iter = (IDictionaryEnumerator)productPaths.GetEnumerator();
			while (iter.MoveNext())
			{
				// Each alias whose folder appears in the path, compared case-insensitively, is
				// replaced by its token. The rest of the path comes back lowercased.
				if (path.ToLower(CultureInfo.CurrentCulture).Contains(iter.Value.ToString().ToLower(CultureInfo.CurrentCulture)))
				{
					// Aliases with an empty folder or key are skipped even though the empty string
					// is contained in every path.
					if (!string.IsNullOrEmpty(iter.Value.ToString()) && !string.IsNullOrEmpty(iter.Key.ToString()))
					{
						string productPath = iter.Value.ToString().ToLower(CultureInfo.CurrentUICulture);

						// The folder is matched with a trailing backslash when the path has one,
						// so "C:\Data\Catalogs\" becomes "%WD_DIR%catalogs\".
						if (path.EndsWith("\\", StringComparison.Ordinal) && !productPath.EndsWith("\\", StringComparison.Ordinal))
						{
							productPath += "\\";
						}
						//replace the path with %Pf_DIR% ... etc.i.e(C:
						//\ProgramFiles\MDS ==> %PF_DIR% ------ & 
						// D:\ProgramFiles\MDS ==>%PF_DIR% 

						path = path.ToLower(CultureInfo.CurrentUICulture).Replace(productPath, iter.Key.ToString());
						if (!path.EndsWith("%", StringComparison.Ordinal))
						{
							path = path.Replace("/", "\\");
							int pathIndx = path.LastIndexOf("%", StringComparison.Ordinal);
							// A backslash is put back after the last %, so "%WD_DIR%catalogs\"
							// becomes "%WD_DIR%\catalogs\"; paths ending in % are left alone.
							if (pathIndx > 0)
							{
								path = path.Insert(pathIndx + 1, "\\");
							}
						}
					}
				}
			}
			return path;
		}

		//Removes processes whose source does not exist.
		void RemoveInValidProcesses()
		{
			IDictionaryEnumerator iterEntryData = (IDictionaryEnumerator)m_entriesMap.GetEnumerator();
			while (iterEntryData.MoveNext())
			{
				EntriesInfo entriesInfo = iterEntryData.Value as EntriesInfo;
				if (entriesInfo == null) continue;
				IDictionaryEnumerator iter = (IDictionaryEnumerator)entriesInfo.entryData.GetEnumerator();
				while (iter.MoveNext())
				{
					var entryInfo = iter.Value as EntryInfo;
					if (entryInfo == null) continue;
					ArrayList processes = entryInfo.processes;

					// Steps the index back after each removal so the element that moved into
					// position i is still checked.
					for (int i = 0; i < processes.Count; i++)
					{
						var proc = processes[i] as FileProcess;
						// Sources blanked while building the map are removed here along with those
						// whose file is missing.
						if (string.IsNullOrEmpty(proc.Source) || ! Common.FileExisted(proc.Source) )
						{
	
							processes.Remove(proc);
							--i;
						}
					}
				}
			}
		}
		#endregion
	}

}
