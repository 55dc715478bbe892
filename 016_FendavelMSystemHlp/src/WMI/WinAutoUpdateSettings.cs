/*
 * Carries the three Automatic Updates registry values; any value absent from the registry stays 0.
 */
namespace Fendavel.MSystemHlp.WMI
{
	public class WinAutoUpdateSettings
	{
		public int AUOptions;
		public int ScheduledInstallDay;
		public int ScheduledInstallTime;
		public WinAutoUpdateSettings()
		{ }
	}

}
