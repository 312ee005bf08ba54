// Stand-in for the product's native drawing preprocessor (AceEclassPreprocessMgd): it makes a
// footprint drawing of a drawing converted from a 3-D model. Here the footprint keeps the
// drawing's entities on layer 0 and drops its other layers and blocks, and is saved over it.
using System.IO;
using Autodesk.AutoCAD.DatabaseServices;

namespace AceEclassPreprocessMgd
{
    public static class AceEclassPreprocessor
    {
        /// <summary>Processes the drawing in place; false when it is missing.</summary>
        public static bool ProcessDwg(string dwgFilePath)
        {
            if (!File.Exists(dwgFilePath))
                return false;
            using (var db = new Database(false, true))
            {
                db.ReadDwgFile(dwgFilePath, FileShare.Read, true, string.Empty);
                var footprint = new Database(false, true);
                using (Transaction tr = footprint.TransactionManager.StartTransaction())
                {
                    var blocks = (BlockTable)tr.GetObject(footprint.BlockTableId, OpenMode.ForRead);
                    var modelSpace = (BlockTableRecord)tr.GetObject(blocks[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                    foreach (Entity entity in db.Entities)
                    {
                        entity.Layer = "0";
                        modelSpace.AppendEntity(entity);
                    }
                    tr.Commit();
                }
                footprint.Insbase = db.Insbase;
                footprint.SaveAs(dwgFilePath, DwgVersion.Current);
            }
            return true;
        }
    }
}
