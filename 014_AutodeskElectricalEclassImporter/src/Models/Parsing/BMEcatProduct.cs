/*
 * Product entity. SupplierPID is read as text, and PRODUCT_DETAILS and PRODUCT_FEATURES become
 * nested entities. The FeatureSystem initializer remains only if building that child throws.
 */
using Autodesk.Electrical.Eclass.Importer.Utils.Attributes;

namespace Autodesk.Electrical.Eclass.Importer.Models.Parsing
{
    internal class BMEcatProduct : BMEcatEntityBase
    {
        #region Properties

        [BMEcatEntity("SUPPLIER_PID")]
        public string SupplierPID { get; protected set; }

        [BMEcatEntity("PRODUCT_DETAILS")]
        public ProductDetails Details { get; protected set; }

        [BMEcatEntity("PRODUCT_FEATURES")]
        public ProductFeatureSystem FeatureSystem { get; protected set; } = new();

        #endregion Properties
    }
}
