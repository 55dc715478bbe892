/*
 * Implements the repeater's firmware steps as a download trait and a flash trait. The download
 * trait fetches the firmware file synchronously into the configured folder and maps system error
 * codes to download result codes. Its post-download step does no work and reports success. The
 * flash trait starts the upgrade through delegates on RepeaterFlashConfig, then blocks in a nested
 * dispatcher frame until the config's events report completion, translating device progress and
 * results into flash codes. FlashFirmware stores the last device result in a field that
 * PostFlashActions passes on, so the flash step must run first on the same instance.
 */
using Fendavel.CommonUtils;
using System;
using System.Windows.Threading;
using Fendavel.MSystemHlp.Container;
using Fendavel.MSystemHlp.MSysteminfo;
using Fendavel.MSystemHlp.OS;
using Fendavel.MSystemHlp.Web;

namespace Fendavel.MSystemHlp.SELROLIA.Firmware
{
    public class RepeaterDownloadTrait: DownloadTrait
    {
        #region FirmwareDownloader Member

        /// <summary>
        /// Reports STARTED and FINISHED and returns a result rather than throwing when the download
        /// fails; the failure shows only in the result code.
        /// </summary>
        public override IDownloadResult DownloadFirmware(IDownloadConfig config, Firmware firmware, DownloadProgressDelegate onProgress)
        {
            ParameterTester.TestObjectArgumentsOnNull(config, firmware, onProgress);

            onProgress(DownloadProgress.STARTED);

            SystemErrorCodes ec = SystemErrorCodes.SUCCESS;
            DownloadResultCode res = DownloadResultCode.Success;
            // The request object is disposed as soon as the synchronous download returns; only its
            // error code is kept.
            using (FileRequest fr = new FileRequest() )
            {
                OutputHelper.WriteLine("Downloading {0} from {1}, saving to {2} ",
                    config.DestinationFilename,
                    firmware.DownloadURI,
                    config.DestinationDirectory);

                // Blocks until the file is saved as DestinationFilename under
                // DestinationDirectory, passing the proxy settings and the flag to bypass a proxy.
                ec = fr.SyncDownloadFile(firmware.DownloadURI, config.DestinationDirectory, config.DestinationFilename, "FirmwareUpdate", "Online Manager", FILEREQUEST_READTIMEOUT, config.ProxySettings, config.DontUseProxy);
            }

            if (ec != SystemErrorCodes.SUCCESS)
            {
                OutputHelper.WriteLine("Failed to fetch file from: {0}", firmware.DownloadURI);
            }
            else
            {
                OutputHelper.WriteLine("Successfully fetched file from: {0}", firmware.DownloadURI);
            }

            // Maps the system code onto a download code. For example, ERROR_HOST_UNREACHABLE
            // becomes Error_HostUnreachable, while path, already-exists and open-file errors, like
            // any unlisted code, become Error_Unspecified after an assert-and-log.
            switch (ec)
            {
                case SystemErrorCodes.SUCCESS:
                    break;

                case SystemErrorCodes.ERROR_HOST_UNREACHABLE:
                    res = DownloadResultCode.Error_HostUnreachable;
                    break;
                    
                case SystemErrorCodes.ERROR_ACCESS_DENIED:
                    res = DownloadResultCode.Error_FileAccessDenied;
                    break;

                case SystemErrorCodes.ERROR_BAD_PATHNAME:
                case SystemErrorCodes.ERROR_ALREADY_EXISTS:
                case SystemErrorCodes.ERROR_OPEN_FILES:
                    OutputHelper.AssertAndWriteLine("Error: {0}", ec.ToString());
                    res = DownloadResultCode.Error_Unspecified;
                    break;

                default:
                    OutputHelper.AssertAndWriteLine("Download failed: {0}", ec.ToString());
                    res = DownloadResultCode.Error_Unspecified;
                    break;
            }

            onProgress(DownloadProgress.FINISHED);
            // The folder and file name are copied from the config even when the download fails, so
            // callers must check ResultCode before using them.
            return new DownloadResult(res, config.DestinationDirectory, config.DestinationFilename, firmware);
        }

        /// <summary>
        /// Performs no post-processing: it only requires a destination directory and file name,
        /// then reports success between STARTED and FINISHED.
        /// </summary>
        public override IDownloadResult PostDownloadActions(IDownloadConfig config, Firmware firmware, PostDownloadProgressDelegate onPost)
        {
            ParameterTester.TestObjectArgumentsOnNull(config, firmware, onPost,
                config.DestinationDirectory, config.DestinationFilename);

            onPost(PostDownloadProgress.STARTED);

            int resCode = (int)DownloadResultCode.Success;

            onPost(PostDownloadProgress.FINISHED);
            return new DownloadResult((DownloadResultCode)resCode, config.DestinationDirectory, config.DestinationFilename, firmware);
        }

        #endregion
    }

    public class RepeaterFlashTrait: FlashTrait
    {
        #region FirmwareFlasher Member

        public override IFlashResult FlashFirmware(IFlashConfig config, IDownloadResult result, FlashProgressDelegate onProgress)
        {
            // Holds the most recent upgrade event, set by the same handler that ends the frame.
            // The result code is built from it after the frame returns.
            RepeaterSpeedportFWUpgradeEventArgs lastArg = null;
            ParameterTester.TestObjectArgumentsOnNull(config, result, onProgress);

            try
            {
                // A nested frame that keeps dispatching messages while this method waits; passing
                // true lets it exit when the dispatcher shuts down.
                DispatcherFrame df = new DispatcherFrame(true);

                RepeaterFlashConfig c = (RepeaterFlashConfig)config;

                // Subscribed before the upgrade starts so that no early event is lost. Each event
                // is forwarded as a FlashProgress, and FLASH_FINISHED stops the frame.
                c.UpgradeProgress += delegate(object sender, RepeaterSpeedportFWUpgradeEventArgs arg)
                {
                    lastArg = arg;
                    FlashProgress progress = translateToFlashProgress(arg.Progress);
                    onProgress(progress);

                    if (FlashProgress.FLASH_FINISHED == progress)
                    {
                        df.Continue = false;
                    }
                };

                onProgress(FlashProgress.STARTED);

                // Folder path and file name are joined by plain concatenation, so the folder path
                // must already end with a directory separator.
                string fileName = result.DownloadedToFolderPath + result.DownloadedFileName;

                // Hands the device address, serial number and file path to the upgrade delegate
                // supplied by the config; its progress events then drive the frame.
                c.StartUpgradeDelegate(c.IPAddress, c.SerialNumber, fileName);

                // Blocks here, still dispatching messages, until the handler sets Continue to
                // false on UpgradeFinished.
                Dispatcher.PushFrame(df);
                
               
                OutputHelper.WriteLine("Last Update result: {0}", lastArg.Result);
            }
            catch (System.InvalidCastException)
            {
                // A config of the wrong type surfaces as an ArgumentException naming the actual
                // type, instead of as a cast error.
                throw new System.ArgumentException(string.Format("config is not of type RepeaterFlashConfig, but of type: {0}", config.GetType()));
            }

            // Kept for PostFlashActions, which hands it to the finish check.
            _temp = lastArg.Result;
            // Example: Ec SUCCESS with Result FirmwareNotUpdated yields
            // Error_FlashFail_FirmwareWrongVersion. Any non-success Ec overrides the device
            // result.
            return new FlashResult(translateToResultCode(lastArg.Ec,lastArg.Result), result.DownloadedFirmware);
        }

        /// <summary>
        /// Device upgrade result of the latest FlashFirmware call on this instance; it holds the
        /// enum default until that call runs.
        /// </summary>
        private RepeaterUpgradeResult _temp;

        /// <summary>
        /// Maps device progress stages to flash stages. Only UpgradeFinished yields FLASH_FINISHED,
        /// which ends the wait in FlashFirmware; notprocessing and unknown stages give FINISHED and
        /// leave the frame running.
        /// </summary>
        private FlashProgress translateToFlashProgress(RepeaterUpgradeProgress prg)
        {
            OutputHelper.WriteLine("Translating Repeater Upgrade progress: {0}", prg);
            switch (prg)
            {
                case RepeaterUpgradeProgress.UpgradeFinished:
                    return FlashProgress.FLASH_FINISHED;

                case RepeaterUpgradeProgress.UpgradeStarted:
                    return FlashProgress.STARTED;

                case RepeaterUpgradeProgress.LocatingFiles:
                    return FlashProgress.PREPARING_FILES;

                case RepeaterUpgradeProgress.PreparingUpgrade:
                    return FlashProgress.PREPARING_DEVICE;

                case RepeaterUpgradeProgress.UpgradeInProgress:
                    return FlashProgress.FLASH_INPROGRESS;

                case RepeaterUpgradeProgress.notprocessing:
                default:
                    return FlashProgress.FINISHED;
            }
        }

        /// <summary>
        /// Works in two stages: the system error code decides first, and only SUCCESS falls through
        /// to the device result. For example, ERROR_INVALID_STATE gives Error_AlreadyUpgrading
        /// whatever the device reported, while SUCCESS with DeviceWrongSerialNumber gives
        /// Error_WrongDeviceDetected.
        /// </summary>
        private FlashResultCodes translateToResultCode(SystemErrorCodes eC, RepeaterUpgradeResult res)
        {
            OutputHelper.WriteLine("translating Repeater Firmware upgrade results into FlashResultCode.");
            OutputHelper.WriteLine("SystemErrorCode: {0}, RepeaterUpgradeResult: {1}", eC, res);

            switch (eC)
            {
                case SystemErrorCodes.SUCCESS:
                    break;

                case SystemErrorCodes.ERROR_DEV_NOT_EXIST:
                    return FlashResultCodes.Error_DevNotExit;

                case SystemErrorCodes.ERROR_INVALID_FUNCTION:
                    return FlashResultCodes.Error_NetworkError;

                case SystemErrorCodes.ERROR_INVALID_STATE:
                    return FlashResultCodes.Error_AlreadyUpgrading;

                case SystemErrorCodes.WSAETIMEDOUT:
                    return FlashResultCodes.Error_Unspecified;

                case SystemErrorCodes.ERROR_FILE_NOT_FOUND:
                case SystemErrorCodes.ERROR_INVALID_PARAMETER:
                default:
                    return FlashResultCodes.Error_Unspecified;
            }

            switch (res)
            {
                case RepeaterUpgradeResult.Success:
                    return FlashResultCodes.Success;

                case RepeaterUpgradeResult.Canceled:
                    return FlashResultCodes.Error_DataTransmissionFailed;

                case RepeaterUpgradeResult.NetworkError:
                case RepeaterUpgradeResult.HttpException:
                    return FlashResultCodes.Error_NetworkError;

                case RepeaterUpgradeResult.NetworkTimeout:
                    return FlashResultCodes.Error_NetworkTimeout;

                case RepeaterUpgradeResult.NetworkConnectFailure:
                    return FlashResultCodes.Error_NetworkConnectFailure;

                case RepeaterUpgradeResult.UnknownError:
                    return FlashResultCodes.Error_Unspecified;

                // Three device outcomes, including the one named what, collapse to
                // Error_DevNotExit.
                case RepeaterUpgradeResult.WrongProcessing:
                case RepeaterUpgradeResult.DeviceNotExist:
                case RepeaterUpgradeResult.what:
                    return FlashResultCodes.Error_DevNotExit;

                case RepeaterUpgradeResult.DeviceWrongSerialNumber:
                    return FlashResultCodes.Error_WrongDeviceDetected;

                case RepeaterUpgradeResult.FirmwareNotUpdated:
                    return FlashResultCodes.Error_FlashFail_FirmwareWrongVersion;

                default:
                    return FlashResultCodes.Error_Unspecified;
            }
        }

        /// <summary>
        /// Waits for the repeater to finish its post-flash work. It passes the result stored by the
        /// preceding FlashFirmware call to the config's finish-check delegate, blocks in a
        /// dispatcher frame until CheckFinishProgress reports FINISHED, then turns the last event
        /// into the result code.
        /// </summary>
        public override IFlashResult PostFlashActions(IFlashConfig config, IDownloadResult result, PostFlashProgressDelegate onPost)
        {
            ParameterTester.TestObjectArgumentsOnNull(config, 
                result, onPost, result.DownloadedFirmware);
            
            onPost(PostFlashProgress.STARTED);


            DispatcherFrame df = new DispatcherFrame(true);
            // Unlike in FlashFirmware, a wrong config type is not caught here, so the cast
            // exception reaches the caller.
            RepeaterFlashConfig c = (RepeaterFlashConfig)config;

            RepeaterSpeedportFWUpgradeEventArgs lastArg = null;
            // Subscribed before the check starts. Every event is forwarded to onPost, and a
            // FINISHED translation stops the frame.
            c.CheckFinishProgress += delegate(object sender, RepeaterSpeedportFWUpgradeEventArgs arg)
            {
                lastArg = arg;
                PostFlashProgress progress = translateToPostFlashProgress(arg.Progress);
                onPost(progress);

                if (PostFlashProgress.FINISHED == progress)
                {
                    df.Continue = false;
                }
            };

            // On an instance where FlashFirmware has not run, _temp still holds the enum default.
            c.CheckFinishDelegate(c.IPAddress, c.SerialNumber, result.DownloadedFirmware, _temp);
            Dispatcher.PushFrame(df);
            // The returned code comes from the last finish-check event, not from the flash result
            // held in _temp.
            FlashResultCodes resultT = translateToResultCode(lastArg.Ec, lastArg.Result);
            onPost(PostFlashProgress.FINISHED);
            return new FlashResult(resultT, result.DownloadedFirmware);

        }
        /// <summary>
        /// Maps finish-check stages to post-flash stages. RepeaterFinishedFlushing, notprocessing
        /// and any unlisted stage all give FINISHED, so any of them ends the wait in
        /// PostFlashActions.
        /// </summary>
        private PostFlashProgress translateToPostFlashProgress(RepeaterUpgradeProgress prg)
        {
            OutputHelper.WriteLine("Translating Repeater Upgrade progress: {0}", prg);

            switch (prg)
            {
                case RepeaterUpgradeProgress.Wait4RepeaterFinishesFlushing:
                    return PostFlashProgress.FLASH_POSTPROCESSING;

                case RepeaterUpgradeProgress.Wait4RepeaterRedetect:
                    return PostFlashProgress.FLASH_REDETECTING;

                case RepeaterUpgradeProgress.Wait4Connection2RepeaterReestablished:
                    return PostFlashProgress.FLASH_WAITCONNECTIONRECONNECT;

                case RepeaterUpgradeProgress.RepeaterFinishedFlushing:
                    return PostFlashProgress.FINISHED;

                case RepeaterUpgradeProgress.notprocessing:
                default:
                    return PostFlashProgress.FINISHED;
            }
        }
        #endregion
    }
}
