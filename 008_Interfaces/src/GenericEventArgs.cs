using System;

namespace Interfaces
{
    /// <summary>
    /// Event arguments carrying one value.
    /// </summary>
    public sealed class GenericEventArgs<T> : EventArgs
    {
        public GenericEventArgs(T value)
        {
            this.Value = value;
        }

        public T Value { get; private set; }
    }
}
