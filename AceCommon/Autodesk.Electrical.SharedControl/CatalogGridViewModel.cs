namespace Autodesk.Electrical.SharedControl
{
    /// <summary>The state of the catalog grid that all catalog controls share.</summary>
    public class CatalogGridViewModel
    {
        private static CatalogGridViewModel s_instance;

        private CatalogGridViewModel()
        {
        }

        /// <summary>The shared state; made when asked to create it, else null until then.</summary>
        public static CatalogGridViewModel GetInstance(bool create)
        {
            if (s_instance == null && create)
                s_instance = new CatalogGridViewModel();
            return s_instance;
        }

        /// <summary>True once the grid holds the rows of the last search.</summary>
        public bool CachingComplete { get; set; }

        /// <summary>True while the catalog rows are edited rather than chosen.</summary>
        public bool EditMode { get; set; }

        /// <summary>True while only the favorite rows are shown.</summary>
        public bool FavoriteMode { get; set; }
    }
}
