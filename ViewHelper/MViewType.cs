using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace ViewHelper
{
    /// <summary>
    /// A value the views bind to (X.Value); every change of the value raises PropertyChanged("Value").
    /// </summary>
    [Serializable]
    public class MViewType<T> : INotifyPropertyChanged
    {
        private T m_Value;

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public MViewType()
        {
        }

        public MViewType(T value)
        {
            m_Value = value;
        }

        public T Value
        {
            get
            {
                return m_Value;
            }
            set
            {
                m_Value = value;
                ForcePropertyUpdate();
            }
        }

        /// <summary>
        /// Raises PropertyChanged("Value") without changing the value, so the views read it again.
        /// </summary>
        public void ForcePropertyUpdate()
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs("Value"));
            }
        }

        /// <summary>
        /// Takes the value when it differs from the current one. Sets changed to true on a change and
        /// leaves it as it is otherwise, so several merges in a row collect one changed state.
        /// </summary>
        /// <returns>True if this value has been changed.</returns>
        public bool Merge(T value, ref bool changed)
        {
            if (EqualityComparer<T>.Default.Equals(m_Value, value))
            {
                return false;
            }
            Value = value;
            changed = true;
            return true;
        }
    }
}
