/*
 * Runs the importer's validation and import steps directly on packages built by EclassPackage,
 * after starting the host and laying fresh catalog and footprint databases. Validate loads the
 * mapping files, pre-validates the folder's drawings and validates one BMEcat file, and it fails
 * the test if that file-level check fails. ImportObjects turns each product whose component
 * validated as Correct into an entity, pairing products with components by supplier PID. Tests
 * pass those objects to the catalog and footprint transactions, then read back the databases, the
 * drawing library and the report. The preprocessor tests point the registry at the test folder for
 * the host location and convert drawings written here.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AccessEngine;
using Autodesk.Electrical.Eclass.Common;
using Autodesk.Electrical.Eclass.Common.Enums;
using Autodesk.Electrical.Eclass.Importer;
using Autodesk.Electrical.Eclass.Importer.Components;
using Autodesk.Electrical.Eclass.Importer.Models;
using Autodesk.Electrical.Eclass.Importer.Models.Preprocessor;
using Autodesk.Electrical.Eclass.Importer.Utils;
using Autodesk.Electrical.Eclass.Importer.Utils.Creators;
using Autodesk.Electrical.Eclass.Importer.Utils.Helpers;
using Microsoft.Win32;
using Xunit;

namespace Electrical.Tests
{
    /// <summary>
    /// The ECLASS importer (014) on packages that the tests lay out, with the host loaded. Its
    /// StartImport names WPF's MessageBoxButton, which Mono can't load, so the import runs here
    /// from the arguments that ImporterCommands makes for the window through the steps that
    /// StartImport joins: the validated components, their entities and the catalog and footprint
    /// transactions.
    /// </summary>
    public class EclassImporterTests
    {
        public EclassImporterTests()
        {
            // An empty command starts the host, so the importer is loaded with the
            // registry-defined folders in place before the databases are recreated.
            HostSession.Run("");
            // The databases are recreated and any mapping folder is deleted, so each test starts
            // with an empty CB table and default mappings.
            EclassPackage.NewDatabases();
        }

        private static EclassFileInfo Validate(string folder, bool isInventorInstalled = true, string name = "products.xml")
        {
            // Mapping files must be loaded before validation, and loading them also reads a
            // CategoryMap.xml placed in the documents folder.
            EclassImporter.InitializeMappingFiles();
            var file = new EclassFileInfo(Path.Combine(folder, name));
            // The drawing cache built from the folder feeds the XML validation that follows.
            var cache = ImportValidation.PreValidateDWGFiles(folder, null);
            // The file-level result stays true even when a single product such as P2 is Incorrect.
            // Per-product outcomes are kept on the components.
            Assert.True(ImportValidation.ValidateXMLData(file, CancellationToken.None, isInventorInstalled, cache));
            return file;
        }

        /// <summary>What StartImport imports: the Correct components' products, as entities.</summary>
        private static List<ImportObject> ImportObjects(EclassFileInfo file)
        {
            // First throws if a product has no component with its PID. Components that are not
            // Correct are filtered out, so P2 never reaches the importer.
            return BMEcatParser.Parse(file.FilePath)
                .Select(p => (product: p, component: file.Components.First(c => c.UniquePIDNumber == p.SupplierPID)))
                .Where(x => x.component.Status == ValidationStatus.Correct)
                .Select(x => new ImportObject(ACADeEntityCreator.CreateEntity(x.product, x.component.Category, x.component.PartFilePath), x.component))
                .ToList();
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void PackageIsValidatedAndImportedIntoTheCatalogFootprintsAndPanelLibrary(bool zipped)
        {
            string package = EclassPackage.Lay(zipped);
            // For the zipped case this returns the folder to import from, not the zip path itself.
            string folder = new EclassPreprocessor().ProcessEclassPackagePath(package);

            var cancel = new CancellationTokenSource();
            string reportPath = ImporterCommands.GetImportReportPath(folder);
            EclassImportArgs args;
            using (var writer = new ReportWriter(reportPath))
                args = ImporterCommands.GetImportArgs(new[] { Validate(folder) }, cancel.Token, () => { }, writer).Single();
            EclassFileInfo file = args.File;
            List<ImportObject> objects = ImportObjects(file);
            Assert.True(EclassImporter.ImportEclassProductsWithTransaction(objects, CancellationToken.None));
            Assert.True(EclassImporter.ImportFootprintsWithTransaction(objects, CancellationToken.None));

            ComponentInfo p1 = file.Components.Single(c => c.UniquePIDNumber == "P1");
            Assert.Equal(ValidationStatus.Correct, p1.Status);
            Assert.Equal("CB", p1.Category);
            Assert.Equal(ValidationStatus.Correct, p1.FootprintMmValidationStatus);
            DataRow row = AccessDatabase.Open(EclassPackage.CatalogDb).Data.Tables["CB"].Rows.Cast<DataRow>().Single();
            // Values arrive as mapped: "Acme Corp" becomes ACME, the description is upper-cased,
            // the rating also feeds TEXTVALUE, and SYMBOL3D holds the part file name.
            Assert.Equal(new object[] { "MCB-16", "ACME", "BREAKER 16 A", "16 A", "RATING1=16A", "P1.ipt" },
                new[] { "CATALOG", "MANUFACTURER", "DESCRIPTION", "RATING", "TEXTVALUE", "SYMBOL3D" }.Select(c => row[c]));
            // Footprint rows go into a table named after the manufacturer, and BLKNAM is
            // manufacturer/category folder/PID.
            DataRow footprint = AccessDatabase.Open(EclassPackage.FootprintDb).Data.Tables["ACME"].Rows.Cast<DataRow>().Single();
            Assert.Equal("ACME/Circuit Breakers/P1", footprint["BLKNAM"]);
            Assert.Equal("MCB-16", footprint["CATALOG"]);
            // The metric library copy holds the 2-inch edge as 2 × 25.4 = 50.8.
            Assert.Contains("50.8,0", File.ReadAllText(Path.Combine(EclassPackage.Libs, "panel_mm", "ACME", "Circuit Breakers", "P1.dwg")));
            Assert.True(File.Exists(Path.Combine(EclassPackage.Libs, "panel", "ACME", "Circuit Breakers", "P1.dwg")));
            Assert.Equal(Path.Combine(folder, "Import Reports"), Path.GetDirectoryName(args.ReportWriter.FilePath));
            // The report lies in an Import Reports subfolder of the package folder, and its name
            // starts with that folder's name and an underscore.
            Assert.StartsWith(Path.GetFileName(folder) + "_", Path.GetFileName(reportPath));
            Assert.True(File.Exists(reportPath));
            cancel.Cancel();
            // The args carry the token of the source passed in, so cancelling the source shows
            // through args.
            Assert.True(args.CancellationToken.IsCancellationRequested);
        }

        [Fact]
        public void FileWithoutACorrectComponentIsNotImported()
        {
            string folder = EclassPackage.Lay(false);
            // p2.xml holds only P2, which lacks a manufacturer, so none of its components
            // validates as Correct.
            File.WriteAllText(Path.Combine(folder, "p2.xml"), EclassPackage.BMEcat(EclassPackage.Product("P2", "Breaker 32 A", EclassPackage.Feature("AAO676", "MCB-32"))));
            var files = new[] { Validate(folder), Validate(folder, name: "p2.xml") };

            // A null report writer is accepted here, and the file without a Correct component gets
            // no args at all.
            Assert.Equal(new[] { files[0] }, ImporterCommands.GetImportArgs(files, CancellationToken.None, () => { }, null).Select(a => a.File));
        }

        [Fact]
        public void WithoutThe3DModellerNoPartFileIsTaken()
        {
            // With isInventorInstalled false the component still validates as Correct, but no part
            // file path is taken.
            ComponentInfo p1 = Validate(EclassPackage.Lay(false), false).Components.Single(c => c.UniquePIDNumber == "P1");

            Assert.Equal(ValidationStatus.Correct, p1.Status);
            Assert.Null(p1.PartFilePath);
        }

        [Fact]
        public void ProductWithoutAMandatoryPropertyIsReportedAndNotImported()
        {
            EclassFileInfo file = Validate(EclassPackage.Lay(false));

            ComponentInfo p2 = file.Components.Single(c => c.UniquePIDNumber == "P2");
            Assert.Equal(ValidationStatus.Incorrect, p2.Status);
            Assert.Contains("MANUFACTURER", p2.Errors);
            // Products that are not Correct are left out of the entities, so MCB-32 never reaches
            // the catalog.
            Assert.DoesNotContain(ImportObjects(file), o => o.Entity.Catalog == "MCB-32");
        }

        [Fact]
        public void ImportOfARepeatedProductUpdatesItsRow()
        {
            EclassFileInfo file = Validate(EclassPackage.Lay(false));
            Assert.True(EclassImporter.ImportEclassProductsWithTransaction(ImportObjects(file), CancellationToken.None));
            // Importing the same products twice must update the existing CB row rather than add a
            // second one.
            Assert.True(EclassImporter.ImportEclassProductsWithTransaction(ImportObjects(file), CancellationToken.None));

            Assert.Single(AccessDatabase.Open(EclassPackage.CatalogDb).Data.Tables["CB"].Rows);
            // Validating again warns about the row that is already stored, naming it by CATALOG
            // and MANUFACTURER.
            Assert.Contains("CATALOG='MCB-16', MANUFACTURER='ACME'", Validate(Path.GetDirectoryName(file.FilePath)).Components.Single(c => c.UniquePIDNumber == "P1").Warnings);
        }

        [Fact]
        public void InvalidCategoryMapIsRefusedWithItsMessage()
        {
            string mappings = Path.Combine(EclassPackage.Documents, "Eclass");
            Directory.CreateDirectory(mappings);
            // CategoryDescription is left empty, and loading the maps rejects it.
            File.WriteAllText(Path.Combine(mappings, "CategoryMap.xml"),
                "<CategoryMap><Category CategoryName=\"CB\" CategoryDescription=\"\" EclassIdentifiers=\"27141901\" /></CategoryMap>");

            var error = Assert.Throws<EclassImportException>(() => EclassImporter.InitializeMappingFiles());

            Assert.Equal(ImportErrorCode.CategoryMapInvalid, error.ErrorCode);
            Assert.Contains("CategoryMap.xml", error.Message);
            Assert.Contains("CategoryDescription", error.Message);
            // The manufacturer mapping file is written even though the category map is refused.
            Assert.True(File.Exists(Path.Combine(mappings, "ManufacturerMappingConfig.xml")));
        }

        [Fact]
        public void BackupsKeepThePreImportDatabaseAndRenewTheSessionCopy()
        {
            // The first call makes the pre-import backup and a session copy. The second call,
            // after the file changes, keeps the pre-import backup and renews only the session
            // copy.
            BackupHelper.CreateImportBackups(EclassPackage.CatalogDb, EclassPackage.FootprintDb);
            string before = File.ReadAllText(EclassPackage.CatalogDb);
            File.AppendAllText(EclassPackage.CatalogDb, " ");
            BackupHelper.CreateImportBackups(EclassPackage.CatalogDb, EclassPackage.FootprintDb);

            Assert.Equal(before, File.ReadAllText(EclassPackage.CatalogDb + ".eclass_pre.bak"));
            Assert.Equal(before + " ", File.ReadAllText(EclassPackage.CatalogDb + ".eclass_session.bak"));
            Assert.True(File.Exists(EclassPackage.FootprintDb + ".eclass_pre.bak"));
            // A database path that does not exist raises FileNotFoundException instead of
            // producing an empty backup.
            Assert.Throws<FileNotFoundException>(() => BackupHelper.CreatePreBackupIfMissing(EclassPackage.CatalogDb + ".missing"));
        }

        [Fact]
        public async Task InchFootprintGetsItsMetricCopyFromTheHostConsoleProgram()
        {
            // The preprocessor finds the host's console program through this value, which points
            // at the test assembly folder.
            Registry.LocalMachine.CreateSubKey(@"Software\CadHost\R1").SetValue("AcadLocation", AppDomain.CurrentDomain.BaseDirectory);
            string folder = HostSession.NewFolder();
            // Besides the outline, the drawing has an unused layer, a block and an insert of that
            // block.
            File.WriteAllText(Path.Combine(folder, "P1.dwg"), EclassPackage.Drawing(2, 1, "LAYER UNUSED", "BLOCK B1", "INSERT 0 B1 1,1"));
            var preprocessor = new EclassPreprocessor();

            Assert.True(preprocessor.ValidateAutocadInstallation());
            Assert.True(await preprocessor.CreateMmDwgFromInchDwgAsync(folder));

            string inch = Path.Combine(folder, "P1-inch.dwg"), metric = Path.Combine(folder, "P1-mm.dwg");
            Assert.Contains("LINE 0 2,0 2,1", File.ReadAllLines(inch));
            // Both edges are scaled by 25.4: 2 becomes 50.8 and 1 becomes 25.4. The inch copy
            // keeps 2 and 1.
            Assert.Contains("LINE 0 50.8,0 50.8,25.4", File.ReadAllLines(metric));
            Assert.DoesNotContain("INSERT 0 B1 1,1", File.ReadAllLines(inch));
            // The insert is gone from the inch copy and the unused layer is gone from the metric
            // copy.
            Assert.DoesNotContain("LAYER UNUSED", File.ReadAllLines(metric));
            Assert.True(Autodesk.Electrical.Eclass.ValidationRealDWG.ValidateDWG.ValidateDWGfile(metric, true, out string errors), errors);
        }

        [Fact]
        public async Task WithoutOverwriteAStpFileWhoseDrawingsAreThereIsPassedOver()
        {
            Registry.LocalMachine.CreateSubKey(@"Software\CadHost\R1").SetValue("AcadLocation", AppDomain.CurrentDomain.BaseDirectory);
            string folder = HostSession.NewFolder();
            File.WriteAllText(Path.Combine(folder, "P1.stp"), "");
            File.WriteAllText(Path.Combine(folder, "P1.dwg"), EclassPackage.Drawing(2, 1));
            File.WriteAllText(Path.Combine(folder, "P1-mm.dwg"), EclassPackage.Drawing(50.8, 25.4));

            // With overwrite false and both P1.dwg and P1-mm.dwg already present, the empty stp
            // file is skipped, and the run still succeeds.
            Assert.True(await new EclassPreprocessor().ProcessStpFilesAsync(folder, CancellationToken.None, false, new SynchronizationContext()));
        }

        [Fact]
        public async Task PostProcessingMakesFootprintsUnitlessAndPurgesThem()
        {
            Registry.LocalMachine.CreateSubKey(@"Software\CadHost\R1").SetValue("AcadLocation", AppDomain.CurrentDomain.BaseDirectory);
            string drawing = Path.Combine(HostSession.NewFolder(), "P1-mm.dwg");
            // Inch units and an extra layer would each fail the footprint checks, as
            // EclassValidationTests shows.
            File.WriteAllText(drawing, EclassPackage.Drawing(50.8, 25.4, "$INSUNITS 4", "LAYER UNUSED"));

            Assert.True(await new EclassPreprocessor().PostProcessDwgFilesAsync(Path.GetDirectoryName(drawing)));

            // Passing validation shows that post-processing reset the units and purged the unused
            // layer.
            Assert.True(Autodesk.Electrical.Eclass.ValidationRealDWG.ValidateDWG.ValidateDWGfile(drawing, true, out string errors), errors);
        }
    }
}
