/*
 * Generic event arguments carrying one value of type T, which handlers can also replace after
 * construction.
 */
using System;

namespace ValmeRen.MInfraIS3IFProxy
{
    public sealed class MISCBCustomEventArgs<T> : EventArgs
    {
        T mData;

        public MISCBCustomEventArgs(T data)
        {
            // Routed through the setter, which writes mData.
            Data = data;
        }


        public T Data
        {
            get
            {
                return mData;
            }
            set
            {
                mData = value;
            }
        }
    }
}
