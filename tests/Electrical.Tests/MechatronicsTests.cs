/*
 * Drives the electromechanical link end to end through the host prompt. The constructor writes a
 * fresh project folder with its database, catalog, .emx link file and .aepx pointer file, then
 * sets GBL_wd_prj; Dispose unsets it and turns the location view off. Tests enter the link by
 * setting *AELOCATIONVIEW and fill the local design from the database with AEMTRELOAD. They then
 * inspect the active ACEApplication's design, the link file or the LISP replies. Private members
 * such as the command queue, the insert runner and the register of open project data are reached
 * by reflection to steer or observe the background mode. Every prompt call goes through Run, which
 * also logs the command and its output.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using AccessEngine;
using Autodesk.Electrical.Mechatronics;
using Autodesk.Mechatronics.Core;
using Xunit;
using Xunit.Abstractions;

namespace Electrical.Tests
{
    /// <summary>
    /// The electromechanical link on a small project that each test makes: a project file with a
    /// schematic and a panel drawing, its project database (a contactor K1 with its contact and
    /// footprint, a motor M1, a terminal TB1-1, a wire from K1 to M1), a catalog database and a
    /// link file whose mechanical side holds K1 (linked to K1's symbol), M1 and a terminal TB1.
    /// The link is entered as the host's location-view variable does it.
    /// </summary>
    public class MechatronicsTests : IDisposable
    {
        private readonly ITestOutputHelper _output;
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own temporary folder and
        /// files.
        /// </summary>
        private readonly string _folder = HostSession.NewFolder();
        private readonly string _project;
        private readonly string _sheet;
        private readonly string _panel;
        private readonly string _linkFile;

        public MechatronicsTests(ITestOutputHelper output)
        {
            _output = output;
            _project = Path.Combine(_folder, "Job1.wdp");
            _sheet = Path.Combine(_folder, "sheet1.dwg");
            _panel = Path.Combine(_folder, "panel1.dwg");
            _linkFile = Path.Combine(_folder, "Link1.emx");
            File.WriteAllText(_sheet, "");
            File.WriteAllText(_panel, "");
            // The project file lists its drawings by file name, one per line, relative to the
            // project folder.
            File.WriteAllLines(_project, new[] { "sheet1.dwg", "panel1.dwg" });
            MakeDatabase(Path.Combine(_folder, "Job1.mdb"));
            MakeCatalog(Path.Combine(_folder, "default_cat.mdb"));
            // The same GUID goes into the link file's root and into the .aepx EmxGUID line, which
            // ties the project to this link file.
            string guid = Guid.NewGuid().ToString();
            // The LinkedTo value takes the form drawing index:handle, so 1:1A matches DWGIX 1 and
            // HDL 1A of K1's schematic row. M1 and TB1 start unlinked, and TB1 carries a level
            // numbered 7.
            new XElement("ElectromechanicalProject", new XAttribute("Guid", guid), new XAttribute("LogicalProject", _project),
                new XAttribute("PhysicalProject", Path.Combine(_folder, "Machine.ipj")), new XAttribute("SyncSetting", 0),
                Peer(1, "Component", "K1", "CONTACTOR", "CAB1", new XAttribute("LinkedTo", "1:1A")),
                Peer(2, "Component", "M1", "MOTOR", "FIELD"),
                Peer(3, "Terminal", "TB1", "TERMINAL", "CAB1", new XElement("Level", new XAttribute("Number", "7"), new XAttribute("Label", "L1"))))
                .Save(_linkFile);
            // EmxFilePath is the link file's path without its .emx extension, and the two
            // local-project entries are left empty.
            File.WriteAllLines(Path.ChangeExtension(_project, ".aepx"), new[] { "LocalProjPath=", "LocalProjGUID=",
                "EmxFilePath=" + Path.Combine(_folder, "Link1"), "EmxGUID=" + guid });
            Run("(setq GBL_wd_prj \"" + _project + "\")");
        }

        /// <summary>
        /// Resets the two settings the tests change, because they persist in the host session
        /// shared by every test class.
        /// </summary>
        public void Dispose()
        {
            Run("(setq GBL_wd_prj nil)");
            Run("(setvar \"*AELOCATIONVIEW\" 0)");
        }

        /// <summary>
        /// Echoes each command and what it printed to the xUnit output, so a failing test's report
        /// shows the prompt's replies.
        /// </summary>
        private string Run(string line)
        {
            string printed = HostSession.Run(line);
            _output.WriteLine("Command: " + line + Environment.NewLine + printed);
            return printed;
        }

        /// <summary>
        /// Builds one Component element of the link file. The catalog number comes from the name,
        /// so M1 gives M1-CAT, matching the database and catalog rows. Any extra content, such as a
        /// LinkedTo attribute or a Level element, is appended as given.
        /// </summary>
        private static XElement Peer(int id, string type, string name, string category, string location, params object[] content)
        {
            return new XElement("Component", new XAttribute("Id", id), new XAttribute("Type", type), new XAttribute("Name", name),
                new XAttribute("Category", category), new XAttribute("Manufacturer", "MFG"), new XAttribute("CatalogNumber", name + "-CAT"),
                new XAttribute("Installation", "A"), new XAttribute("Location", location), content);
        }

        /// <summary>
        /// DWGIX and LEVEL columns are int and every other column is string, so Rows.Add values
        /// must follow the column order and these types.
        /// </summary>
        private static DataTable Table(DataSet data, string name, params string[] columns)
        {
            DataTable table = data.Tables.Add(name);
            foreach (string column in columns)
                table.Columns.Add(column, column == "DWGIX" || column == "LEVEL" ? typeof(int) : typeof(string));
            return table;
        }

        private void MakeDatabase(string path)
        {
            AccessDatabase database = AccessDatabase.Create(path);
            DataSet data = database.Data;
            // Drawing 1 is the schematic and drawing 2 the panel, both in installation A and
            // location CAB1.
            Table(data, "DRAWINGS", "DWGIX", "DWGNAM", "IEC_INST", "IEC_LOC").Rows.Add(1, _sheet, "A", "CAB1");
            data.Tables["DRAWINGS"].Rows.Add(2, _panel, "A", "CAB1");
            DataTable comp = Table(data, "COMP", "DWGIX", "HDL", "OCCTYPE", "GENTYPE", "TAG", "INST", "LOC", "TERM", "LEVEL", "CAT", "MFG", "DESC1", "CATEGORY");
            // K1 has three rows: schematic parent 1A, child contact 1B and panel footprint 2A.
            // TB1-1 has a terminal row on each drawing, and its TERM value 7 is the level number
            // expected after the refresh.
            comp.Rows.Add(1, "1A", "Schematic", "", "K1", "A", "CAB1", "", 0, "K1-CAT", "MFG", "CONTACTOR", "");
            comp.Rows.Add(1, "1B", "Child", "", "K1", "A", "CAB1", "", 0, "", "", "", "");
            comp.Rows.Add(2, "2A", "Panel", "", "K1", "A", "CAB1", "", 0, "K1-CAT", "MFG", "", "");
            comp.Rows.Add(1, "1C", "Schematic", "", "M1", "A", "FIELD", "", 0, "M1-CAT", "MFG", "MOTOR", "");
            comp.Rows.Add(1, "1D", "TerminalSchematic", "", "TB1-1", "A", "CAB1", "7", 1, "", "", "", "1");
            comp.Rows.Add(2, "2B", "Terminal", "", "TB1-1", "A", "CAB1", "7", 0, "", "", "", "1");
            DataTable pins = Table(data, "PINS", "DWGIX", "HDL", "COMPHDL", "TERM", "TERMCODE", "TERMDESC", "ADDR");
            // Pins hang on component handles: 11 and 12 belong to K1's parent, 13 to its child
            // contact and 14 to M1.
            pins.Rows.Add(1, "11", "1A", "A1", "1", "", "");
            pins.Rows.Add(1, "12", "1A", "A2", "2", "", "");
            pins.Rows.Add(1, "13", "1B", "13", "1", "", "");
            pins.Rows.Add(1, "14", "1C", "U", "1", "", "");
            Table(data, "TERMLEVELS", "TAG", "INST", "LOC", "LEVEL", "TERM", "LABEL", "PINL", "PINR").Rows.Add("TB1-1", "A", "CAB1", 1, "7", "L1", "1", "2");
            // The single wire runs from K1 pin A1 (pin handle 11) to M1 pin U (pin handle 14),
            // numbered 100.
            Table(data, "WIRES", "WIRENO", "WIRECOLOR", "FROMDWGIX", "FROMCOMPHDL", "FROMPINHDL", "FROMTERM", "TODWGIX", "TOCOMPHDL", "TOPINHDL", "TOTERM")
                .Rows.Add("100", "BK", 1, "1A", "11", "A1", 1, "1C", "14", "U");
            database.Save();
        }

        /// <summary>
        /// Adds one table per category used by the project, each holding the catalog number of its
        /// one component.
        /// </summary>
        private static void MakeCatalog(string path)
        {
            AccessDatabase catalog = AccessDatabase.Create(path);
            foreach (string category in new[] { "CONTACTOR", "MOTOR" })
            {
                DataTable table = Table(catalog.Data, category, "MANUFACTURER", "CATALOG", "ASSEMBLYCODE");
                table.Rows.Add("MFG", category == "MOTOR" ? "M1-CAT" : "K1-CAT", "");
            }
            catalog.Save();
        }

        /// <summary>
        /// Returns the active mechatronics application cast to the electrical one. After
        /// ClientApp.Terminate this is null, and the cast passes the null through.
        /// </summary>
        private static ACEApplication Active
        {
            get { return (ACEApplication)ApplicationMgr.Instance.ActiveApplication; }
        }

        /// <summary>Enters the link (the location view on) and refreshes the local side from the project database.</summary>
        private string EnterAndRefresh()
        {
            // Joins the output of both commands, so callers can find the refresh report among
            // whatever entering the link prints.
            return Run("(setvar \"*AELOCATIONVIEW\" 1)") + Environment.NewLine + Run("AEMTRELOAD");
        }

        [Fact]
        public void ClientAppEntersTheProjectsLinkLeavesItAtDeactivationAndTerminates()
        {
            // The location palette, which is shown next, is WPF.
            Assert.Matches("PresentationFramework|WindowsFormsIntegration", Run("(setvar \"*AELOCATIONVIEW\" 1)"));
            // GetProjectName reports through its return value whether a link is entered. The name
            // given back is the link file's name without its extension.
            string name = null;
            Assert.True(Active.GetProjectName(ref name));
            Assert.Equal("Link1", name);
            // All three mechanical components of the link file are read as peers.
            Assert.Equal(3, Active.CurrentDesign.PeerComponents.Count());

            // The page manager deactivates the project: the handler that Initialize hooked leaves the link.
            typeof(Autodesk.Electrical.Project.ProjectManager).GetMethod("FireOnProjectDeactivated", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(Autodesk.Electrical.Project.ProjectManager.GetInstance(), new object[] { EventArgs.Empty });
            Assert.False(Active.GetProjectName(ref name));
            Assert.Empty(Active.CurrentDesign.PeerComponents);

            // Keeps the host's application so it can be restored. A second ClientApp activates an
            // application of its own, and Terminate leaves none active and unloads the
            // page-manager module.
            Autodesk.Mechatronics.Core.Application hostsApplication = ApplicationMgr.Instance.ActiveApplication;
            var app = new ClientApp();
            app.Initialize();
            Assert.NotSame(hostsApplication, ApplicationMgr.Instance.ActiveApplication);
            app.Terminate();
            try
            {
                Assert.Null(ApplicationMgr.Instance.ActiveApplication);
                Assert.False(Autodesk.AutoCAD.Runtime.SystemObjects.DynamicLinker.IsModuleLoaded("AcePageMan.arx"));
            }
            finally
            {
                // The host's own instance goes on: its application and the page-manager module it loaded.
                ApplicationMgr.Instance.activateApplication(hostsApplication);
                Autodesk.AutoCAD.Runtime.SystemObjects.DynamicLinker.LoadModule("AcePageMan.arx", false, false);
            }
        }

        [Fact]
        public void UpdateCommandsMapTheProjectDatabaseShareTheLinksAndReportTheirOutcome()
        {
            // Without an active project the refresh fails at once and prints only its Fail report.
            Run("(setq GBL_wd_prj nil)");
            Assert.Equal("LOCALREFRESH: Fail", Run("AEMTRELOAD"));
            Run("(setq GBL_wd_prj \"" + _project + "\")");
            Assert.Contains("LOCALREFRESH: Successful", EnterAndRefresh());

            // Ordering by name fixes the indexes: 0 is K1, 1 is M1 and 2 is TB1-1.
            Component[] locals = Active.CurrentDesign.LocalComponents.OrderBy(c => c.Name).ToArray();
            Assert.Equal(new[] { "K1", "M1", "TB1-1" }, locals.Select(c => c.Name));
            Assert.Equal("CONTACTOR", locals[0].Category);
            // The child contact's pin 13 follows the parent's A1 and A2, so a child's pins are
            // merged into its parent component.
            Assert.Equal(new[] { "A1", "A2", "13" }, locals[0].Pins.Select(p => p.Name));
            Assert.True(locals[0].IsLinked);
            Assert.Equal("7", ((Terminal)locals[2]).get_LevelAt(0).Number);
            Connector wire = Active.CurrentDesign.Connectors.Single();
            Assert.Equal("100", wire.WireNumber);
            // The wire's far end is the very M1 object of the local side, not a separate copy.
            Assert.Same(locals[1], wire.ToComponent);

            // A link made meanwhile goes to the link file with the sync; foreground sync reports it too.
            Component motor = Active.CurrentDesign.PeerComponents.Single(c => c.Name == "M1");
            Assert.True(Active.LinkComponents(locals[1].Id.LocalId, motor.Id.PeerId));
            Assert.Equal("SHARESYNC: Successful", Run("AEMTSYNC"));
            // After the sync, the link file records M1's link as drawing index 1 and handle 1C,
            // which is M1's schematic row.
            Assert.Equal("1:1C", (string)XDocument.Load(_linkFile).Root.Elements("Component").Single(e => (string)e.Attribute("Name") == "M1").Attribute("LinkedTo"));
            Assert.Equal("SHARESYNC: Successful", Run("AEMTSYNCFG"));
            // The animated refresh is for the background mode only.
            Assert.Equal("", Run("AEMTRELOADA"));
        }

        [Fact]
        public void AProjectWhoseDrawingsHoldNoComponentsIsRefreshed()
        {
            AccessDatabase database = AccessDatabase.Open(Path.Combine(_folder, "Job1.mdb"));
            // With every COMP row removed, the refresh must still succeed and leave the local side
            // empty.
            database.Data.Tables["COMP"].Rows.Clear();
            database.Save();

            Assert.Contains("LOCALREFRESH: Successful", EnterAndRefresh());
            Assert.Empty(Active.CurrentDesign.LocalComponents);
        }

        [Fact]
        public void APairedConnectorIsMappedAsPlugAndJackWithTheirCatalogValues()
        {
            AccessDatabase database = AccessDatabase.Open(Path.Combine(_folder, "Job1.mdb"));
            // Two rows share the tag X1: one of type ConnectorFemale and one of type PARAM whose
            // pin carries the pin code 1P,J.
            database.Data.Tables["COMP"].Rows.Add(1, "1F", "Schematic", "ConnectorFemale", "X1", "A", "CAB1", "", 0, "X1-CAT", "MFG", "", "");
            database.Data.Tables["COMP"].Rows.Add(1, "1E", "Schematic", "PARAM", "X1", "A", "CAB1", "", 0, "X1-CAT", "MFG", "", "");
            database.Data.Tables["PINS"].Rows.Add(1, "21", "1E", "1", "1P,J", "", "");
            database.Save();
            Assert.Contains("LOCALREFRESH: Successful", EnterAndRefresh());
            Component[] connectors = Active.CurrentDesign.LocalComponents.Where(c => c.Name == "X1").ToArray();
            // The connector's own symbol, then the plug and the jack copied from the paired one.
            Assert.Equal(3, connectors.Length);
            Assert.All(connectors, c => Assert.Equal("X1-CAT", c.CatalogNumber));
        }

        [Fact]
        public void InTheBackgroundModeTheRefreshMapsACopyAndTakesItWhenDone()
        {
            Run("(setvar \"*AELOCATIONVIEW\" 1)");
            // Entering the link alone maps nothing; only the refresh fills the local side.
            Assert.Empty(Active.CurrentDesign.LocalComponents);
            // The finally block puts mode 0 back, because the setting lasts for the whole session.
            Run("(setvar \"AEEMXDATAUPDATEMODE\" 1)");
            try
            {
                Run("AEMTRELOAD");
                // Polls up to 100 times at 100 ms, about ten seconds, until three components
                // appear. It then waits 300 ms more before checking the exact list.
                for (int wait = 0; wait < 100 && Active.CurrentDesign.LocalComponents.Count() < 3; wait++)
                    System.Threading.Thread.Sleep(100);
                System.Threading.Thread.Sleep(300);
                Assert.Equal(new[] { "K1", "M1", "TB1-1" }, Active.CurrentDesign.LocalComponents.Select(c => c.Name).OrderBy(n => n));
            }
            finally
            {
                Run("(setvar \"AEEMXDATAUPDATEMODE\" 0)");
            }
        }

        [Fact]
        public void LispFunctionsAnswerFromTheProjectAndTheDesign()
        {
            EnterAndRefresh();
            // One installation and location pair is printed per location the project uses: A/CAB1
            // and A/FIELD.
            Assert.Equal("(\"A\" \"CAB1\" \"A\" \"FIELD\")", Run("(AEMtGetProjectLocations)"));
            // K1 is linked, so only M1 and TB1 are listed. Each entry is its category followed by
            // sublists, and the terminal's last sublist adds its level number 7.
            Assert.Equal("((\"MOTOR\" (\"MFG\" \"M1-CAT\" nil nil \"M1\" \"A\" \"FIELD\") (\"\" \"\" \"\" \"\" \"\") (nil nil nil \"A\" \"FIELD\") (\"\" \"\" \"\" \"\" \"INVENTOR\"))"
                + " (\"TERMINAL\" (\"MFG\" \"TB1-CAT\" nil nil \"TB1\" \"A\" \"CAB1\") (\"\" \"\" \"\" \"\" \"\") (nil nil nil \"A\" \"CAB1\") (\"\" \"\" \"\" \"\" \"INVENTOR\" \"7\")))",
                Run("(AEMtGetUnlinkedInvComponents)"));
            // 1A is K1's linked symbol and 1C is M1's unlinked one. Handle 99 matches no row yet
            // is still reported as ELECTRICAL, and the empty pair is reported as INVENTOR.
            Assert.Equal("(((\"H=1A\" \"0\" \"LINKED\") (\"H=1C\" \"0\" \"ELECTRICAL\") (\"H=99\" \"0\" \"ELECTRICAL\") (\"\" \"\" \"INVENTOR\")))",
                Run("(AEMtGetLinkStatus '((0 \"" + _sheet + "\")) '(((\"H=1A\" \"0\") (\"H=1C\" \"0\") (\"H=99\" \"0\") (\"\" \"\"))))"));

            // Wrong arguments: not a list, a handle that is no string, no preceding pre-replace.
            Assert.Equal("nil", Run("(AEMtGetLinkStatus \"1A\")"));
            Run("OPEN " + _sheet);
            // The argument 26 is an integer rather than a handle string. The post-replace after it
            // fails because no pre-replace has succeeded.
            Assert.Equal("nil", Run("(AEMtPreReplaceComponent 26)"));
            Assert.Equal("nil", Run("(AEMtPostReplaceComponent \"1A\")"));
            // Without a component accept under way there is nothing to update or hand on.
            Assert.Equal("nil", Run("(AEMtUpdateComponent)"));
            Assert.Equal("nil", Run("(AEGetAcceptSingleCompDiffsData)"));
            Assert.Equal("nil", Run("(AEClearAcceptSingleCompDiffsData)"));
            Assert.Equal("nil", Run("(AEOnParentAcceptCompleted)"));
        }

        [Fact]
        public void ReplacedSymbolKeepsTheLinkOfTheOneItReplaces()
        {
            EnterAndRefresh();
            Run("OPEN " + _sheet);
            // Pre-replace on the open drawing records the link held by handle 1A before the symbol
            // changes.
            Assert.Equal("T", Run("(AEMtPreReplaceComponent \"1A\")"));
            // The symbol is replaced: the project database names K1 by the new symbol's handle.
            AccessDatabase database = AccessDatabase.Open(Path.Combine(_folder, "Job1.mdb"));
            // Row 0 of COMP is K1's schematic parent, and its pins move with it to handle 1E.
            database.Data.Tables["COMP"].Rows[0]["HDL"] = "1E";
            foreach (DataRow pin in database.Data.Tables["PINS"].Select("COMPHDL = '1A'"))
                pin["COMPHDL"] = "1E";
            database.Save();
            // Post-replace carries the recorded link over to 1E, so in the status below 1A is no
            // longer linked.
            Assert.Equal("T", Run("(AEMtPostReplaceComponent \"1E\")"));
            Assert.Equal("(((\"H=1E\" \"0\" \"LINKED\") (\"H=1A\" \"0\" \"ELECTRICAL\")))",
                Run("(AEMtGetLinkStatus '((0 \"" + _sheet + "\")) '(((\"H=1E\" \"0\") (\"H=1A\" \"0\"))))"));
        }

        [Fact]
        public void LinkIsUnlinkedLinkedRelinkedAndCreatedAsTheLinkDataSays()
        {
            EnterAndRefresh();
            Autodesk.Electrical.Project.Project project = Autodesk.Electrical.Project.ProjectManager.GetInstance().GetActiveProject();
            string aepx = Path.ChangeExtension(_project, ".aepx");

            // Unlinking blanks EmxFilePath in the .aepx and the LogicalProject attribute in the
            // link file.
            Assert.Equal(ClientApp.ErrorCode.OK, ClientApp.UnlinkMtProject("Link1", _folder, project));
            Assert.Contains("EmxFilePath=" + Environment.NewLine, File.ReadAllText(aepx));
            Assert.Equal("", (string)XDocument.Load(_linkFile).Root.Attribute("LogicalProject"));
            // The link file is no longer linked to the project: a relink by its GUID is refused, a link is taken.
            Assert.Equal(ClientApp.ErrorCode.FailToRelinkMechatronicsProject, ClientApp.RelinkMtProject(_linkFile, project));
            Assert.Equal(ClientApp.ErrorCode.OK, ClientApp.LinkMtProject("Link1", _folder, project));
            string guid = (string)XDocument.Load(_linkFile).Root.Attribute("Guid");
            Assert.Contains("EmxGUID=" + guid, File.ReadAllText(aepx));
            // Linking the same file a second time is refused as already linked, while a relink by
            // its path now succeeds.
            Assert.Equal(ClientApp.ErrorCode.FailToLinkMechatronicsProject_FileAlreadyLinked, ClientApp.LinkMtProject("Link1", _folder, project));
            Assert.Equal(ClientApp.ErrorCode.OK, ClientApp.RelinkMtProject(_linkFile, project));

            // Three cases are each refused with a code of their own: a name with a path separator,
            // a folder that doesn't exist, and a name whose .emx already exists.
            Assert.Equal(ClientApp.ErrorCode.InvalidFileName, ClientApp.CreateMtProject("Link/2", _folder, project));
            Assert.Equal(ClientApp.ErrorCode.InvalidFolderName, ClientApp.CreateMtProject("Link2", Path.Combine(_folder, "none"), project));
            Assert.Equal(ClientApp.ErrorCode.FailToCreateMechatronicsProjectLink, ClientApp.CreateMtProject("Link1", _folder, project));
            Assert.Equal(ClientApp.ErrorCode.OK, ClientApp.CreateMtProject("Link2", _folder, project));
            XElement created = XDocument.Load(Path.Combine(_folder, "Link2.emx")).Root;
            Assert.Equal(_project, (string)created.Attribute("LogicalProject"));
            Assert.Contains("EmxFilePath=" + Path.Combine(_folder, "Link2"), File.ReadAllText(aepx));
            Assert.Contains("EmxGUID=" + (string)created.Attribute("Guid"), File.ReadAllText(aepx));
        }

        [Fact]
        public void CompareRunsTheUpdateInTheForegroundAndTheBackgroundAndFindsTheSameData()
        {
            EnterAndRefresh();
            // The compare command writes one store snapshot per mode into the temp folder, named
            // after the link. Old copies are deleted first, so the wait below sees only this run's
            // files.
            string foreground = Path.Combine(Path.GetTempPath(), "Foreground_Link1.store.xml");
            string background = Path.Combine(Path.GetTempPath(), "Background_Link1.store.xml");
            File.Delete(foreground);
            File.Delete(background);
            string printed = Run("AEEMXDATAUPDATECOMPARE");
            Assert.Contains("Foreground Update is DONE.", printed);
            // Waits up to ten seconds for the background snapshot, then 500 ms more so it is fully
            // written before both are read.
            for (int wait = 0; wait < 100 && !File.Exists(background); wait++)
                System.Threading.Thread.Sleep(100);
            System.Threading.Thread.Sleep(500);
            Assert.Equal(File.ReadAllText(foreground), File.ReadAllText(background));
            // The wire must appear in the snapshot, so that the equality above is not just between
            // two empty stores.
            Assert.Contains("<Wire Number=\"100\"", File.ReadAllText(background));
        }

        [Fact]
        public void InsertFromTheCatalogBrowserMakesItsRunnerForThePeerAndStopsAtWpf()
        {
            EnterAndRefresh();
            Run("OPEN " + _sheet);
            Component motor = Active.CurrentDesign.PeerComponents.Single(c => c.Name == "M1");
            // The palette's insert makes the runner for the peer; its catalog browser is WPF.
            Autodesk.Electrical.Project.NavManager palette = ClientGlobalData.GetInstance().ClientNavMgr;
            Assert.ThrowsAny<Exception>(() => palette.raise_OnLocationPaletteInsertFromCB(null, new Autodesk.Electrical.Project.ComponentEventArgsWrapper(
                new Autodesk.Mechatronics.CommonCtrls.ComponentEventArgs(UIntPtr.Zero, motor.Id.PeerId))));
            // The runner sits in a private static field of ClientApp. Its private fields give the
            // peer it serves and the browser dialog whose completion delegate targets it.
            object runner = typeof(ClientApp).GetField("_insertFromCBRunner", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            Assert.Same(motor, runner.GetType().GetField("m_peerComp", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(runner));
            object browser = runner.GetType().GetField("m_emxDlg", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(runner);
            var inserted = (Delegate)browser.GetType().GetField("OnInsertionComplete", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(browser);
            Assert.Same(runner, inserted.Target);
            // The browser closes having inserted M1's symbol (handle 1C, a block reference of a schematic
            // parent): the runner's handler and the command it queues show task dialogs whose signature
            // names a WPF window, so Mono compiles neither and the link is not made.
            Autodesk.AutoCAD.DatabaseServices.Database drawing = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            Exception stopped = Record.Exception(() => inserted.DynamicInvoke(new System.Collections.ObjectModel.Collection<Autodesk.AutoCAD.DatabaseServices.ObjectId> {
                drawing.GetObjectId(false, new Autodesk.AutoCAD.DatabaseServices.Handle(0x1C), 0) }));
            // DynamicInvoke may wrap the exception, so either the exception itself or its inner
            // exception must be the TypeLoadException.
            Assert.IsType<TypeLoadException>(stopped as TypeLoadException ?? stopped.InnerException);
            // The queued continue command reports the same failure at the prompt, and M1 stays
            // unlinked.
            Assert.Contains("TypeLoadException", Run("AEMTCONTINUECBINSERT"));
            Assert.False(motor.Id.IsLinked);
        }

        [Fact]
        public void InTheBackgroundModeAnUpdateAskedWhileAnotherRunsCancelsTheRunningOne()
        {
            Run("(setvar \"*AELOCATIONVIEW\" 1)");
            Run("(setvar \"AEEMXDATAUPDATEMODE\" 1)");
            // The register of open project data, which the background refresh takes to read its copy
            // of the project database, is held: the refresh can't end before the sync is asked.
            object register = typeof(Autodesk.Electrical.Data.ProjectDataManager).GetField("_open", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            // Saved so that the finally block can restore the console after output is redirected
            // to reported.
            TextWriter console = Console.Out;
            // The background thread writes into this while the test reads it, hence the locking
            // writer.
            var reported = new SharedWriter();
            // Receives the refresh's end status from another thread, and lets the test wait on it
            // with a timeout.
            var ended = new System.Collections.Concurrent.BlockingCollection<EMXCommandReturnStatus>();
            string asked;
            EMXCommandReturnStatus status;
            try
            {
                // While this lock is held, the background refresh can't read its database copy, so
                // it is still running when the sync is asked.
                lock (register)
                {
                    // In background mode the refresh prints nothing at once; it waits first in the
                    // manager's private CommandQueue.
                    Assert.Equal("", Run("AEMTRELOAD"));
                    var queue = (System.Collections.IList)typeof(EMXDataCmdManager).GetField("CommandQueue", BindingFlags.Instance | BindingFlags.NonPublic)
                        .GetValue(EMXDataCmdManager.GetInstance());
                    var refresh = (EMXDataUpdateCommand)queue[0];
                    Assert.Equal(EMXDataUpdateCommandType.LOCALREFRESH, refresh.CommandType);
                    // The end callback is hooked before the lock is released, so the refresh can't
                    // end unobserved.
                    refresh.CommandEndCallback = ended.Add;
                    // What the background prints from now on goes to reported.
                    Console.SetOut(reported);
                    asked = Run("AEMTSYNC");
                }
                // Leaving the lock lets the refresh end. The test waits up to ten seconds for its
                // status, then up to ten more for the sync's report.
                Assert.True(ended.TryTake(out status, 10000));
                for (int wait = 0; wait < 100 && !reported.ToString().Contains("SHARESYNC"); wait++)
                    System.Threading.Thread.Sleep(100);
            }
            finally
            {
                Console.SetOut(console);
                Run("(setvar \"AEEMXDATAUPDATEMODE\" 0)");
            }
            // The refresh ended once, as cancelled, with its report and end callback; the sync ran after it.
            Assert.Equal(EMXCommandReturnStatus.Cancel, status);
            Assert.Empty(ended);
            Assert.Equal("LOCALREFRESH: Cancel\nSHARESYNC: Successful", (asked + "\n" + reported).Trim());
            Assert.Equal(3, Active.CurrentDesign.LocalComponents.Count());
        }

        /// <summary>Text printed from any thread, read whole while another may print.</summary>
        private sealed class SharedWriter : StringWriter
        {
            public override void Write(string value)
            {
                // Locks on the writer itself, so ToString never reads while another thread is
                // appending.
                lock (this)
                    base.Write(value);
            }

            public override string ToString()
            {
                lock (this)
                    return base.ToString();
            }
        }

        [Fact]
        public void LinkSetupStopsAtItsWindowsAndInsertWithoutBrowserDoesNothing()
        {
            // Link setup opens a WPF window, so the printed error names PresentationFramework.
            // With no browser ever shown, the continue-insert command prints nothing.
            Assert.Contains("PresentationFramework", Run("AEINVLINKSETUP"));
            Assert.Equal("", Run("AEMTCONTINUECBINSERT"));
        }
    }
}
