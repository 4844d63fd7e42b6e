/*
 * Adds dependencies to change notification: Connect records that when certain source properties
 * change, on this object or on another notifying object, a named property of this object must also
 * be reported as changed. Entry 0 of the list always describes this object itself and is read by
 * SetProperty. The other entries are reached through a PropertyChanged handler on their target.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace TelviTia.min.Data
{
    [Serializable]
    public abstract class ConnectableBindableBase : BindableBase
    {
        /// <summary>
        /// Each entry pairs a weak reference to a source object with a map from a source property
        /// name to the properties of this object that must be re-raised.
        /// </summary>
        List<KeyValuePair<WeakReference, Dictionary<string, List<string>>>> ConnectedProperties;

        public void Connect(string property, params string[] otherProperties)
        {
            Connect(property, null, otherProperties);
        }

        public void Connect(string property, INotifyPropertyChanged target, params string[] otherProperties)
        {
            if (ConnectedProperties == null)
            {
                ConnectedProperties = new List<KeyValuePair<WeakReference, Dictionary<string, List<string>>>>();
                ConnectedProperties.Add(new KeyValuePair<WeakReference, Dictionary<string, List<string>>>(new WeakReference(this), new Dictionary<string, List<string>>()));
            }

            // When no entry matches, SingleOrDefault yields the default pair, whose Value is null;
            // that leads to a new entry and exactly one subscription per target.
            var d = target == null ?
                ConnectedProperties[0].Value :
                ConnectedProperties.SingleOrDefault(p => p.Key.Target == target).Value;

            if (d == null)
            {
                d = new Dictionary<string, List<string>>();
                ConnectedProperties.Add(new KeyValuePair<WeakReference, Dictionary<string, List<string>>>(new WeakReference(target), d));
                target.PropertyChanged += ConnectedPropertyChanged;
            }

            foreach (var op in otherProperties)
            {
                if (!d.ContainsKey(op)) d[op] = new List<string>();
                // Duplicate links are ignored, so a property is raised once per source change.
                if (!d[op].Contains(property))
                    d[op].Add(property);
            }
        }

        protected override bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (base.SetProperty(ref storage, value, propertyName))
            {
                if (ConnectedProperties != null && ConnectedProperties[0].Value.ContainsKey(propertyName))
                    ConnectedProperties[0].Value[propertyName]?.ForEach(p => OnPropertyChanged(p));
                return true;
            }

            return false;
        }

        private void ConnectedPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Walking backwards lets RemoveAt drop entries whose source was collected without
            // skipping the next entry.
            for (int i = ConnectedProperties.Count - 1; i >= 0; i--)
            {
                if (!ConnectedProperties[i].Key.IsAlive)
                {
                    ConnectedProperties.RemoveAt(i);
                }
                else if (ConnectedProperties[i].Key.Target == sender)
                {
                    if (ConnectedProperties[i].Value.ContainsKey(e.PropertyName))
                        ConnectedProperties[i].Value[e.PropertyName].ForEach(p => OnPropertyChanged(p));
                }
            }
        }

    }
}
