/*
 * Event data holding one interface ID, set through an internal constructor and read-only to
 * everyone else.
 */
using System;

namespace Fendavel.MSystemHlp.Mbn
{
    public class InterfaceEventArgs : EventArgs
    {
        internal InterfaceEventArgs(string interfaceID)
        {
            InterfaceID = interfaceID;
        }

        public string InterfaceID { get; private set; }
    }
}
