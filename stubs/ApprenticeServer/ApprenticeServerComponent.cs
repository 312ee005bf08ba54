// Stand-in for the 3-D modeller's apprentice server (Inventor.ApprenticeServerComponent of its
// interop library). The modeller is not installed here, so no server process ever registers one;
// the class lets the importer's code that would talk to it be built.
namespace Inventor
{
    public class ApprenticeServerComponent
    {
        /// <summary>Closes the documents the server holds open; it holds none.</summary>
        public void Close()
        {
        }
    }
}
