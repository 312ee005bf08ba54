// Stand-in for the electromechanical core library: the electrical application's side of a
// design. Its local components are made from the data sets of the electrical project's drawings
// (UpdateDocuments), its peer (mechanical) components come from the link file, an XML file of
// the library's extension (GetProjectFileExtension) that also keeps the link: the project's GUID,
// the linked electrical project (logical) and mechanical project (physical), the sync setting,
// assemblies, shared files and the peer components with the drawing object each is linked to.
// The local side is written to the local store (SetLocalStorePath) at each update.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Mechatronics.Core
{
    /// <summary>An element of a design with the id it has in the library that made it (a DocHdlData for the electrical side).</summary>
    public class DesignElement
    {
        public object NativeId { get; set; }
    }

    public partial class Component : DesignElement
    {
        private bool _isPairedJack;

        public bool IsLinked
        {
            get { return Id.IsLinked; }
        }

        /// <summary>True for the jack half of a paired connector (its display name ends with [J]).</summary>
        public bool IsPairedJackConnector()
        {
            return _isPairedJack;
        }

        /// <summary>A local component made from a drawing's component data.</summary>
        internal static Component FromData(ComponentData data, InstallationLocation drawingLocation)
        {
            Component component;
            var terminalData = data as TerminalData;
            if (terminalData != null && !string.IsNullOrEmpty(Text(data, TerminalData.ACCESSORYNAME)))
                component = new TerminalAccessory();
            else if (terminalData != null)
            {
                var terminal = new Terminal();
                foreach (TerminalLevelData level in terminalData.LevelData ?? new Collection<TerminalLevelData>())
                {
                    TerminalLevel added = terminal.AddLevel(Text(level, TerminalLevelData.NUMBER), Text(level, TerminalLevelData.LABEL));
                    added.InternalPin.Name = Text(level, TerminalLevelData.INTERNALPINNAME) ?? added.InternalPin.Name;
                    added.ExternalPin.Name = Text(level, TerminalLevelData.EXTERNALPINNAME) ?? added.ExternalPin.Name;
                }
                component = terminal;
            }
            else if (data is CableData)
                component = new Cable();
            else
                component = new Component();
            component.Update(data, drawingLocation);
            component.NativeId = data.DocHdl;
            component.Id = new CompositeElementId { LocalId = Design.LocalIdOf(data.DocHdl) };
            return component;
        }

        /// <summary>Takes the data's attributes and pins.</summary>
        internal void Update(ComponentData data, InstallationLocation drawingLocation)
        {
            Name = Text(data, ComponentData.NAME);
            OverriddenName = Text(data, ComponentData.DISPNAME);
            Category = Text(data, ComponentData.CATEGORY) ?? string.Empty;
            Manufacturer = Text(data, ComponentData.MFG);
            CatalogNumber = Text(data, ComponentData.CATALOGNUM);
            AssemblyCode = Text(data, ComponentData.ASSMCODE);
            ItemNumber = Text(data, ComponentData.ITEM);
            Description1 = Text(data, ComponentData.DESC1);
            Description2 = Text(data, ComponentData.DESC2);
            Description3 = Text(data, ComponentData.DESC3);
            Rating1 = Text(data, ComponentData.RATING1);
            Rating2 = Text(data, ComponentData.RATING2);
            string installation = Text(data, ComponentData.INSTCODE);
            string location = Text(data, ComponentData.LOCCODE);
            Location = installation == null && location == null && drawingLocation != null
                ? new InstallationLocation(drawingLocation.InstallationCode, drawingLocation.LocationCode)
                : new InstallationLocation(installation ?? string.Empty, location ?? string.Empty);
            _isPairedJack = data is ConnectorCompData && (OverriddenName ?? string.Empty).EndsWith("[J]", StringComparison.Ordinal);
            if (!(this is Terminal) && data.Pins != null)
            {
                Pins.Clear();
                foreach (ComponentPinData pin in data.Pins)
                {
                    object index = pin.GetAttributeValue(ComponentPinData.INDEX);
                    Pins.Add(new ComponentPin
                    {
                        Name = Text(pin, ComponentPinData.NAME),
                        Address = Text(pin, ComponentPinData.ADDR),
                        Position = index is int ? (int)index : 0
                    });
                }
            }
        }

        private static string Text(AttributeData data, string key)
        {
            return data.GetAttributeValue(key) as string;
        }
    }

    public partial class Design
    {
        /// <summary>The local id of the component made from a drawing object: its drawing index and handle; zero for none.</summary>
        public static UIntPtr LocalIdOf(DocHdlData docHdl)
        {
            if (docHdl == null || !docHdl.IsValid())
                return UIntPtr.Zero;
            return new UIntPtr(((ulong)(uint)docHdl.DocIndex << 40) | ((ulong)(long)docHdl.Handle & 0xFFFFFFFFFFUL));
        }

        /// <summary>The local component made from the data's drawing object; null when there is none.</summary>
        public Component GetComponent(ComponentData compData)
        {
            if (compData == null)
                throw new ArgumentNullException("compData");
            return GetLocalComponent(compData.GetRawId());
        }

        /// <summary>Adds a local component with the id it has already.</summary>
        internal void AddLocal(Component component)
        {
            _localComponents.Add(component);
        }

        internal void AddPeer(Component component)
        {
            _peerComponents.Add(component);
        }

        internal void ClearLocal()
        {
            foreach (Component local in _localComponents.Where(c => c.Id.IsLinked).ToList())
                Unlink(local.Id.LocalId);
            _connectors.RemoveAll(c => c.Id.LocalId != UIntPtr.Zero);
            _localComponents.Clear();
        }
    }

    public partial class Application
    {
        private string _projectName = string.Empty;
        private string _projectPath = string.Empty;
        private string _localStorePath = string.Empty;
        private bool _localMode;
        private int _syncSetting = (int)SyncSetting.SYNCSetting_Undefined;
        private readonly Dictionary<int, InstallationLocation> _drawingLocations = new Dictionary<int, InstallationLocation>();
        private readonly Dictionary<int, string> _drawingFiles = new Dictionary<int, string>();
        protected XElement LinkFile;

        /// <summary>The extension of link files, without its dot.</summary>
        public static string GetProjectFileExtension()
        {
            return "emx";
        }

        /// <summary>The folder of the local store, where the local side is written at each update.</summary>
        public void SetLocalStorePath(string path)
        {
            _localStorePath = path ?? string.Empty;
        }

        /// <summary>True: the project to activate is the electrical project alone (no link file).</summary>
        public void SetProjectActivateMode(bool localMode)
        {
            _localMode = localMode;
        }

        /// <summary>
        /// Activates a project: an empty name deactivates the current one; in local mode the
        /// electrical project is taken alone, else the link file of that name is opened.
        /// </summary>
        public bool ActivateProject(string projectName, string projectPath, bool doActivate)
        {
            CurrentDesign = new Design();
            LinkFile = null;
            _syncSetting = (int)SyncSetting.SYNCSetting_Undefined;
            if (string.IsNullOrEmpty(projectName))
            {
                _projectName = _projectPath = string.Empty;
                return true;
            }
            if (_localMode)
            {
                _projectName = projectName;
                _projectPath = projectPath;
                return doActivate;
            }
            return OpenProject(projectName, projectPath) && doActivate;
        }

        /// <summary>Opens the link file of that name (with or without the extension) in the folder; false when there is none.</summary>
        public bool OpenProject(string projectName, string projectPath)
        {
            if (string.IsNullOrEmpty(projectName) || string.IsNullOrEmpty(projectPath))
                return false;
            string name = projectName.EndsWith("." + GetProjectFileExtension(), StringComparison.OrdinalIgnoreCase)
                ? Path.GetFileNameWithoutExtension(projectName) : projectName;
            string file = Path.Combine(projectPath, name + "." + GetProjectFileExtension());
            if (!File.Exists(file))
                return false;
            XElement link;
            try
            {
                link = XDocument.Load(file).Root;
            }
            catch (System.Xml.XmlException)
            {
                return false;
            }
            _projectName = name;
            _projectPath = projectPath;
            LinkFile = link;
            _syncSetting = (int?)link.Attribute("SyncSetting") ?? (int)SyncSetting.SYNCSetting_Undefined;
            LoadPeerSide();
            Opened();
            return true;
        }

        protected virtual void Opened() { }

        /// <summary>Reads the link file again: the peer side and the links.</summary>
        public bool ReloadProject()
        {
            if (LinkFile == null)
                return false;
            return OpenProject(_projectName, _projectPath);
        }

        public bool GetProjectName(ref string name)
        {
            name = _projectName;
            return name.Length > 0;
        }

        public bool GetProjectPath(ref string path)
        {
            path = _projectPath;
            return path.Length > 0;
        }

        public int GetSyncSetting()
        {
            return _syncSetting;
        }

        protected void SetSyncSettingValue(int setting)
        {
            _syncSetting = setting;
        }

        protected string LinkFilePath
        {
            get { return Path.Combine(_projectPath, _projectName + "." + GetProjectFileExtension()); }
        }

        /// <summary>
        /// Makes the local side anew from the drawings' data and their wires, keeping the links of
        /// components that are still there, and writes it to the local store.
        /// </summary>
        public void UpdateDocuments(Collection<DrawingData> drawings, Collection<ConnectionData> connections, IDictionary<int, string> fileIds)
        {
            Dictionary<DocHdlData, UIntPtr> links = CurrentDesign.LocalComponents.Where(c => c.Id.IsLinked && c.NativeId is DocHdlData)
                .ToDictionary(c => (DocHdlData)c.NativeId, c => c.Id.PeerId);
            CurrentDesign.ClearLocal();
            _drawingLocations.Clear();
            _drawingFiles.Clear();
            if (fileIds != null)
                foreach (KeyValuePair<int, string> file in fileIds)
                    _drawingFiles[file.Key] = file.Value;
            foreach (DrawingData drawing in drawings ?? new Collection<DrawingData>())
            {
                int index = drawing.GetAttributeValue(DrawingData.INDEX) is int i ? i : 0;
                var location = new InstallationLocation(drawing.GetAttributeValue(DrawingData.INSTALLATION) as string ?? string.Empty,
                    drawing.GetAttributeValue(DrawingData.LOCATION) as string ?? string.Empty);
                _drawingLocations[index] = location;
                foreach (ComponentData data in drawing.Comps ?? new Collection<ComponentData>())
                    AddLocal(data);
            }
            foreach (ConnectionData connection in connections ?? new Collection<ConnectionData>())
                AddWire(connection);
            foreach (KeyValuePair<DocHdlData, UIntPtr> link in links)
                CurrentDesign.Link(Design.LocalIdOf(link.Key), link.Value);
            RestoreLinks();
            WriteLocalStore();
        }

        /// <summary>Removes the local components of the drawings (paths, as the project names them).</summary>
        public void RemoveDocuments(Collection<string> drawings)
        {
            var indexes = new HashSet<int>(_drawingFiles.Where(f => drawings.Any(d => string.Equals(
                Path.GetFullPath(d), Path.GetFullPath(f.Value), StringComparison.OrdinalIgnoreCase))).Select(f => f.Key));
            foreach (Component local in CurrentDesign.LocalComponents.ToList())
                if (local.NativeId is DocHdlData hdl && indexes.Contains(hdl.DocIndex))
                    CurrentDesign.RemoveComponent(local.Id);
            WriteLocalStore();
        }

        public bool AddComponent(string docIndex, ComponentData compData)
        {
            return compData != null && CurrentDesign.GetComponent(compData) == null && AddLocal(compData) != null;
        }

        public bool RemoveComponent(string docName, ComponentData compData)
        {
            Component local = compData == null ? null : CurrentDesign.GetComponent(compData);
            return local != null && CurrentDesign.RemoveComponent(local.Id);
        }

        /// <summary>Puts a component made from the new data in the place of the old one's, with its link.</summary>
        public bool ReplaceComponent(string docName, ComponentData oldCompData, ComponentData newCompData)
        {
            Component old = oldCompData == null ? null : CurrentDesign.GetComponent(oldCompData);
            if (old == null || newCompData == null)
                return false;
            UIntPtr peerId = old.Id.PeerId;
            if (!CurrentDesign.RemoveComponent(old.Id))
                return false;
            Component added = CurrentDesign.GetComponent(newCompData) ?? AddLocal(newCompData);
            return added != null && (peerId == UIntPtr.Zero || CurrentDesign.Link(added.Id.LocalId, peerId));
        }

        /// <summary>Takes the data's attributes into its local component.</summary>
        public bool UpdateLogicalComponent(ComponentData compData)
        {
            Component local = compData == null ? null : CurrentDesign.GetComponent(compData);
            if (local == null)
                return false;
            InstallationLocation location;
            _drawingLocations.TryGetValue(compData.DocHdl.DocIndex, out location);
            local.Update(compData, location);
            return true;
        }

        private Component AddLocal(ComponentData data)
        {
            if (data.DocHdl == null || !data.DocHdl.IsValid())
                return null;
            InstallationLocation location;
            _drawingLocations.TryGetValue(data.DocHdl.DocIndex, out location);
            Component component = Component.FromData(data, location);
            CurrentDesign.AddLocal(component);
            return component;
        }

        private void AddWire(ConnectionData connection)
        {
            Component from = connection.From?.CompData == null ? null : CurrentDesign.GetComponent(connection.From.CompData);
            Component to = connection.To?.CompData == null ? null : CurrentDesign.GetComponent(connection.To.CompData);
            if (from == null || to == null)
                return;
            Func<ConnectionPtData, uint> pinIndex = end => end.PinData.GetAttributeValue(ComponentPinData.INDEX) is int i && i > 0 ? (uint)(i - 1) : 0;
            CurrentDesign.AddConnector(new Connector
            {
                WireNumber = connection.GetAttributeValue(ConnectionData.WIRENO) as string,
                Color = connection.GetAttributeValue(ConnectionData.COLOR) as string,
                Gauge = connection.GetAttributeValue(ConnectionData.GAUGE) as string,
                FromComponent = from,
                FromPinIndex = pinIndex(connection.From),
                ToComponent = to,
                ToPinIndex = pinIndex(connection.To)
            }, false);
        }

        /// <summary>Reads the peer components of the link file.</summary>
        private void LoadPeerSide()
        {
            var design = new Design();
            foreach (Component local in CurrentDesign.LocalComponents)
            {
                local.Id = new CompositeElementId { LocalId = local.Id.LocalId };
                design.AddLocal(local);
            }
            foreach (XElement element in LinkFile.Elements("Component"))
            {
                Component peer;
                switch ((string)element.Attribute("Type"))
                {
                    case "Terminal":
                        var terminal = new Terminal();
                        foreach (XElement level in element.Elements("Level"))
                            terminal.AddLevel((string)level.Attribute("Number"), (string)level.Attribute("Label"));
                        peer = terminal;
                        break;
                    case "TerminalAccessory": peer = new TerminalAccessory(); break;
                    case "Cable": peer = new Cable(); break;
                    default: peer = new Component(); break;
                }
                peer.Name = (string)element.Attribute("Name");
                peer.Category = (string)element.Attribute("Category") ?? string.Empty;
                peer.Manufacturer = (string)element.Attribute("Manufacturer");
                peer.CatalogNumber = (string)element.Attribute("CatalogNumber");
                peer.AssemblyCode = (string)element.Attribute("AssemblyCode");
                peer.ItemNumber = (string)element.Attribute("ItemNumber");
                peer.Description1 = (string)element.Attribute("Description1");
                peer.Description2 = (string)element.Attribute("Description2");
                peer.Description3 = (string)element.Attribute("Description3");
                peer.Location = new InstallationLocation((string)element.Attribute("Installation") ?? string.Empty, (string)element.Attribute("Location") ?? string.Empty);
                peer.Id = new CompositeElementId { PeerId = new UIntPtr(ulong.Parse((string)element.Attribute("Id"), CultureInfo.InvariantCulture)) };
                design.AddPeer(peer);
            }
            CurrentDesign = design;
            RestoreLinks();
        }

        /// <summary>Links each peer component of the link file to the local component of the drawing object it names.</summary>
        private void RestoreLinks()
        {
            if (LinkFile == null)
                return;
            foreach (XElement element in LinkFile.Elements("Component"))
            {
                Component local = LinkedLocal(element);
                UIntPtr peerId = new UIntPtr(ulong.Parse((string)element.Attribute("Id"), CultureInfo.InvariantCulture));
                Component peer = CurrentDesign.GetPeerComponent(peerId);
                if (local != null && peer != null && !peer.Id.IsLinked && !local.Id.IsLinked)
                    CurrentDesign.Link(local.Id.LocalId, peerId);
            }
        }

        /// <summary>The local component that a peer component's element names as linked; null when there is none (or none loaded).</summary>
        protected Component LinkedLocal(XElement element)
        {
            string[] linkedTo = ((string)element.Attribute("LinkedTo") ?? string.Empty).Split(':');
            int docIndex;
            if (linkedTo.Length != 2 || !int.TryParse(linkedTo[0], out docIndex))
                return null;
            return CurrentDesign.GetLocalComponent(Design.LocalIdOf(new DocHdlData(docIndex, linkedTo[1])));
        }

        /// <summary>The local store's file, where the local side is written; empty without a local store.</summary>
        internal string LocalStoreFile
        {
            get
            {
                return _localStorePath.Length == 0 || _projectName.Length == 0 ? string.Empty
                    : Path.Combine(_localStorePath, Path.GetFileNameWithoutExtension(_projectName) + ".store.xml");
            }
        }

        private void WriteLocalStore()
        {
            string file = LocalStoreFile;
            if (file.Length == 0)
                return;
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            new XElement("LocalStore",
                CurrentDesign.LocalComponents.Select(c => new XElement("Component",
                    new XAttribute("Object", Convert.ToString(c.NativeId, CultureInfo.InvariantCulture)),
                    new XAttribute("Name", c.Name ?? string.Empty), new XAttribute("Category", c.Category ?? string.Empty),
                    new XAttribute("Installation", c.Location?.InstallationCode ?? string.Empty), new XAttribute("Location", c.Location?.LocationCode ?? string.Empty))),
                CurrentDesign.Connectors.Where(w => w.Id.LocalId != UIntPtr.Zero).Select(w => new XElement("Wire",
                    new XAttribute("Number", w.WireNumber ?? string.Empty),
                    new XAttribute("From", Convert.ToString(w.FromComponent.NativeId, CultureInfo.InvariantCulture) + "/" + (w.FromPinIndex + 1)),
                    new XAttribute("To", Convert.ToString(w.ToComponent.NativeId, CultureInfo.InvariantCulture) + "/" + (w.ToPinIndex + 1)))))
                .Save(file);
        }
    }

    public partial class ACEApplication : IDisposable
    {
        private string _localGuid = string.Empty;

        /// <summary>Nothing to release: the application stays active after its wrapper is disposed.</summary>
        public void Dispose()
        {
        }

        protected override void Opened()
        {
            SetOffline(false);
        }

        public void SetProjectLocalGUID(string guid)
        {
            _localGuid = guid ?? string.Empty;
        }

        /// <summary>Creates a link file (none of that name may be there) for the electrical project and opens it.</summary>
        public bool CreateProject(string projectName, string projectPath, string aceProjectFullPath)
        {
            string file = Path.Combine(projectPath, projectName + "." + GetProjectFileExtension());
            if (File.Exists(file) || !Directory.Exists(projectPath))
                return false;
            new XElement("ElectromechanicalProject",
                new XAttribute("Guid", Guid.NewGuid().ToString()),
                new XAttribute("LogicalProject", aceProjectFullPath ?? string.Empty),
                new XAttribute("PhysicalProject", string.Empty),
                new XAttribute("SyncSetting", (int)SyncSetting.SYNCSetting_ElectricalToMechanical)).Save(file);
            return OpenProject(projectName, projectPath);
        }

        public bool GetProjectGUID(ref string guid)
        {
            guid = (string)LinkFile?.Attribute("Guid");
            return guid != null;
        }

        /// <summary>The electrical project the link file is linked to; empty when it is not linked.</summary>
        public bool GetLogicalProjectName(ref string name)
        {
            name = (string)LinkFile?.Attribute("LogicalProject");
            return name != null;
        }

        /// <summary>The mechanical project of the link file.</summary>
        public bool GetPhysicalProjectName(ref string name)
        {
            name = (string)LinkFile?.Attribute("PhysicalProject");
            return name != null;
        }

        public bool GetAllAssemblies(List<string> assemblies)
        {
            if (LinkFile == null)
                return false;
            assemblies.AddRange(LinkFile.Elements("Assembly").Select(a => (string)a.Attribute("File")));
            return true;
        }

        /// <summary>Adds the files that the link shares beside the link file.</summary>
        public void GetSharedFiles(ref Collection<string> files)
        {
            if (LinkFile == null)
                return;
            if (files == null)
                files = new Collection<string>();
            foreach (XElement shared in LinkFile.Elements("SharedFile"))
                files.Add(Path.Combine(Path.GetDirectoryName(LinkFilePath), (string)shared.Attribute("File")));
        }

        /// <summary>Links the open link file to the electrical project and saves it.</summary>
        public bool LinkProject(string aceProjectFullPath)
        {
            if (LinkFile == null || string.IsNullOrEmpty(aceProjectFullPath))
                return false;
            LinkFile.SetAttributeValue("LogicalProject", aceProjectFullPath);
            return SaveProject();
        }

        /// <summary>Unlinks the open link file from its electrical project, with its components' links, and saves it.</summary>
        public bool UnlinkProject(string aceProjectFullPath)
        {
            if (LinkFile == null)
                return false;
            LinkFile.SetAttributeValue("LogicalProject", string.Empty);
            foreach (Component local in CurrentDesign.LocalComponents.Where(c => c.Id.IsLinked).ToList())
                CurrentDesign.Unlink(local.Id.LocalId);
            foreach (XElement element in LinkFile.Elements("Component"))
                element.SetAttributeValue("LinkedTo", null);
            return SaveProject();
        }

        public void SetSyncSetting(int setting)
        {
            SetSyncSettingValue(setting);
        }

        /// <summary>Writes the link file: its settings and, for each peer component, the drawing object it is linked to.</summary>
        public bool SaveProject()
        {
            if (LinkFile == null)
                return false;
            LinkFile.SetAttributeValue("SyncSetting", GetSyncSetting());
            foreach (XElement element in LinkFile.Elements("Component"))
            {
                Component peer = CurrentDesign.GetPeerComponent(new UIntPtr(ulong.Parse((string)element.Attribute("Id"), CultureInfo.InvariantCulture)));
                if (peer == null)
                    continue;
                Component local = peer.Id.IsLinked ? CurrentDesign.GetLocalComponent(peer.Id.LocalId) : null;
                if (local?.NativeId is DocHdlData hdl)
                    element.SetAttributeValue("LinkedTo", hdl.ToString());
                else if (LinkedLocal(element) != null)
                    element.SetAttributeValue("LinkedTo", null);
            }
            try
            {
                LinkFile.Save(LinkFilePath);
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
            return true;
        }
    }
}
