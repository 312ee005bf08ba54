namespace Autodesk.Electrical.Database
{
    /// <summary>The product's databases, as named to the user when one can't be reached.</summary>
    public enum AceDbType
    {
        AceCatalog
    }
}
