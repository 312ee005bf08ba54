using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Electrical.Drawing;
using Autodesk.Electrical.SharedControl;

namespace Autodesk.Electrical.AceCatalogBrowser
{
    /// <summary>
    /// The catalog browser (WindowedHost) opened on the values of a component of the mechanical
    /// side, from which the user inserts the electrical symbol for it. When the browser closes,
    /// the objects that were added to the active drawing meanwhile are handed to
    /// OnInsertionComplete.
    /// </summary>
    public class ElectroMechanicalDlg
    {
        public delegate void ElectroMechanicalEventhandler(Collection<ObjectId> insertedSymbolIds);

        public event ElectroMechanicalEventhandler OnInsertionComplete;

        private readonly CatLkupData _catalogData;

        public ElectroMechanicalDlg(CatLkupData catalogData)
        {
            _catalogData = catalogData;
        }

        public bool? ShowDialog()
        {
            var browser = new WindowedHost(Mode.Browser);
            if (!browser.SetCatalogData(_catalogData))
                return false;
            Autodesk.AutoCAD.DatabaseServices.Database drawing = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            var monitor = new DatabaseMonitor();
            monitor.BeginMonitoring(drawing);
            bool? result;
            try
            {
                result = browser.ShowDialog();
            }
            finally
            {
                monitor.EndMonitoring();
            }
            OnInsertionComplete?.Invoke(new Collection<ObjectId>(monitor.DirtyEntitIds.ToList()));
            return result;
        }
    }
}
