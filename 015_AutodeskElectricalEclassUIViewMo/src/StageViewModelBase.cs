using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Autodesk.Electrical.Eclass.UI.ViewModels
{
    /// <summary>
    /// A stage of the importer window: started by the window, it tells when it has finished or
    /// was aborted, and notifies the view of its changed properties.
    /// </summary>
    public abstract class StageViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The stage has finished its work.</summary>
        public event EventHandler StageFinished;

        /// <summary>The stage was stopped before it finished.</summary>
        public event EventHandler StageAborted;

        public virtual bool Completed { get; protected set; }

        /// <summary>Starts the stage's work; false when it cannot start.</summary>
        public abstract bool OnStageStarted();

        protected void OnStageFinished()
        {
            StageFinished?.Invoke(this, EventArgs.Empty);
        }

        protected void OnStageAborted()
        {
            StageAborted?.Invoke(this, EventArgs.Empty);
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>Sets the field and notifies; false when the value is unchanged.</summary>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
