namespace Autodesk.Ace.AceMigrationUtil.Report
{
    // Named in the processes' usings; none of its types is used.
}
