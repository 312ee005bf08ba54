namespace Autodesk.Electrical.Database
{
    /// <summary>Makes the stores; the active ones follow the database files named last.</summary>
    public class CatalogStoreFactory
    {
        private ICatalogStore _activeCatStore;
        private IFootprintStore _activeFootprintStore;

        public static CatalogStoreFactory Instance { get; } = new CatalogStoreFactory();

        /// <summary>The catalog database file of ActiveCatStore.</summary>
        public string PrimaryDbConnString { get; set; }

        /// <summary>The footprint database file of ActiveFootprintStore.</summary>
        public string FootprintDbConnString { get; set; }

        /// <summary>The store of PrimaryDbConnString; null while none is named.</summary>
        public ICatalogStore ActiveCatStore
        {
            get
            {
                if (string.IsNullOrEmpty(PrimaryDbConnString))
                    return null;
                if (_activeCatStore == null || _activeCatStore.DbStore.ConnectionContext != PrimaryDbConnString)
                    _activeCatStore = CreateCatalogStore(PrimaryDbConnString);
                return _activeCatStore;
            }
        }

        /// <summary>The store of FootprintDbConnString; null while none is named.</summary>
        public IFootprintStore ActiveFootprintStore
        {
            get
            {
                if (string.IsNullOrEmpty(FootprintDbConnString))
                    return null;
                if (_activeFootprintStore == null || _activeFootprintStore.DbStore.ConnectionContext != FootprintDbConnString)
                    _activeFootprintStore = new FootprintStore(new DbStore(FootprintDbConnString));
                return _activeFootprintStore;
            }
        }

        /// <summary>A store of its own on the catalog database file; it connects when first used.</summary>
        public ICatalogStore CreateCatalogStore(string path)
        {
            return new CatalogStore(new DbStore(path));
        }
    }
}
