using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.Serialization;

namespace WordExpander.Common
{
    /// <summary>
    /// Keeps property values by property name and raises PropertyChanged when a value changes.
    /// </summary>
    [DataContract]
    public abstract class BindableObject : INotifyPropertyChanged
    {
        // Made on first use, because DataContractSerializer creates objects without running a
        // constructor or a field initializer.
        private Dictionary<string, object> _values;

        public event PropertyChangedEventHandler PropertyChanged;

        protected T Get<T>(Expression<Func<T>> property, T defaultValue = default(T))
        {
            object value;
            if (_values != null && _values.TryGetValue(GetName(property), out value))
            {
                return (T)value;
            }
            return defaultValue;
        }

        protected void Set<T>(Expression<Func<T>> property, T value)
        {
            string name = GetName(property);
            if (_values == null)
            {
                _values = new Dictionary<string, object>();
            }

            object oldValue;
            if (_values.TryGetValue(name, out oldValue) && Equals(oldValue, value))
            {
                return;
            }

            _values[name] = value;
            RaisePropertyChanged(name);
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private static string GetName<T>(Expression<Func<T>> property)
        {
            return ((MemberExpression)property.Body).Member.Name;
        }
    }
}
