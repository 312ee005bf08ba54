/*
 * Holds plain counters for a signal update across drawings: the source and destination signal
 * counts, a drawing count and the user's choice, with no change notification from any setter.
 */
namespace Autodesk.Electrical.XamlDialogs
{
    public class SigUpdOtherDwgViewModel
    {
        private int _srcCount = 0;
        private int _destCount = 0;
        private int _dwgCount = 0;
        private int _userChoice = 0;
        public int SourceSignalCount { 
            get => _srcCount; 
            set => _srcCount = value;
        }
        public int DestinationSignalCount {
            get => _destCount;
            set => _destCount = value;
        }
        /// <summary>
        /// Computed on each read and never stored, so 3 source and 4 destination signals give 7.
        /// </summary>
        public int TotalSignalCount => _srcCount + _destCount;
        public int DrawingProcessCount {
            get => _dwgCount;
            set => _dwgCount = value;
        }
        public int UserChoice {
            get => _userChoice;
            set => _userChoice = value;
        }
    }
}
