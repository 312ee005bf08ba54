/*
 * Keeps a process-wide table of configuration objects keyed by string and persists it as XML in
 * two files in isolated storage. The singleton loads the shared control file and then the database
 * file when it is first used. Each persisted type derives from PersistentObjectBase and writes its
 * own content inside a wrapper element that records its type name, so loading can create the right
 * type again. The entry under "DbConfig" goes only to the database file, and every other entry
 * goes to the shared control file. Both files use the same layout: Configurations, then Version,
 * then Dictionary, then one Key element per entry.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO.IsolatedStorage;
using System.IO;
using System.ComponentModel;

namespace Autodesk.Electrical.ConfigUtil
{
    /// <summary>
    /// Owns the key-to-object dictionary. Its entries live until they are replaced or removed
    /// through the indexer, or overwritten by a later Load.
    /// </summary>
    public class ConfigurationManager
    {
        private Dictionary<string, PersistentObjectBase> _persist_obj_dic = new Dictionary<string, PersistentObjectBase>();
        private const string _root_element_name = "Configurations";
        private const string _version_element_name = "Version";
        private const string _key_element_name = "Key";
        private const string _key_attribute_name = "Value";
        private const string _dic_element_name = "Dictionary";

        /// <summary>
        /// Protected, so the only instance is the static one. Building it reads both files at once.
        /// </summary>
        protected ConfigurationManager()
        {
            Init();
        }

        /// <summary>
        /// The database file is read second, so if both files hold the same key, the database
        /// file's object wins.
        /// </summary>
        private void Init()
        {
            // Read Shared Control configuration
            Stream stream = IsoStorageManager.Instance.GetStreamForRead(StorageFileType.SharedControlConfiguration);
            if (stream != null)
                Load(stream);

            // Read Database configuration
            stream = IsoStorageManager.Instance.GetStreamForRead(StorageFileType.DatabaseConfiguration);
            if (stream != null)
                Load(stream);
        }

        private XmlReader CreateXmlReader(Stream stream)
        {
            if (stream == null)
                return null;
            return XmlTextReader.Create(stream);
        }

        private XmlWriter CreateXmlWriter(Stream stream)
        {
            if (stream == null)
                return null;

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = Encoding.UTF8;
            settings.Indent = true;
            settings.IndentChars = "\t";
            return XmlTextWriter.Create(stream, settings);
        }

        /// <summary>
        /// Built by a static field initializer, so Init runs, and storage is read, the first time
        /// the class is touched.
        /// </summary>
        private static ConfigurationManager _instance = new ConfigurationManager();
        public static ConfigurationManager Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Reading a missing key returns null rather than throwing. Assigning null removes the key,
        /// so a null value is never stored.
        /// </summary>
        public PersistentObjectBase this[string key]
        {
            get
            {
                if (!_persist_obj_dic.ContainsKey(key))
                    return null;

                return _persist_obj_dic[key];
            }
            set
            {
                if (null != value)
                {
                    _persist_obj_dic[key] = value;
                }
                else if (_persist_obj_dic.ContainsKey(key))
                {
                    _persist_obj_dic.Remove(key);
                }
            }
        }

        /// <summary>
        /// An empty or null key gives null. A missing key stores defaultObj and returns it, so
        /// later lookups return that same object. If defaultObj is null, nothing is stored and null
        /// is returned.
        /// </summary>
        public PersistentObjectBase GetConfigObject(string key, PersistentObjectBase defaultObj)
        {
            if (string.IsNullOrEmpty(key))
            {
                return null;
            }

            PersistentObjectBase _obj = this[key];
            if (_obj == null)
            {
                this[key] = defaultObj;
                return defaultObj;
            }
            return _obj;
        }

        /// <summary>
        /// Uses short-circuit &amp;&amp;, so when the shared control file fails to save, the
        /// database file is not written at all.
        /// </summary>
        public bool Save()
        {
            return SaveControlConfig() && SaveDatabaseConfig();
        }

        public bool SaveControlConfig()
        {
            Stream stream = IsoStorageManager.Instance.GetStreamForWrite(StorageFileType.SharedControlConfiguration);
            if (stream == null)
                return false;
            return SaveControlConfig(stream);
        }

        /// <summary>
        /// Writes every non-null entry except "DbConfig". Any exception while writing turns into
        /// false. Both the writer and the stream are closed whatever happens, so the caller must
        /// not reuse the stream.
        /// </summary>
        protected bool SaveControlConfig(Stream stream)
        {
            bool result = true;
            XmlWriter writer = null;
            try
            {
                writer = CreateXmlWriter(stream);
                prepareForWritingPersistentObjects(ref writer);
                foreach (KeyValuePair<string, PersistentObjectBase> entry in _persist_obj_dic)
                {
                    if ( entry.Value != null &&
                        _value_sql_config_name != entry.Key )
                        writePersistentObject(ref writer, entry );
                }
                prepareToCloseIsoStorage(ref writer);
            }
            catch (System.Exception )
            {
                result = false;
            }
            finally
            {
                if (writer != null)
                    writer.Close();
                if(stream != null)
                    stream.Close();
            }

            return result;
        }

        /// <summary>
        /// The only key that goes to the database file and not to the shared control file.
        /// </summary>
        const string _value_sql_config_name = "DbConfig";

        public bool SaveDatabaseConfig()
        {
            Stream stream = IsoStorageManager.Instance.GetStreamForWrite(StorageFileType.DatabaseConfiguration);
            if (stream == null)
                return false;
            return SaveDatabaseConfig(stream);
        }

        /// <summary>
        /// Writes at most one entry, the "DbConfig" one, and leaves the loop once it is found. If
        /// there is no such entry, the file still gets an empty Dictionary inside the root element.
        /// </summary>
        protected bool SaveDatabaseConfig(Stream stream)
        {
            bool result = true;
            XmlWriter writer = null;
            try
            {
                writer = CreateXmlWriter(stream);
                prepareForWritingPersistentObjects(ref writer);
                foreach (KeyValuePair<string, PersistentObjectBase> entry in _persist_obj_dic)
                {
                    if (entry.Value != null &&
                        _value_sql_config_name == entry.Key)
                    {
                        writePersistentObject(ref writer, entry);
                        break;
                    }
                }
                prepareToCloseIsoStorage(ref writer);
            }
            catch (System.Exception)
            {
                result = false;
            }
            finally
            {
                if (writer != null)
                    writer.Close();
                if (stream != null)
                    stream.Close();
            }

            return result;
        }

        /// <summary>
        /// Opens Configurations and Dictionary and leaves both open. prepareToCloseIsoStorage must
        /// be called afterwards to close them in reverse order. For ImageVersion 3.0, the version
        /// text is "3.0".
        /// </summary>
        private void prepareForWritingPersistentObjects(ref XmlWriter writer)
        {
            writer.WriteStartElement(_root_element_name);

            int major = ConfigFileVersion.ImageVersion.MajorVersion;
            int minor = ConfigFileVersion.ImageVersion.MinorVersion;
            writer.WriteElementString(_version_element_name,
                                      string.Format("{0}.{1}", major, minor));

            writer.WriteStartElement(_dic_element_name);
        }

        /// <summary>
        /// Produces a Key element whose Value attribute holds the dictionary key. The object's own
        /// wrapper element is nested inside it.
        /// </summary>
        private void writePersistentObject(ref XmlWriter writer, KeyValuePair<string, PersistentObjectBase> entry)
        {
            writer.WriteStartElement(_key_element_name);
            writer.WriteAttributeString(_key_attribute_name, entry.Key);
            PersistentObjectBase.XmlOut(writer, ConfigFileVersion.ImageVersion, entry.Value);
            writer.WriteEndElement();

        }

        /// <summary>
        /// Closes Dictionary and then Configurations, the two elements opened by
        /// prepareForWritingPersistentObjects, and flushes before the caller closes the stream.
        /// </summary>
        private void prepareToCloseIsoStorage(ref XmlWriter writer)
        {
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.Flush();
        }

        /// <summary>
        /// Merges the stream's entries into the dictionary, overwriting existing keys and leaving
        /// other keys alone. If an exception occurs partway, entries already read stay in the
        /// dictionary and the method returns false.
        /// </summary>
        public bool Load(Stream stream)
        {
            bool result = true;
            XmlReader reader = null;
            try
            {
                reader = CreateXmlReader(stream);
                if (reader != null)
                {
                    reader.ReadToFollowing(_version_element_name);
                    string verString = reader.ReadElementString(_version_element_name);
                    // ConfigFileVersion is a struct, so this is a copy. Changing it below leaves
                    // ImageVersion unchanged.
                    ConfigFileVersion fileVer = ConfigFileVersion.ImageVersion;
                    string[] compWord = verString.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                    // Only text of the form "major.minor" replaces the default. For example, "2.1"
                    // gives 2 and 1, while "3" keeps 3.0. Text that is not numeric makes Convert
                    // throw, which ends the load with false.
                    if (2 == compWord.Length)
                    {
                        fileVer.MajorVersion = Convert.ToInt32(compWord[0]);
                        fileVer.MinorVersion = Convert.ToInt32(compWord[1]);
                    }

                    while (reader.ReadToFollowing(_key_element_name))
                    {
                        string entry_key = reader.GetAttribute(_key_attribute_name);
                        // Moves past the Key start tag so that XmlIn can search forward to the
                        // nested PersistentConfigObject element.
                        reader.Read();
                        PersistentObjectBase obj = null;
                        PersistentObjectBase.XmlIn(reader, fileVer, ref obj);
                        // Objects that could not be created are skipped, so a bad entry never
                        // overwrites an existing value.
                        if (obj != null)
                            _persist_obj_dic[entry_key] = obj;
                    }
                }
            }
            catch (System.Exception)
            {
                result = false;
            }
            finally
            {
                if (reader != null)
                    reader.Close();
                stream.Close();
            }

            return result;
        }
    }

    /// <summary>
    /// Base class for property-change notification. Notify does nothing while there are no
    /// subscribers.
    /// </summary>
    public class ObservableObjectBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Drops every subscriber at once, for example before an object is swapped out of the
        /// configuration table.
        /// </summary>
        public void ResetPropertyChangedSubscribers()
        {
            PropertyChanged = null;
        }

        protected void Notify(string prop)
        {
            if (null != PropertyChanged)
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }

        /// <summary>
        /// Raises one event per name, in the collection's order. With no subscribers, the
        /// collection is never enumerated.
        /// </summary>
        protected void Notify(ICollection<string> props)
        {
            if (null != PropertyChanged)
            {
                foreach (string prop in props)
                    PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }
    }

    /// <summary>
    /// Mutable value type. Copies taken from ImageVersion can be changed without affecting the
    /// static value.
    /// </summary>
    public struct ConfigFileVersion
    {
        private int _majorVersion;
        private int _minorVersion;

        public ConfigFileVersion(int majorVersion, int minorVersion)
        {
            _majorVersion = majorVersion;
            _minorVersion = minorVersion;
        }

        public int MajorVersion
        {
            get { return _majorVersion; }
            set { _majorVersion = value; }
        }

        public int MinorVersion
        {
            get { return _minorVersion; }
            set { _minorVersion = value; }
        }

        /// <summary>
        /// The version stamped on every file written, and the version assumed when a file's version
        /// text is not "major.minor".
        /// </summary>
        private static ConfigFileVersion _imageVersion = new ConfigFileVersion(3, 0);
        public static ConfigFileVersion ImageVersion
        {
            get { return _imageVersion; }
        }
    }

    /// <summary>
    /// Subclasses need a public parameterless constructor, because XmlIn creates them through
    /// Activator. They read and write only their own content, and the base class handles the
    /// surrounding element.
    /// </summary>
    public abstract class PersistentObjectBase : ObservableObjectBase
    {
        private const string _persist_obj_element_name = "PersistentConfigObject";
        private const string _persist_obj_attribute_name = "TypeName";

        abstract protected bool OnXmlIn(XmlReader reader, ConfigFileVersion ver);
        abstract protected bool OnXmlOut(XmlWriter writer, ConfigFileVersion ver);
        
        /// <summary>
        /// Expects the reader at or before the PersistentConfigObject element. On success it leaves
        /// the reader past that element's end. It returns false when the type cannot be created or
        /// the closing tag is not the expected one.
        /// </summary>
        public static bool XmlIn(XmlReader reader, ConfigFileVersion ver, ref PersistentObjectBase obj)
        {
            obj = null;
            while (XmlNodeType.Element != reader.NodeType)
                reader.Read();

            // Captured before Read, because after Read the reader is on the next node and this
            // flag would describe the wrong element.
            bool isEmptyElem = reader.IsEmptyElement;

            string type_name = reader.GetAttribute(_persist_obj_attribute_name);
            Type type = Type.GetType(type_name);
            // When the recorded type cannot be resolved, only the part before the last comma is
            // kept and the type is created from the named assembly. For example, "Ns.Foo, Asm"
            // becomes "Ns.Foo".
            if (null == type)
            {
                int comma = type_name.LastIndexOf(',');
                string full_name = comma < 0 ? type_name : type_name.Substring(0, comma).Trim();
                obj = Activator.CreateInstance("AceCatalogBrowserCommonCtrl", full_name).Unwrap()
                    as PersistentObjectBase;
            }
            else
            {
                obj = Activator.CreateInstance(type) as PersistentObjectBase;
            }


            if (null == obj)
                return false;

            reader.Read();

            if (isEmptyElem)
                return true;
            
            bool result = obj.OnXmlIn(reader, ver);

            // Skips whatever OnXmlIn left unread, up to the next end tag. That tag must close the
            // wrapper element, or the read is reported as failed.
            while (XmlNodeType.EndElement != reader.NodeType)
                reader.Read();

            if (_persist_obj_element_name != reader.Name)
                result = false;
            else
                reader.Skip();

            return result;
        }

        /// <summary>
        /// Records the type as "FullName, AssemblyName", which is the form XmlIn splits at the last
        /// comma. The wrapper element is closed even when OnXmlOut returns false.
        /// </summary>
        public static bool XmlOut(XmlWriter writer, ConfigFileVersion ver, PersistentObjectBase obj)
        {
            writer.WriteStartElement(_persist_obj_element_name);
            string obj_type = obj.GetType().FullName + ", " + obj.GetType().Assembly.GetName().Name;
            writer.WriteAttributeString(_persist_obj_attribute_name, obj_type);
            bool retVal = obj.OnXmlOut(writer, ver);
            writer.WriteEndElement();

            return retVal;
        }
    }
}
