/*
 * Stores the two signal counts. The total is recomputed from both on every read, so 3 source and 4
 * destination signals read back as 7.
 */
namespace Autodesk.Electrical.XamlDialogs
{
    public class SigUpdSameDwgViewModel
    {
        private int _srcCount = 0;
        private int _destCount = 0;
        public int SourceSignalCount { 
            get => _srcCount; 
            set => _srcCount = value;
        }
        public int DestinationSignalCount {
            get => _destCount;
            set => _destCount = value;
        }
        public int TotalSignalCount => _srcCount + _destCount;
    }
}
