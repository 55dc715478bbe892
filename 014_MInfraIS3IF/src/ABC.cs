/*
 * Holds shared WCF endpoint settings: a named-pipe base address, a TCP address template with
 * ports, and two lazily built bindings. Each binding property builds its instance on first read,
 * caches it in a private static field and returns that same object afterwards, so all callers
 * share it and a change made by one caller is seen by the rest. Both bindings use the same
 * transaction, size, timeout and connection settings; only the TCP one adds Windows transport
 * security.
 */
using System;
using System.ServiceModel.Channels;
using System.ServiceModel;

namespace MInfraIS3IF
{
  public static class ABC
  {
    #region cAddress
    public static readonly Uri NamedPipeBaseAddress = new Uri("net.pipe://localhost/MISIS3");

    // Should not contain WellKnownNames of UPnP (upnp.org)
    // or NT Logon (MICROSOFT_AUTHORIZATION_AM)
    public static readonly String TCPBaseAddress = "net.tcp://MI5_INFRA_SERVICE:{0}/MInfraIS3IF";

    /// <summary>
    /// Uses the same port number as TCPPort3.
    /// </summary>
    public static readonly String TCPBaseAddress4IP = "net.tcp://IPAddress:61767/MInfraIS3IF";

    public static int TCPPort1 = 49546;
    public static int TCPPort2 = 53237;
    public static int TCPPort3 = 61767;

    public static Binding NamedPipeBinding
    {
      get
      {
        if (_NamedPipeBinding == null)
        {
          // enhanced performance based upon http://msdn.microsoft.com/library/ms729776.aspx
          NetNamedPipeBinding binding = new NetNamedPipeBinding();
          binding.TransactionFlow = true;

          if (false == System.Diagnostics.Debugger.IsAttached)
          {
            binding.SendTimeout = TimeSpan.FromMinutes(5);
          }
          else // adapted to debugger runs
          {
            binding.SendTimeout = TimeSpan.FromMinutes(5);
          }
          binding.ReceiveTimeout = TimeSpan.FromMinutes(2);
          binding.MaxConnections = 140;

          binding.MaxBufferSize = 1048576; // 1Mo (note default is 65536)
          binding.MaxBufferPoolSize = 8388608; // 8Mo (note default is 524 288)
          // Kept equal to MaxBufferSize, which WCF requires in its default buffered transfer mode.
          binding.MaxReceivedMessageSize = 1048576;

          _NamedPipeBinding = binding;
        }
        return _NamedPipeBinding;
      }
    }

    /// <summary>
    /// invalid is 0, so a default-initialized field reads as invalid; NetNamedPipe is 1 and NetTcp
    /// is 2.
    /// </summary>
    public enum BindingType
    {
      invalid = 0,
      NetNamedPipe,
      NetTcp
    }

    public static Binding TcpBinding
    {
      get
      {
        if (_TcpBinding == null)
        {
          NetTcpBinding binding = new NetTcpBinding();
          binding.TransactionFlow = true;
          binding.ReceiveTimeout = TimeSpan.FromMinutes(2);
          binding.MaxConnections = 140;

          binding.MaxBufferSize = 1048576; // 1Mo (note default is 65536)
          binding.MaxBufferPoolSize = 8388608; // 8Mo (note default is 524 288)
          binding.MaxReceivedMessageSize = 1048576;

          binding.Security.Mode = SecurityMode.Transport;
          binding.Security.Transport.ClientCredentialType = TcpClientCredentialType.Windows;
          _TcpBinding = binding;
        }
        return _TcpBinding;
      }
    }
    #endregion

    #region HiddenStuff

    static Binding _NamedPipeBinding = null;
    static Binding _TcpBinding = null;
    #endregion

  }
}
