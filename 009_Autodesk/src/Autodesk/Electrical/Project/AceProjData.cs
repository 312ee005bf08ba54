/*
 * Wraps native project data from Module1: the constructor creates it, and GetData and SetData read
 * and write its strings by type.
 */
namespace Autodesk.Electrical.Project
{
    public partial class AceProjData
    {
        /// <summary>New link data, its four strings empty.</summary>
        public unsafe AceProjData()
        {
            m_pAepxProjData = Module1.createProjectData();
        }

        public unsafe string GetData(ProjDataType type)
        {
            string value = Module1.getProjectData(m_pAepxProjData, (int)type);
            // Keeps this wrapper from being collected before the native read on its pointer has
            // returned.
            System.GC.KeepAlive(this);
            return value;
        }

        public unsafe void SetData(ProjDataType type, string value)
        {
            Module1.setProjectData(m_pAepxProjData, (int)type, value);
            System.GC.KeepAlive(this);
        }
    }
}
