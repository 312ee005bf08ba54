namespace Autodesk.Electrical.Database
{
    /// <summary>Identifies a catalog row: manufacturer, catalog number and assembly code.</summary>
    public class CatalogItemID
    {
        public CatalogItemID()
        {
        }

        public CatalogItemID(string manufacturer, string catalogNumber, string assemblyCode)
        {
            Manufacturer = manufacturer;
            CatalogNumber = catalogNumber;
            AssemblyCode = assemblyCode;
        }

        public string Manufacturer { get; set; }
        public string CatalogNumber { get; set; }
        public string AssemblyCode { get; set; }

        /// <summary>A row is found by its manufacturer and catalog number; both must be given.</summary>
        public bool IsValid
        {
            get { return !string.IsNullOrEmpty(Manufacturer) && !string.IsNullOrEmpty(CatalogNumber); }
        }
    }

    /// <summary>Identifies a footprint row: catalog number and assembly code.</summary>
    public class FootprintItemID
    {
        public FootprintItemID(string catalogNumber, string assemblyCode)
        {
            CatalogNumber = catalogNumber;
            AssemblyCode = assemblyCode;
        }

        public string CatalogNumber { get; set; }
        public string AssemblyCode { get; set; }

        public bool IsValid
        {
            get { return !string.IsNullOrEmpty(CatalogNumber); }
        }
    }
}
