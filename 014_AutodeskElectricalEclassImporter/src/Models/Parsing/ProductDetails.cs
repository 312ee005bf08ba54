/*
 * Product details read from the description, PID and manufacturer children of PRODUCT_DETAILS.
 */
using Autodesk.Electrical.Eclass.Importer.Models.Parsing.Converters;
using Autodesk.Electrical.Eclass.Importer.Utils.Attributes;

namespace Autodesk.Electrical.Eclass.Importer.Models.Parsing
{
    internal class ProductDetails : BMEcatEntityBase
    {
        [BMEcatEntity("DESCRIPTION_SHORT")]
        public string DescriptionShort { get; protected set; }

        [BMEcatEntity("DESCRIPTION_LONG")]
        public string DescriptionLong { get; protected set; }

        [BMEcatEntity("INTERNATIONAL_PID")]
        public string InternationalPID { get; protected set; }

        [BMEcatEntity("MANUFACTURER_PID")]
        public string ManufacturerPID { get; protected set; }

        /// <summary>
        /// ManufacturerMappingConverter normalizes this name and maps it to a database name before
        /// upper-casing, and it receives null as the product here.
        /// </summary>
        [BMEcatEntity("MANUFACTURER_NAME", typeof(ManufacturerMappingConverter))]
        public string ManufacturerName { get; protected set; }

        /// <summary>
        /// Falls back to the long description only when the short one is null.
        /// </summary>
        public override string ToString() => $"Description: {DescriptionShort ?? DescriptionLong}\n" +
            $"InternationPID: {InternationalPID}\n" +
            $"Product Number: {ManufacturerPID}\n" +
            $"Manufacturer Name: {ManufacturerName}";
    }
}
