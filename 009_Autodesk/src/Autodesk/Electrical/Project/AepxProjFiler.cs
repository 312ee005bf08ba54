namespace Autodesk.Electrical.Project
{
    public partial class AepxProjFiler
    {
        /// <summary>A filer of the project link data file at the path.</summary>
        public unsafe AepxProjFiler(string fileName)
        {
            m_pAepxFiler = Module1.createAepxFiler(fileName);
        }

        /// <summary>Releases the native filer; a second call releases nothing.</summary>
        private unsafe void ReleaseNativeFiler()
        {
            if (m_pAepxFiler != null)
            {
                Module1.deleteAepxFiler(m_pAepxFiler);
                m_pAepxFiler = null;
            }
        }
    }
}
