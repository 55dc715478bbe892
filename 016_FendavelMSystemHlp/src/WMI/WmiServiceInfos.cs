using System;

namespace Fendavel.MSystemHlp.WMI
{
    //Win32_Service
    //Properties	            Data type	Access          rights	Qualifier
    // Name                     String      read-only	    Key
    // Description              String      read-only		                
    // DisplayName              String      read-only		                
    // Started                  Boolean     read-only		                
    // StartMode                String      read-only		                
    // State                    String      read-only Values {"Continue Pending", "Pause Pending", "Paused", "Running", "Start Pending", "Stop Pending", "Stopped"}		                

	public enum WMIWIN32_Service_State
	{
        //Values {"Continue Pending", "Pause Pending", "Paused", "Running", "Start Pending", "Stop Pending", "Stopped"}
        Unknown,
		/// <summary>
		/// Unknown is the first member, so it is the default when State is missing or holds an
		/// unexpected string.
		/// </summary>
		Continue_Pending,
		Pause_Pending,
		Paused,
		Running,
		Start_Pending,
		Stop_Pending,
		Stopped
	}
    //Values {"Boot", "System", "Auto", "Manual", "Disabled"}
	public enum WMIWIN32_Service_StartMode
	{
		/// <summary>
		/// Unknown is the first member, so it is the default when StartMode is missing or
		/// unexpected.
		/// </summary>
		Unknown,
		Boot,
		System,
		Auto,
		Manual,
		Disabled
	}
    /// <summary>
    /// WMI Win32_Service Abbild
    /// </summary>
	public class WMIWin32_Service
	{
		public string Name{ get; set; }
        
		public string Description{ get; set; }
        
		public string DisplayName{ get; set; }
        
		/// <summary>
		/// Stays false when the Started property is missing.
		/// </summary>
		public bool Started{ get; set; }
		public WMIWIN32_Service_StartMode StartMode{ get; set; }
		public WMIWIN32_Service_State State{ get; set; }
		public WMIWin32_Service()
		{
		}
	}
}
