/*
 * Holds one antivirus entry copied by GetAntivirusInfos from WMI; both flags read false when the
 * property is missing, as Convert.ToBoolean maps null to false.
 */
namespace Fendavel.MSystemHlp.WMI
{
	public class AntiVirusProduct
	{
        public AntiVirusProduct()
        {
        }

        public string companyName { get; set; }

        public string displayName { get; set; }

        public string instanceGuid { get; set; }

        public bool onAccessScanningEnabled { get; set; }

        public bool productUptoDate { get; set; }

        public string versionNumber { get; set; }
	}
}
