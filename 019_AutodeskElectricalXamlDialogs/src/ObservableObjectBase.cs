/*
 * Base class that raises INotifyPropertyChanged events for WPF bindings. Both Notify overloads do
 * nothing when no handler is attached, and the collection overload raises one event per name in
 * enumeration order.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Autodesk.Electrical.XamlDialogs
{
    public class ObservableObjectBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;
        protected void Notify(string prop)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }
        protected void Notify(ICollection<string> props)
        {
            if (PropertyChanged != null)
            {
                foreach (string prop in props)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(prop));
                }
            }
        }
    }
}
