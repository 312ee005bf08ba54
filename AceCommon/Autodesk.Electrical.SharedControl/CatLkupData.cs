namespace Autodesk.Electrical.SharedControl
{
    /// <summary>What a catalog lookup starts from: the table to search and the values of the component in hand.</summary>
    public class CatLkupData
    {
        /// <summary>The catalog table (category) to search.</summary>
        public string TableName;
        public string FamilyName;
        public string Mfg;
        public string CatalogNum;
        public string AssemblyCode;
        public string Installation;
        public string Location;
        public string Description1;
        public string Description2;
        public string Description3;
        /// <summary>The descriptions as KEY=value; pairs.</summary>
        public string TextVal;
        public bool IsTRMS;
        public bool IsCable;
    }
}
