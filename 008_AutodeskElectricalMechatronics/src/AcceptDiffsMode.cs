/*
 * Two accept modes; Schematic aliases Bulk and Report aliases Single by sharing their values.
 */
namespace Autodesk.Electrical.Mechatronics
{
    internal enum AcceptDiffsMode
    {
        Single,
        Bulk,
        Schematic = Bulk,
        Report = Single
    }
}
