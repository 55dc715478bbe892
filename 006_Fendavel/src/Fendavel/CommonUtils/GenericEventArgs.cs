using System;

namespace Fendavel.CommonUtils
{
    /// <summary>
    /// Event arguments carrying one value.
    /// </summary>
    public class GenericEventArgs<T> : EventArgs
    {
        public GenericEventArgs(T value)
        {
            this.Value = value;
        }

        public T Value { get; private set; }
    }

    /// <summary>
    /// Handler called with the typed event arguments alone.
    /// </summary>
    public delegate void GenericEventHandler<T>(T e);
}
