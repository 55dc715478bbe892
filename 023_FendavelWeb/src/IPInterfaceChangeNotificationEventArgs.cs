using System;
using System.Net.Sockets;

namespace Fendavel.Web {
  /// <summary>
  /// IP Interface status changes.
  /// </summary>
  public class IPInterfaceChangeNotificationEventArgs : EventArgs {
    /// <summary>
    /// Gets created, deleted or changed.
    /// </summary>
    public MIBNotificationType NotifType;
    /// <summary>
    /// <see cref="AddressFamily"/> (IP-v4, -v6)
    /// </summary>
    public readonly AddressFamily Family;
    /// <summary>
    /// Locally unique interface identifier - appropriate for caching.
    /// </summary>
    public readonly NET_LUID InterfaceLuid;
    /// <summary>
    /// NIC made visible to Windows - NOT RECOMMENDED FOR CACHING.
    /// </summary>
    public readonly uint InterfaceIndex;

    /// <summary>
    /// Ctor.
    /// </summary>
    /// <param name="notifType">Created | Deleted | Changed</param>
    /// <param name="family">IP-v4, or -v6</param>
    /// <param name="interfaceLuid">Locally unique interface identifier</param>
    /// <param name="interfaceIndex">Consider volatile, do not cache</param>
    public IPInterfaceChangeNotificationEventArgs(MIBNotificationType notifType, AddressFamily family, NET_LUID interfaceLuid, uint interfaceIndex) {
      // NotifType is the only non-readonly field, so a handler can overwrite it and later handlers
      // see the new value; the other three are fixed here at construction.
      NotifType = notifType;
      Family = family;
      // Cache interfaces by this LUID rather than by InterfaceIndex, since the index may be
      // reassigned when an interface is removed and added again.
      InterfaceLuid = interfaceLuid;
      InterfaceIndex = interfaceIndex;
    }
  }
}
