namespace Autodesk.Electrical.Mechatronics
{
    public partial class ClientApp
    {
        /// <summary>
        /// Brings the active project's from/to records up to date with its drawings, without UI,
        /// so that a background update starts from them rather than requesting a from/to update.
        /// </summary>
        static void ResetFromToRecords()
        {
            Autodesk.Electrical.Project.Project curProject = _globalData.GetClientActiveProject();
            if (null == curProject)
                return;
            string projectId = curProject.GetProjectID();
            if (!string.IsNullOrEmpty(projectId))
            {
                NativeMethods.PmFreshenProjectDb(projectId, true);
            }
        }
    }
}
