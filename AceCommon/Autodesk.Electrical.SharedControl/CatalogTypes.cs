namespace Autodesk.Electrical.SharedControl
{
    /// <summary>What the catalog control is opened for.</summary>
    public enum Mode
    {
        /// <summary>Browsing the catalog and choosing a row.</summary>
        Browser
    }

    /// <summary>The window that holds a catalog control.</summary>
    public interface ICatalogControlHost
    {
        /// <summary>Closes the window: cancelled, or with the selected row chosen.</summary>
        void CloseWindow(bool bCancel);

        void UpdateTitle(bool bEditMode);
    }

    /// <summary>A catalog row chosen in the catalog control.</summary>
    public class RowInfo
    {
        public string TableName { get; set; }
        public string Manufacturer { get; set; }
        public string CatalogNumber { get; set; }
        public string AssemblyCode { get; set; }
    }
}
