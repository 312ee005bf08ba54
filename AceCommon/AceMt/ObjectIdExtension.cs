using Autodesk.AutoCAD.DatabaseServices;

namespace AceMt
{
    public static class ObjectIdExtension
    {
        /// <summary>The product's kind of the drawing object (see AceMgdUtils.DwgUtil.GetAceObjectType).</summary>
        public static AceMgdUtils.EntityType GetAceObjectType(this ObjectId id)
        {
            return AceMgdUtils.DwgUtil.GetAceObjectType(id);
        }
    }
}
