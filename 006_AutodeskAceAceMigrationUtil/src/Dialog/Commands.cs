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
        /// report, which is kept as acemigration.log.
        /// </summary>
        [CommandMethod("ACEMIGRATION")]
        public void AceMigration()
        {
            MigrationSettings.Instance.InitializeSettings(null, ProductInfo.InstalledProducts.Length == 0);
            try
            {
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
