using System;
using System.Collections.Generic;

using Fendavel.MInfraIS2.Info;

namespace CarrierServiceInterface
{
  /// <summary>
  /// The IGetCMIOBLists-Interface is expected at those places, users of the ServiceInterface can access
  /// to get lists of CMIOBs from MInfraIS.
  /// The <b>GetLists</b> method (simply a name stolen from bad old Wintel) returns the up-to-date-list of 
  /// all current IpMacs seen by MInfraIS.<br>The specific List of the concreted object is known at compile time.<br>
  /// Analog to that other methods work.
  /// </summary>
  public interface IGetCMIOBLists : IIdentifier
  {
    /// <summary>
    /// Each method returns the current list of one object type.
    /// </summary>
    CMIOB_Adapter[] GetCMIOB_AdapterList();
    CMIOB_ComputerExtended[] GetCMIOB_ComputerExtendedList();
    CMIOB_Connection[] GetCMIOB_ConnectionList();
    CMIOB_IPMac[] GetCMIOB_IPMacList();
    CMIOB_MedienCenter[] GetCMIOB_MedienCenterList();
    CMIOB_RASEntry[] GetCMIOB_RASEntryList();
    CMIOB_TR64Router[] GetCMIOB_TR64RouterList();
    CMIOB_UPnPDevice[] GetCMIOB_UPnPDeviceList();
    CMIOB_WLanBssid[] GetCMIOB_WLanBssidList();
    CMIOB_WLanProfile[] GetCMIOB_WLanProfileList();
    /// <summary>
    /// Together with RefreshCache these act on held lists; their effect depends on the implementing
    /// type.
    /// </summary>
    void ClearListsWithSignal();
    void RefreshCache();
  }

  /// <summary>
  /// The IIdentifier interface provides simple methods to get an identifier of a class, and to compare the 
  /// identifier for received memory objects. The class is deisgned to equip memory onbjects returned from the 
  /// memory management via the IServiceInterface with an identifier and a method, to check, if a signal is intended
  /// for that memory object or not. Meaning: If memory object m1 has identifier i1 then
  /// m1.HasSameIdentifier(i1) returns true; If i2 is another identifier, all returns will be false,
  /// as long as the memory object is alive.
  /// </summary>
  /// <remarks>
  /// That methos are used in the implemntation of the service interface. Since there are
  /// no access specifiers like <i>interface</i> or <i>assembly</i> in .NET, this method is
  /// put here to make the API complete.
  /// </remarks>
  public interface IIdentifier
  {
    /// <summary>
    /// True only for the identifier of the same object while it is alive; any other identifier
    /// gives false.
    /// </summary>
    bool HasSameIdentifier(IIdentifier id);
    /// <summary>
    /// The client id shared by the parts of one service interface.
    /// </summary>
    Guid guid{get;}
  }
}
