/*
 * Holds one anti-spyware product as GetAntiSpywareInfos reads it from WMI: vendor, name, GUID and
 * version text plus enabled and up-to-date flags.
 */
namespace Fendavel.MSystemHlp.WMI
{
	public class AntiSpywareProduct
	{
		public AntiSpywareProduct()
		{
		}
		public string companyName { get; set; }
		public string displayName { get; set; }
		public string instanceGuid { get; set; }
		public bool productUptoDate { get; set; }
		public bool enabled { get; set; }
		public string versionNumber { get; set; }
	}
}
