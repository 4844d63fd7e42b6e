/*
 * Base for objects that tell listeners, such as data bindings, when a property changes: setters
 * route through SetProperty, which stores the value and raises PropertyChanged only when it
 * differs.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace TelviTia.min.Data
{
    [Serializable]
    public abstract class BindableBase : INotifyPropertyChanged
    {
        /// <summary>
        /// The event's backing field is excluded from serialization, so subscribers are not
        /// serialized along with the object.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Checks if a property already matches a desired value.  Sets the property and
        /// notifies listeners only when necessary.
        /// </summary>
        /// <typeparam name="T">Type of the property.</typeparam>
        /// <param name="storage">Reference to a property with both getter and setter.</param>
        /// <param name="value">Desired value for the property.</param>
        /// <param name="propertyName">Name of the property used to notify listeners.  This
        /// value is optional and can be provided automatically when invoked from compilers that
        /// support CallerMemberName.</param>
        /// <returns>True if the value was changed, false if the existing value matched the
        /// desired value.</returns>
        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            // Object.Equals handles null on either side and uses the type's own Equals, so
            // assigning an equal value raises no event.
            if (Object.Equals(storage, value)) return false;

            storage = value;
            OnPropertyChanged(propertyName);

            return true;
        }

        /// <summary>
        /// Notifies listeners that a property value has changed.
        /// </summary>
        /// <param name="propertyName">Name of the property used to notify listeners.  This
        /// value is optional and can be provided automatically when invoked from compilers
        /// that support <see cref="CallerMemberNameAttribute"/>.</param>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // With no subscribers the event is null and nothing happens.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
