/*
 * Holds the outcome of one firmware download: the result code plus the folder, file name and
 * firmware it concerns. The constructor sets all four, and subclasses can reassign them through
 * the protected setters.
 */
namespace Fendavel.MSystemHlp.SELROLIA.Firmware
{
    public class DownloadResult : SELROLIA.Firmware.IDownloadResult
    {
        public virtual string DownloadedToFolderPath { get; protected set; }
        public virtual string DownloadedFileName { get; protected set; }
        public virtual Firmware DownloadedFirmware { get; protected set; }

        public virtual DownloadResultCode ResultCode { get; protected set; }

        public DownloadResult(DownloadResultCode rC, string FolderPath, string FileName, Firmware downloadedFirmware)
        {
            DownloadedToFolderPath = FolderPath;
            DownloadedFileName = FileName;
            DownloadedFirmware = downloadedFirmware;
            ResultCode = rC;
        }

    }
}
