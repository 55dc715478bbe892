/*
 * Describes drives and volumes as GetDiskInfos and GetRemoteShareInfo fill them; each
 * DiskDriveInfo owns a LogicalDiskInfo list created empty, so volumes can be added at once.
 */
using System.Collections.Generic;

namespace Fendavel.MSystemHlp.WMI
{
	public class DiskDriveInfo
	{
		public string _strDiskDriveDeviceID { get; set; }
		public string _strCaption { get; set; }
		public string _DiskDriveSize { get; set; }
		/// <summary>
		/// Stays null unless more than 1,000,000,000 bytes of the drive lie outside every volume.
		/// </summary>
		public string _noPartitionDiskDriveSpace { get; set; }
		public List<LogicalDiskInfo> _logicalInfoList;
		public DiskDriveInfo()
		{
			this._logicalInfoList = new List<LogicalDiskInfo>();
		}

	}
	public class LogicalDiskInfo
	{
		public string _sSize { get; set; }
		public string _sFreeSpace { get; set; }
		public string _sDeviceID { get; set; }
		public LogicalDiskInfo_DiskType _sDriveType { get; set; }
		public string _sProvidername { get; set; }
		public string _sVolumeName { get; set; }
	}
}
