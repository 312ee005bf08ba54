using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Autodesk.Ace.AceMigrationUtil.Process;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.Ace.AceMigrationUtil.Dialog
{
    public class Commands
    {
        /// <summary>
        /// Migrates the settings of an older release: the entries of the default settings (or of
        /// a loaded .migr file), then the review, the migration with its progress, and the
        /// report, which is kept as acemigration.log. When the older release's wd.env names
        /// customized folders, the user is told which entries move into them.
        /// </summary>
        [CommandMethod("ACEMIGRATION")]
        public void AceMigration()
        {
            MigrationSettings.Instance.InitializeSettings(null, ProductInfo.InstalledProducts.Length == 0);
            try
            {
                ProductPaths selected = ProductInfo.SelectedProductInfo;
                string wdEnv = selected == null ? null : Path.Combine(selected.aeDataFolder, "wd.env");
                if (Common.FileExisted(wdEnv))
                {
                    MigrationSettings.Instance.ResolvePathsBasedOnWdEnv(wdEnv);
                    string items = MigrationSettings.Instance.GetItemsWithEnvPath();
                    if (items.Length > 0)
                    {
                        TaskDlg.Show(null, "AceMigrationUtil.WdEnvCustomizedPaths", new Dictionary<string, string> { { "items", items } });
                        MigrationSettings.Instance.UpdateProcessWithWdEnvCustomizedPaths(false);
                    }
                }
                using (MigrationDlg migrationDlg = new MigrationDlg())
                    if (migrationDlg.ShowDialog() != DialogResult.OK)
                        return;
                using (ReviewDlg reviewDlg = new ReviewDlg())
                    if (reviewDlg.ShowDialog() != DialogResult.OK)
                        return;
                using (ProgressDlg progressDlg = new ProgressDlg())
                    progressDlg.ShowDialog();
                using (CompleteDlg completeDlg = new CompleteDlg())
                    completeDlg.ShowDialog();
            }
            finally
            {
                CategorySettings.UnInitialize();
            }
        }
    }
}
