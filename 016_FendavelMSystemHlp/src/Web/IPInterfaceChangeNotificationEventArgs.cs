/*
 * Carries one IP interface change notice to event handlers: its notification type, address family,
 * interface LUID and interface index, all set by the constructor, where only NotifType stays
 * writable afterward.
 */
using System;
using System.Net.Sockets;

namespace Fendavel.MSystemHlp.Web
{
    public class IPInterfaceChangeNotificationEventArgs : EventArgs
    {
        public MIBNotificationType NotifType;

        public readonly AddressFamily Family;
	    public readonly NET_LUID InterfaceLuid;
	    public readonly UInt32 InterfaceIndex;
        
        public IPInterfaceChangeNotificationEventArgs(MIBNotificationType notifType, AddressFamily family, NET_LUID interfaceLuid, UInt32 interfaceIndex)
        {
            NotifType = notifType;
            this.Family = family;
            this.InterfaceLuid = interfaceLuid;
            this.InterfaceIndex = interfaceIndex;
        }
    }
}
