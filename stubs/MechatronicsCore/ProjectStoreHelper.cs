// Stand-in for the electromechanical core library: the helper that opens the active electrical
// project's data (its project database, through Autodesk.Electrical.Data) for a lookup, with the
// catalog databases that give the components' categories.
using System;
using Autodesk.Electrical.Data;

namespace Autodesk.Mechatronics.Core
{
    public sealed class ProjectStoreHelper : IDisposable
    {
        private ProjectStoreHelper(IProjectDataAPI store)
        {
            ProjectStore = store;
        }

        /// <summary>The active project's data; null when it has no project database.</summary>
        public IProjectDataAPI ProjectStore { get; private set; }

        /// <summary>Opens the active project's database (see AceMgdUtils.ProjectUtil.GetActiveProjectDbFileName).</summary>
        public static ProjectStoreHelper CreateInstance(string catalogDbPath, string altCatalogDbPath)
        {
            IProjectDataAPI store = ProjectDataManager.CreateFromMdb(AceMgdUtils.ProjectUtil.GetActiveProjectDbFileName());
            if (store != null)
                store.initCategoryEvaluator(catalogDbPath, altCatalogDbPath);
            return new ProjectStoreHelper(store);
        }

        public void Dispose()
        {
            if (ProjectStore != null)
                ProjectDataManager.Remove(ProjectStore);
            ProjectStore = null;
        }
    }
}
