namespace Autodesk.Mechatronics.CommonCtrls
{
    /// <summary>When the browser synchronizes: at intervals of some minutes, and after a save.</summary>
    internal class SyncSettings
    {
        public SyncSettings(bool isSyncAtIntervalsChecked, double syncTimeIntervalInMin, bool isSyncOnSaveChecked)
        {
            IsSyncAtIntervalsChecked = isSyncAtIntervalsChecked;
            SyncTimeIntervalInMin = syncTimeIntervalInMin;
            IsSyncOnSaveChecked = isSyncOnSaveChecked;
        }

        public bool IsSyncAtIntervalsChecked { get; set; }
        public double SyncTimeIntervalInMin { get; set; }
        public bool IsSyncOnSaveChecked { get; set; }
    }
}
