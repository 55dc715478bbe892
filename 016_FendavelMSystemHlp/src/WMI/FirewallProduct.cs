/*
 * Holds one firewall entry copied by GetFirewallInfos from WMI: vendor, name, GUID, version and an
 * enabled flag.
 */
namespace Fendavel.MSystemHlp.WMI
{
	public class FirewallProduct
	{
		public FirewallProduct()
		{
		}
		public string companyName { get; set; }
		public string displayName { get; set; }
		public bool enabled { get; set; }
		public string instanceGuid { get; set; }
		public string versionNumber { get; set; }
	}
}
