using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.Electrical.Drawing
{
    /// <summary>Records the objects added to or changed in a drawing while it is monitored.</summary>
    public class DatabaseMonitor
    {
        private readonly List<ObjectId> _dirty = new List<ObjectId>();
        private Autodesk.AutoCAD.DatabaseServices.Database _database;

        /// <summary>The objects added or changed since monitoring began or was last cleared, each once.</summary>
        public IEnumerable<ObjectId> DirtyEntitIds
        {
            get { return _dirty; }
        }

        public void BeginMonitoring(Autodesk.AutoCAD.DatabaseServices.Database database)
        {
            EndMonitoring();
            _database = database;
            _database.ObjectAppended += OnObjectChanged;
            _database.ObjectModified += OnObjectChanged;
        }

        public void EndMonitoring()
        {
            if (_database == null)
                return;
            _database.ObjectAppended -= OnObjectChanged;
            _database.ObjectModified -= OnObjectChanged;
            _database = null;
        }

        public void ClearEntities()
        {
            _dirty.Clear();
        }

        private void OnObjectChanged(object sender, ObjectEventArgs e)
        {
            if (!_dirty.Contains(e.DBObjectId))
                _dirty.Add(e.DBObjectId);
        }
    }
}
