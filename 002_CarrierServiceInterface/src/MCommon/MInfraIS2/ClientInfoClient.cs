/*
 * Wraps a duplex named-pipe channel to the MInfraIS service behind IClientInfo, and passes the
 * service's callbacks to a caller-supplied IClientInfoCallback through the ClientInfoCallback
 * adapter. The constructor only configures the channel factory. The first use of the Channel
 * property creates the channel, and later uses replace it once it has faulted. Register,
 * StartScan, ChangePrio and SelectMask record their arguments, and StopScan and UnRegister clear
 * that record, so a replacement channel can replay registration, scan and mask before the pending
 * call goes through. Each IClientInfo method calls through Channel and, on
 * CommunicationObjectFaultedException, traces and repeats the call once.
 */
#define DEBUG_OUT

using System;
using System.Collections.Generic;
using System.ServiceModel;

using Fendavel.CommonUtils;
using Fendavel.MSystemHlp;
using Fendavel.MSystemHlp.Web;
using Fendavel.MSystemHlp.Container;
using Fendavel.MSystemHlp.OS;
using Fendavel.MSystemHlp.SELROLIA.Firmware;
using Fendavel.MInfraIS2;
using Fendavel.MInfraIS2.Info;

namespace MCommon.MInfraIS2
{
  public sealed partial class ClientInfoClient : IClientInfo, IDisposable
  {
    /*
     * Using this class: 
     * 
     * -create a class implementing the callback-interface IClientInfoCallback
     * -Create a ClientInfoClient () with this implementation. The created object SHOULD be 
     * the only ClientInfoClient for a given implementation of IClientInfoCallback
     * -Call IClientInfo.Register() using the ClientInfo-interface, to activate the connection.
     * In the ClientInfoClient this function has no meaning and will be ignored, besides informing
     * the connected MInfraIS-service, who is responsible for controlling the scanning cycles.
     * TO BE MORE EXACT: This class doesn't connect to MInfraIS during its construction, but does
     * so when the first service request ist issued. 
     * -By calling ClientInfoClient.Dispose the connection is terminated. This should be done, because
     * MInfraIS is expensive in resource-consumption, and even works (with noticeable limitations) without 
     * an active callback-communication.
     */
    
    #region members
    
    Guid _registerClientGUID;
    /// <summary>
    /// Set by the Channel getter, not by Register, when it drops a faulted or unusable channel
    /// while a registration GUID is stored. While true, each newly created channel first replays
    /// Register, then StartScan and SelectMask as recorded. UnRegister resets it.
    /// </summary>
    bool _connectionRegistered;
    /// <summary>
    /// _scanning, _scanningPrio and _scanningParam hold the last successful StartScan, with the
    /// latest ChangePrio applied, so the Channel getter can restart the scan on a replacement
    /// channel. StopScan and UnRegister clear _scanning.
    /// </summary>
    bool _scanning;
    int _scanningPrio;
    StartScanParams _scanningParam;

    /// <summary>
    /// Arguments of the last Register call, kept with _registerClientGUID so the replay in the
    /// Channel getter can send the registration without any context from the caller.
    /// </summary>
    ClientType _regClientType;
    string _regComputerName;
    string _regUserName;

    /// <summary>
    /// Last mask passed to SelectMask; while it is 0, no mask is sent on a replacement channel.
    /// </summary>
    CMIOBObjectMask _cmiobObjectMask;

    ITrace _tracer;
    ClientInfoCallback _callback;
    /// <summary>
    /// Factory whose channels deliver service callbacks to _callback; it is null after Dispose.
    /// </summary>
    global::A.NamedPipeDuplexChannelFactory<IClientInfo, IClientInfoCallback, ClientInfoCallback> pipe_CI;
    /// <summary>
    /// Current channel, created lazily by the Channel getter; it is null before first use, after a
    /// drop has been detected and after Dispose.
    /// </summary>
    IClientInfo _channel;
    #endregion members

    #region construction/destruction

    /// <summary>
    /// No connection is made here. The binding and credentials are configured, and the channel is
    /// created only on the first call that goes through Channel.
    /// </summary>
    public ClientInfoClient(IClientInfoCallback ccb, ITrace tracer)
    {
      ParameterTester.TestObjectArgumentsOnNull(ccb, tracer);
      _tracer = tracer;
      _callback = new ClientInfoCallback(ccb, tracer);
      // The 'as' cast yields null if the binding is not a NetNamedPipeBinding, and the next line
      // then throws NullReferenceException.
      NetNamedPipeBinding binding = ABC.NamedPipeBinding as NetNamedPipeBinding;
      // Buffers are 1024*1024 = 1,048,576 bytes. The pool holds eight of them, 8,388,608 bytes,
      // computed as long because MaxBufferPoolSize is a long.
      binding.MaxBufferSize = 1024*1024;
      binding.MaxBufferPoolSize = 8L*binding.MaxBufferSize;
      // With buffered transfer, WCF requires MaxReceivedMessageSize to equal MaxBufferSize, so
      // both are 1,048,576 bytes, and larger messages are rejected by the binding.
      binding.MaxReceivedMessageSize = binding.MaxBufferSize;
      this.pipe_CI = new global::A.NamedPipeDuplexChannelFactory<IClientInfo, IClientInfoCallback, ClientInfoCallback>(this._callback, binding);
      // Lets the service impersonate the client's Windows identity while it handles calls.
      pipe_CI.Credentials.Windows.AllowedImpersonationLevel = System.Security.Principal.TokenImpersonationLevel.Impersonation;
      // Permits NTLM for the Windows authentication of the client.
      pipe_CI.Credentials.Windows.AllowNtlm = true;
    }

    /// <summary>
    /// Closes the channel gracefully and falls back to Abort on timeout or other communication
    /// errors; a channel that is already faulted is left as it is. The
    /// CommunicationObjectFaultedException catch must precede the CommunicationException catch
    /// because it derives from it. A second Dispose finds both references null. Any later
    /// IClientInfo call reaches Channel with a null factory and throws NullReferenceException.
    /// </summary>
    public void Dispose()
    {
      ICommunicationObject comObject = this._channel as ICommunicationObject;
      if (comObject != null)
      {
        // Some Credentials on Windows Vista are incompatbile here, so don't bother to 
        // throw an Exception
        try
        {
          comObject.Close();
        }
        catch (CommunicationObjectFaultedException) { }
        catch (TimeoutException) { comObject.Abort(); }
        catch (CommunicationException) { comObject.Abort(); }
      }
      // With the channel nulled, a second Dispose skips the close step entirely.
      this._channel = null;
      if (pipe_CI != null)
      {
        pipe_CI.Close();
      }
      pipe_CI = null;
    }

    #endregion construction/destruction

    #region helper methods

    /// <summary>
    /// Returns the state of the current channel, or Closed when there is none or it is not an
    /// ICommunicationObject. It only reads the state, since both switch branches just break.
    /// </summary>
    CommunicationState CheckChannel()
    {
      CommunicationState channelState = CommunicationState.Closed;
      if (this._channel != null)
      {
        ICommunicationObject comObj = this._channel as ICommunicationObject;
        if (comObj != null)
        {
          channelState = comObj.State;
          switch (channelState)
          {
            case CommunicationState.Created:
            case CommunicationState.Opened:
            case CommunicationState.Opening:
              break;
            default:
              break;
          }
        }
      }
      return(channelState);
    }
    /// <summary>
    /// A faulted channel is aborted and dropped, and so is one that is not a communication object.
    /// In both cases a stored registration GUID arms the replay. Any other state, including Closed,
    /// keeps the current channel. When no channel remains, a new one is created and, if the replay
    /// is armed, it is sent the recorded registration, scan and mask.
    /// </summary>
    protected IClientInfo Channel
    {
      get
      {
        if (_channel != null)
        {
          ICommunicationObject comObj = this._channel as ICommunicationObject;
          if (comObj != null)
          {
            CommunicationState channelState = comObj.State;
            switch (channelState)
            {
              // Abort is used rather than Close, because Close on a faulted communication object
              // throws.
              case CommunicationState.Faulted:
                MyWriteline("ClientInfoClient.Channel: channel faulted");
                comObj.Abort();
                this._channel = null;
                // Only a stored non-empty GUID arms the replay. Before the first Register, or
                // after UnRegister, the GUID is Guid.Empty and the new channel starts
                // unregistered.
                if (_registerClientGUID.CompareTo(Guid.Empty) != 0)
                {
                  _connectionRegistered = true;
                }
                break;
              default:
                break;
            }
          }
          else
          {
            // A channel that does not implement ICommunicationObject cannot be inspected, so it is
            // discarded and rebuilt like a faulted one.
            MyWriteline("ClientInfoClient.Channel: channel is no communication object");
            this._channel = null;
            if (_registerClientGUID.CompareTo(Guid.Empty) != 0)
            {
              _connectionRegistered = true;
            }
          }
        }
        // Example: after Register(g, ...) and StartScan(g, 2, p), a fault makes the next call
        // create a channel here. That channel is sent Register(g, ...), StartScan(g, 2, p) and, if
        // a mask was selected, SelectMask(g, mask) before it is returned.
        if (this._channel == null)
        {
          this._channel = pipe_CI.CreateDuplexChannel();
          // restore an already established connection
          if (_connectionRegistered)
          {
            try
            {
              // give hand-over-parameters such that
              // we need no context
              MyWriteline("ClientInfoClient.Channel: restoring registration");
              // The results of the replayed Register and SelectMask are not checked. Any exception
              // during the replay is traced and swallowed, and the new channel is returned
              // regardless.
              ClientRegisterReturn regRes = 
                this._channel.Register(
                  _registerClientGUID,
                  _regClientType,
                  _regComputerName,
                  _regUserName);
              // The scan is restarted under the registration GUID, not the GUID that StartScan was
              // originally called with.
              if (_scanning)
              {
                MyWriteline("ClientInfoClient.Channel: restoring scan");
                this._channel.StartScan(_registerClientGUID, _scanningPrio, _scanningParam);
              }
              if (_cmiobObjectMask != 0)
              {
                CommonReturn cr = this._channel.SelectMask(_registerClientGUID, _cmiobObjectMask);
              }
            }
            catch (Exception e)
            {
              _tracer.TraceException(e);
              // Just ignore, setting up an connection is optional
            }
          }
        }
        return(_channel);
      }
    }		

    /// <summary>
    /// Both overloads carry Conditional("DEBUG_OUT"), so their calls are compiled in only because
    /// DEBUG_OUT is defined at the top of this file. The object overload calls ToString, which
    /// throws on null.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG_OUT")]
    void MyWriteline(object o)
    {
      _tracer.Writeline(o.ToString());
    }

    [System.Diagnostics.Conditional("DEBUG_OUT")]
    void MyWriteline(string o)
    {
      _tracer.Writeline(o);
    }
    
    #endregion helper methods

    #region interface-synthesizing methods

    #region IClientInfo Members

    /// <summary>
    /// The dispatcher filter and XPath exceptions are only traced and leave the result at
    /// InvalidCall. A faulted channel is retried once, and an exception from that retry propagates.
    /// Storing the GUID here does not arm the replay by itself; that happens only when Channel
    /// later drops a channel.
    /// </summary>
    ClientRegisterReturn IClientInfo.Register(
      Guid hostGUID,
      ClientType clientType,
      string computerName,
      string userName)
    {
      ClientRegisterReturn retValue = ClientRegisterReturn.InvalidCall;
      try
      {	
        // The arguments are stored before the service is contacted, so they are available for
        // replay even if this call fails.
        _registerClientGUID = hostGUID;

        _regClientType = clientType;
        _regComputerName = computerName;
        _regUserName = userName;
        
        // If Channel replaces a faulted channel during this access, the replay already registers
        // with the new values, and this explicit Register then sends them a second time.
        retValue = this.Channel.Register(hostGUID, clientType, computerName, userName);
      }
      catch(System.ServiceModel.Dispatcher.FilterInvalidBodyAccessException fibae)
      {
        _tracer.Writeline("ClientInfoClient.Register: " + fibae.Message);
      }
      catch(System.ServiceModel.Dispatcher.MessageFilterException mfe)
      {
        _tracer.Writeline("ClientInfoClient.Register: " + mfe.Message);
      }
      catch(System.ServiceModel.Dispatcher.MultipleFilterMatchesException mfme)
      {
        _tracer.Writeline("ClientInfoClient.Register: " + mfme.Message);
      }
      catch(System.ServiceModel.Dispatcher.NavigatorInvalidBodyAccessException nibae)
      {
        _tracer.Writeline("ClientInfoClient.Register: " + nibae.Message);
      }
      catch(System.ServiceModel.Dispatcher.InvalidBodyAccessException ibae)
      {
        _tracer.Writeline("ClientInfoClient.Register: " + ibae.Message);
      }
      catch(System.ServiceModel.Dispatcher.XPathNavigatorException xnae)
      {
        _tracer.Writeline("ClientInfoClient.Register: " + xnae.Message);
      }
      catch(System.ServiceModel.CommunicationObjectFaultedException eee)
      {
        _tracer.Writeline("ClientInfoClient.Register: " + eee.Message);
        retValue = this.Channel.Register(hostGUID, clientType, computerName, userName);
      }
      return(retValue);
    }

    /// <summary>
    /// Not recorded, so it is not replayed on a replacement channel.
    /// </summary>
    void IClientInfo.SetStarter()
    {
        try
        {
            this.Channel.SetStarter();
        }
        catch (System.ServiceModel.CommunicationObjectFaultedException exc)
        {
            _tracer.Writeline("ClientInfoClient.AddHost: " + exc.Message);
            this.Channel.SetStarter();
        }
    }

    /// <summary>
    /// Prio and param are recorded only after the call or its retry returns, so a StartScan that
    /// fails on both attempts is not replayed later.
    /// </summary>
    void IClientInfo.StartScan(Guid guid, int prio, StartScanParams param)
    {
      try
      {
        this.Channel.StartScan(guid, prio, param);
        _scanningPrio = prio;
        _scanningParam = param;
        _scanning = true;
      }
      catch(System.ServiceModel.CommunicationObjectFaultedException exc)
      {
        _tracer.Writeline("ClientInfoClient.StartScan: " + exc.Message);
        this.Channel.StartScan(guid, prio, param);
        _scanningPrio = prio;
        _scanningParam = param;
        _scanning = true;
      }
    }

    /// <summary>
    /// _scanning is cleared only after the service accepted the stop. If both attempts throw, a
    /// later replacement channel still restarts the scan.
    /// </summary>
    void IClientInfo.StopScan(Guid guid)
    {
      try
      {
        this.Channel.StopScan(guid);
        _scanning = false;
      }
      catch(System.ServiceModel.CommunicationObjectFaultedException exc)
      {
        _tracer.Writeline("ClientInfoClient.StopScan: " + exc.Message);
        this.Channel.StopScan(guid);
        _scanning = false;
      }
    }

    /// <summary>
    /// After unregistering, a new channel no longer replays the registration.
    /// </summary>
    void IClientInfo.UnRegister(Guid guid)
    {
      try
      {
        this.Channel.UnRegister(guid);
      }
      catch(System.ServiceModel.CommunicationObjectFaultedException exc)
      {
        _tracer.Writeline("ClientInfoClient.UnRegister: " + exc.Message);
        this.Channel.UnRegister(guid);
      }
      // Reached only when the call or its retry succeeded; otherwise the exception propagates and
      // the registration stays armed for replay. _cmiobObjectMask is kept, but it is replayed only
      // together with a registration.
      _connectionRegistered = false;
      _scanning = false;
      _registerClientGUID = Guid.Empty;
    }

    /// <summary>
    /// The priority is recorded before the call, so a replayed StartScan uses it even when both
    /// attempts fail. Example: StartScan with prio 3, then ChangePrio to 5, then a fault; the
    /// replacement channel restarts the scan with prio 5.
    /// </summary>
    void IClientInfo.ChangePrio(Guid guid, int newPrio)
    {
      try
      {
        _scanningPrio = newPrio;
        this.Channel.ChangePrio(guid, newPrio);
      }
      catch(System.ServiceModel.CommunicationObjectFaultedException exc)
      {
        _tracer.Writeline("ClientInfoClient.ChangePrio: " + exc.Message);
        this.Channel.ChangePrio(guid, newPrio);
      }
    }
    
    /// <summary>
    /// The auto-scan flag is not recorded and therefore not restored on a replacement channel.
    /// </summary>
    void IClientInfo.AutoScan(Guid guid, bool autoScan)
    {
      try
      {
        this.Channel.AutoScan(guid, autoScan);
      }
      catch(System.ServiceModel.CommunicationObjectFaultedException exc)
      {
        _tracer.Writeline("ClientInfoClient.AutoScan: " + exc.Message);
        this.Channel.AutoScan(guid, autoScan);
      }
    }

    #region get CMIOB-lists
    /// <summary>
    /// Each list getter passes the service's array through unchanged and retries once after a
    /// fault. It returns the retry's array in that case, and a failure of the retry propagates to
    /// the caller.
    /// </summary>
    CMIOB_Adapter[] IClientInfo.GetCMIOB_AdapterList()
    {
      try
      {
        CMIOB_Adapter[] resValue = this.Channel.GetCMIOB_AdapterList();
        // The state returned by CheckChannel is not used; the call only reads it.
        CommunicationState cs = CheckChannel();
        return(resValue);
      }
      catch(System.ServiceModel.CommunicationObjectFaultedException cofe)
      {
        _tracer.Writeline("ClientInfoClient.GetCMIOB_AdapterList: " + cofe.Message);
        return(this.Channel.GetCMIOB_AdapterList()); 
      }
    }

    /// <summary>
    /// CheckChannel before and after the call only reads the state, and neither result affects the
    /// returned array.
    /// </summary>
    CMIOB_IPMac[] IClientInfo.GetCMIOB_IPMacList()
    {
      try
      {
        CheckChannel();
        CMIOB_IPMac[] resValue = this.Channel.GetCMIOB_IPMacList();
        CheckChannel();
        return(resValue);
      }
      catch(System.ServiceModel.CommunicationObjectFaultedException cofe)
      {
        _tracer.Writeline("ClientInfoClient.GetCMIOB_IPMacList: " + cofe.Message);
        return(this.Channel.GetCMIOB_IPMacList()); 
      }
    }

    CMIOB_ComputerExtended[] IClientInfo.GetCMIOB_ComputerExtendedList()
    {
      try
      {
        CMIOB_ComputerExtended[] resValue = this.Channel.GetCMIOB_ComputerExtendedList();
        return(resValue);
      }
      catch(System.ServiceModel.CommunicationObjectFaultedException cofe)
      {
        _tracer.Writeline("ClientInfoClient.GetCMIOB_ComputerExtendedList: " + cofe.Message);
        return(this.Channel.GetCMIOB_ComputerExtendedList()); 
      }
    }

    CMIOB_Connection[] IClientInfo.GetCMIOB_ConnectionList()
    {
      try
      {
        CMIOB_Connection[] resValue = this.Channel.GetCMIOB_ConnectionList();
        return(resValue);
      }
      catch(System.ServiceModel.CommunicationObjectFaultedException cofe)
      {
        _tracer.Writeline("ClientInfoClient.GetCMIOB_ConnectionList: " + cofe.Message);
        return(this.Channel.GetCMIOB_ConnectionList()); 
      }
    }

    CMIOB_TR64Router[] IClientInfo.GetCMIOB_TR64RouterList()
    {
      try
      {
        CMIOB_TR64Router[] resValue = this.Channel.GetCMIOB_TR64RouterList();
        return(resValue);
      }
      catch(System.ServiceModel.CommunicationObjectFaultedException cofe)
      {
        _tracer.Writeline("ClientInfoClient.GetCMIOB_TR64RouterList: " + cofe.Message);
        return(this.Channel.GetCMIOB_TR64RouterList()); 
      }
    }

    CMIOB_RASEntry[] IClientInfo.GetCMIOB_RASEntryList()
    {
      try
      {
        CMIOB_RASEntry[] resValue = this.Channel.GetCMIOB_RASEntryList();
        return(resValue);
      }
      catch(System.ServiceModel.CommunicationObjectFaultedException cofe)
      {
        _tracer.Writeline("ClientInfoClient.GetCMIOB_RASEntryList: " + cofe.Message);
        return(this.Channel.GetCMIOB_RASEntryList()); 
      }
    }

    CMIOB_WLanBssid[] IClientInfo.GetCMIOB_WLanBssidList()
    {
      try
      {
        CMIOB_WLanBssid[] resValue = this.Channel.GetCMIOB_WLanBssidList();
        return(resValue);
      }
      catch(System.ServiceModel.CommunicationObjectFaultedException cofe)
      {
        _tracer.Writeline("ClientInfoClient.GetCMIOB_WLanBssidList: " + cofe.Message);
        return(this.Channel.GetCMIOB_WLanBssidList()); 
      }
    }

    CMIOB_WLanProfile[] IClientInfo.GetCMIOB_WLanProfileList()
    {
      try
      {
        CMIOB_WLanProfile[] resValue = this.Channel.GetCMIOB_WLanProfileList();
        return(resValue);
      }
      catch(System.ServiceModel.CommunicationObjectFaultedException cofe)
      {
        _tracer.Writeline("ClientInfoClient.GetCMIOB_WLanProfileList: " + cofe.Message);
        return(this.Channel.GetCMIOB_WLanProfileList()); 
      }
    }

    CMIOB_UPnPDevice[] IClientInfo.GetCMIOB_UPnPDeviceList()
    {
      try
      {
        CMIOB_UPnPDevice[] resValue = this.Channel.GetCMIOB_UPnPDeviceList();
        return(resValue);
      }
      catch(System.ServiceModel.CommunicationObjectFaultedException cofe)
      {
        _tracer.Writeline("ClientInfoClient.GetCMIOB_UPnPDeviceList: " + cofe.Message);
        return(this.Channel.GetCMIOB_UPnPDeviceList()); 
      }
    }

    CMIOB_MedienCenter[] IClientInfo.GetCMIOB_MedienCenterList()
    {
      try
      {
        CMIOB_MedienCenter[] resValue = this.Channel.GetCMIOB_MedienCenterList();
        return(resValue);
      }
      catch(System.ServiceModel.CommunicationObjectFaultedException cofe)
      {
        _tracer.Writeline("ClientInfoClient.GetCMIOB_MedienCenterList: " + cofe.Message);
        return(this.Channel.GetCMIOB_MedienCenterList()); 
      }
    }
    #endregion get CMIOB-lists

    /// <summary>
    /// From here on, each setter makes one call, retries once after a fault, and records nothing
    /// for replay.
    /// </summary>
    void IClientInfo.SetUserInfos(Guid clientGUID, Guid hostGUID, CMIOBObjectType objectType, UserInfo ui)
    {
      try
      {
        this.Channel.SetUserInfos(clientGUID, hostGUID, objectType, ui);
      }
      catch(System.ServiceModel.CommunicationObjectFaultedException cofe)
      {
        _tracer.Writeline("ClientInfoClient.SetUserInfos: " + cofe.Message);
        this.Channel.SetUserInfos(clientGUID, hostGUID, objectType, ui);
      }
    }

    void IClientInfo.SetMedienCenterInfos(string userName, WebDAVDriveInfo info)
    {
      try
      {
        this.Channel.SetMedienCenterInfos(userName, info);
      }
      catch(System.ServiceModel.CommunicationObjectFaultedException cofe)
      {
        _tracer.Writeline("ClientInfoClient.SetUserInfos: " + cofe.Message);
        this.Channel.SetMedienCenterInfos(userName, info);
      }
    }

    void IClientInfo.SetUserProxy(Guid hostGUID, InternetProxySettings proxy)
    {
      try
      {
        this.Channel.SetUserProxy(hostGUID, proxy);
      }
      catch(System.ServiceModel.CommunicationObjectFaultedException cofe)
      {
        _tracer.Writeline("ClientInfoClient.SetUserProxy: " + cofe.Message);
        this.Channel.SetUserProxy(hostGUID, proxy);
      }
    }

    void IClientInfo.SetUserRasPhonebook(Guid hostGuid, string userName, string rasPhonebookPath)
    {
      try
      {
        this.Channel.SetUserRasPhonebook(hostGuid, userName, rasPhonebookPath);
      }
      catch(System.ServiceModel.CommunicationObjectFaultedException cofe)
      {
        _tracer.Writeline("ClientInfoClient.SetUserRasPhonebook: " + cofe.Message);
        this.Channel.SetUserRasPhonebook(hostGuid, userName, rasPhonebookPath);
      }
    }

    void IClientInfo.SetHotspotSsids(Guid hostGUID, Dictionary<string, List<string>> availableHotspotSsids, Dictionary<string, List<string>> requestedHotspotSsidRatios)
    {
      try
      {
        this.Channel.SetHotspotSsids(hostGUID, availableHotspotSsids, requestedHotspotSsidRatios);
      }
      catch(System.ServiceModel.CommunicationObjectFaultedException cofe)
      {
        _tracer.Writeline("ClientInfoClient.SetHotspotSsids: " + cofe.Message);
        this.Channel.SetHotspotSsids(hostGUID, availableHotspotSsids, requestedHotspotSsidRatios);
      }
    }

    void IClientInfo.SetOnlineCheckParams(Guid hostGuid, string serverUri, int maxPingsPerSec)
    {
      try
      {
        this.Channel.SetOnlineCheckParams(hostGuid, serverUri, maxPingsPerSec);
      }
      catch(System.ServiceModel.CommunicationObjectFaultedException cofe)
      {
        _tracer.Writeline("ClientInfoClient.SetOnlineCheckParams: " + cofe.Message);
        this.Channel.SetOnlineCheckParams(hostGuid, serverUri, maxPingsPerSec);
      }
    }

    void IClientInfo.IsAlive(Guid clientGUID)
    {
	    try
	    {
			// While the AppDomain is finalizing for unload, the method returns without touching
			// Channel, so no channel is created or used during unload.
			if(AppDomain.CurrentDomain.IsFinalizingForUnload())
			{
				return;
			}
	      this.Channel.IsAlive(clientGUID);
	    }
	    catch(System.ServiceModel.CommunicationObjectFaultedException cofe)
	    {
	      _tracer.Writeline("ClientInfoClient.IsAlive: " + cofe.Message);
	      this.Channel.IsAlive(clientGUID);
	    }
    }

    /// <summary>
    /// The state comes straight from the service; after a fault it is the result of the retry.
    /// </summary>
    ServiceState IClientInfo.GetServiceState(Guid hostGuid)
    {
      try
      {
        return(this.Channel.GetServiceState(hostGuid));
      }
      catch(System.ServiceModel.CommunicationObjectFaultedException cofe)
      {
        _tracer.Writeline("ClientInfoClient.GetServiceState: " + cofe.Message);
        return(this.Channel.GetServiceState(hostGuid));
      }
    }

    void IClientInfo.Command(Guid hostGuid, ServiceCmd cmd, string argument1, string argument2)
    {
      try
      {
        this.Channel.Command(hostGuid, cmd, argument1, argument2);
      }
      catch(System.ServiceModel.CommunicationObjectFaultedException cofe)
      {
        _tracer.Writeline("ClientInfoClient.Command: " + cofe.Message);
        this.Channel.Command(hostGuid, cmd, argument1, argument2);
      }
    }

    void IClientInfo.StartLEASpeedportFWUpgrade(
      Guid hostGuid,
      MACAddress localMAC,
      MACAddress remoteMAC,
      string zipPath)
    {
      try
      {
        this.Channel.StartLEASpeedportFWUpgrade(hostGuid, localMAC, remoteMAC, zipPath);
      }
      catch(System.ServiceModel.CommunicationObjectFaultedException cofe)
      {
        _tracer.Writeline("ClientInfoClient.StartLEASpeedportFWUpgrade: " + cofe.Message);
        this.Channel.StartLEASpeedportFWUpgrade(hostGuid, localMAC, remoteMAC, zipPath);
      }
    }

    /// <summary>
    /// The mask is stored before the call, so a later replacement channel selects it again even if
    /// both attempts here fail. Passing 0 stops the mask from being replayed.
    /// </summary>
    CommonReturn IClientInfo.SelectMask(Guid clientGuid, CMIOBObjectMask objectMask)
    {
      CommonReturn resValue = CommonReturn.InvalidCall;
      _cmiobObjectMask = objectMask;
      try
      {
        resValue = this.Channel.SelectMask(clientGuid, objectMask);
      }
      catch(System.ServiceModel.CommunicationObjectFaultedException cofe)
      {
        _tracer.Writeline("ClientInfoClient.SelectMask: " + cofe.Message);
        resValue = this.Channel.SelectMask(clientGuid, objectMask);
      }
      return(resValue);
    }

    #endregion

    #endregion interface-synthesizing methods
  }//class

  #region ClientInfoCallback
  /// <summary>
  /// Forwards the callbacks of the service to the client's callback implementation.
  /// </summary>
  [CallbackBehavior(
     ConcurrencyMode=ConcurrencyMode.Reentrant,
	 UseSynchronizationContext=false)]
  public sealed class ClientInfoCallback : IClientInfoCallback
  {
    #region members
    IClientInfoCallback _callback;
    ITrace _tracer;
    #endregion members

    #region construction/destruction

    /// <summary>
    /// Stores the target as given; ClientInfoClient builds one adapter per client and hands it to
    /// its channel factory as the callback instance.
    /// </summary>
    public ClientInfoCallback(IClientInfoCallback ccb, ITrace tracer)
    {
      _callback = ccb;
      _tracer = tracer;
    }
    #endregion construction/destruction

    #region IClientInfoCallback
    /// <summary>
    /// Each callback method passes its arguments unchanged to the wrapped callback and does not
    /// catch exceptions from it. The class's CallbackBehavior dispatches these calls without the
    /// caller's synchronization context and allows reentrant calls while a callback runs.
    /// </summary>
    void IClientInfoCallback.InfoCMIOB_Adapter(SignalTyp signal, CMIOB_Adapter cmiob)
    {
      _callback.InfoCMIOB_Adapter(signal, cmiob);
    }

    void IClientInfoCallback.InfoCMIOB_IPMac(SignalTyp signal, CMIOB_IPMac cmiob)
    {
      _callback.InfoCMIOB_IPMac(signal, cmiob);
    }

    void IClientInfoCallback.InfoCMIOB_ComputerExtended(SignalTyp signal, CMIOB_ComputerExtended cmiob)
    {
      _callback.InfoCMIOB_ComputerExtended(signal, cmiob);
    }

    void IClientInfoCallback.InfoCMIOB_Connection(SignalTyp signal, CMIOB_Connection cmiob)
    {
      _callback.InfoCMIOB_Connection(signal, cmiob);
    }

    void IClientInfoCallback.InfoCMIOB_TR64Router(SignalTyp signal, CMIOB_TR64Router cmiob)
    {
      _callback.InfoCMIOB_TR64Router(signal, cmiob);
    }

    void IClientInfoCallback.InfoCMIOB_RASEntry(SignalTyp signal, CMIOB_RASEntry cmiob)
    {
      _callback.InfoCMIOB_RASEntry(signal, cmiob);
    }

    void IClientInfoCallback.InfoCMIOB_WLanBssid(SignalTyp signal, CMIOB_WLanBssid cmiob)
    {
      _callback.InfoCMIOB_WLanBssid(signal, cmiob);
    }

    void IClientInfoCallback.InfoCMIOB_WLanProfile(SignalTyp signal, CMIOB_WLanProfile cmiob)
    {
      _callback.InfoCMIOB_WLanProfile(signal, cmiob);
    }

    void IClientInfoCallback.InfoCMIOB_UPnPDevice(SignalTyp signal, CMIOB_UPnPDevice cmiob)
    {
      _callback.InfoCMIOB_UPnPDevice(signal, cmiob);
    }

    void IClientInfoCallback.InfoCMIOB_MedienCenter(SignalTyp signal, CMIOB_MedienCenter cmiob)
    {
      _callback.InfoCMIOB_MedienCenter(signal, cmiob);
    }

    void IClientInfoCallback.RequestAlive(ServiceState servState)
    {
      _callback.RequestAlive(servState);
    }

    void IClientInfoCallback.InfoServiceState(SignalTyp signal, ServiceState newServiceState)
    {
      _callback.InfoServiceState(signal, newServiceState);
    }

    void IClientInfoCallback.ClientCommand(Guid guid, ClientCommand cmd, string argument1, string argument2)
    {
      _callback.ClientCommand(guid, cmd, argument1, argument2);
    }

    void IClientInfoCallback.LEASpeedportFWUpgrade(
      HomeplugUpgradeProgress upgradeProgress,
      SystemErrorCodes errorCode,
      LEAUpgradeResult result,
      MACAddress remoteMAC)
    {
      _callback.LEASpeedportFWUpgrade(
        upgradeProgress,
        errorCode,
        result,
        remoteMAC);
    }

    #endregion IClientInfoCallback

    /// <summary>
    /// Traces with a fixed prefix and swallows any exception from the tracer, so tracing cannot
    /// disturb a callback. It is compiled in only while DEBUG_OUT is defined.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG_OUT")]
    void MyWriteline(object o)
    {
      try
      {
        _tracer.Writeline("ClientInfoCallback IN+ " + o);
      }
      catch(Exception)
      { }
    }
  }//class

  #endregion ClientInfoCallback
}//namespace
