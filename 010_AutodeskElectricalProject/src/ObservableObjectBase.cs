/*
 * Minimal INotifyPropertyChanged base class. Notify raises PropertyChanged for one name or for
 * each name in a collection, and does nothing when no handler is attached.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Autodesk.Electrical.Project
{
    public class ObservableObjectBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void Notify(string prop)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }

        /// <summary>
        /// Raises one event per name, in the collection's enumeration order.
        /// </summary>
        protected void Notify(ICollection<string> props)
        {
            if (PropertyChanged != null)
            {
                foreach (var p in props)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(p));
                }
            }
        }
    }
}
