using System;
using System.Management;

namespace Fendavel.MSystemHlp.WMI
{
    //AntivirusProduct-class, FirewallProduct-class, AntispywareProduct-class
    //Properties					Data type	  Access rights   Qualifier
    //Display name		            String 	      read-only		  
    //Instance GUID		            String 	      read-only		  Key
    //Path to signed product EXE	String 	      read-only		  
    //Path to signed reporting EXE	String 	      read-only		  
    //Product state		            Uint32 	      read-only		  
	public class VistaSecurityProductInfos
	{
		/// <summary>
		/// Shared record for SecurityCenter2 antivirus, firewall and antispyware entries. Type
		/// tells which query produced it.
		/// </summary>
		public VistaSecurityProductInfos()
		{
		}
		public string Type { get; set; }
		public string displayName { get; set; }
		/// <summary>
		/// Stays Guid.Empty when the product reports no instance GUID.
		/// </summary>
		public Guid instanceGUID { get; set; }
		/// <summary>
		/// The raw productState bitfield, kept undecoded. It is 0 when absent.
		/// </summary>
		public uint productState { get; set; }
		public string pathToSignedReportExe { get; set; }
		public string pathToSignedProductExe { get; set; }
	}
}
