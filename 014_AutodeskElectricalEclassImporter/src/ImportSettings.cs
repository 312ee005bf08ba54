/*
 * Holds the three file paths for an import and one preprocessing choice, raising change
 * notifications for that choice; the three Contains flags are all derived from it, so at most one
 * is true.
 */
using System.ComponentModel;

namespace Autodesk.Electrical.Eclass.Importer;

public class ImportSettings : INotifyPropertyChanged
{
    private PreprocessingOption preprocessingOption;
    
    public event PropertyChangedEventHandler PropertyChanged;
    protected virtual void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public ImportSettings(string eclassPath = null, string drawingPath = null, string partPath = null)
    {
        EclassFilePath = eclassPath;
        FootprintPath = drawingPath;
        PartFilePath = partPath;
    }

    public string EclassFilePath { get; set; }
    public string FootprintPath { get; set; }
    public string PartFilePath { get; set; }
    public PreprocessingOption PreprocessingOption
    {
        get => preprocessingOption;
        set
        {
            // The equality guard means reassigning the same option raises no events.
            if (preprocessingOption != value)
            {
                preprocessingOption = value;
                OnPropertyChanged(nameof(PreprocessingOption));
                // The Contains flags have no setters and no stored state, so they must be
                // announced here whenever the option changes, or anything bound to them keeps
                // stale values.
                OnPropertyChanged(nameof(ContainsStp));
                OnPropertyChanged(nameof(ContainsDwgMm));
                OnPropertyChanged(nameof(ContainsDwgInch));
            }
        }
    }

    public bool ContainsStp => PreprocessingOption == PreprocessingOption.Stp;
    public bool ContainsDwgMm => PreprocessingOption == PreprocessingOption.DwgMm;
    public bool ContainsDwgInch => PreprocessingOption == PreprocessingOption.DwgInch;
}
