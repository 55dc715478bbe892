/*
 * Downloads a firmware information XML file, parses it into a list of Firmware entries, and
 * defines the supporting types for a repeater firmware upgrade. FetchAndParse saves the file to a
 * local path taken from a DownloadLocations instance, which defaults to StandardLocations. It
 * turns a failed download's error code into an exception through ErrorCodeToException and then
 * parses the saved file, reporting each stage through a callback. The repeater update handler
 * accepts a device only when its product class matches and its version falls inside a fixed range.
 * RepeaterFlashConfig bundles the upgrade delegates, address, serial number and optional progress
 * events.
 */
using Fendavel.CommonUtils;
using Fendavel.MSystemHlp.Web;
using OutputHelper;
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;

using Fendavel.MSystemHlp.OS;

namespace Fendavel.MSystemHlp.SELROLIA.Firmware
{
    public class XmlElementNotFoundException : System.Xml.XmlException
    {
        public XmlElementNotFoundException()
        { }
    }

    public class StandardLocations
    {
        /// <summary>
        /// These are mutable statics, and DownloadLocations reads them only when an instance is
        /// constructed, so a change affects only instances created afterwards.
        /// </summary>
        public static string STANDARD_FW_INFO_URI = "http://firmware.example/TestSets/FirmwareUpdate/SELROLIA-CPE-Information.xml";
        /// <summary>
        /// The trailing backslash is required because FetchAndParse joins the directory and file
        /// name by plain string concatenation.
        /// </summary>
        public static string STANDARD_FW_INFO_DEST_DIRECTORY = Config.AppDataBaseFolder + "\\";
        public static string STANDARD_FW_INFO_DEST_FILENAME = "SELROLIA-CPE-Information.xml";
    }

    public class DownloadLocations
    {
        /// <summary>
        /// Each field can be overwritten per instance to fetch from another URI or save elsewhere.
        /// </summary>
        public string InformationXMLURI = StandardLocations.STANDARD_FW_INFO_URI;
        public string InformationXMLDestinationPath = StandardLocations.STANDARD_FW_INFO_DEST_DIRECTORY;
        public string InformationXMLDestinationFileName = StandardLocations.STANDARD_FW_INFO_DEST_FILENAME;
    }

    public class InformationFileDownload
    {
        /// <summary>
        /// Stages are reported in declaration order, and a stage fires only if every earlier step
        /// returned without throwing.
        /// </summary>
        public enum Progress
        {
            FILEDOWNLOAD_STARTED,
            FILEDOWNLOAD_FINISHED,
            VERIFICATION_STARTED,
            VERIFICATION_FINISHED,
            PARSING_XML_STARTED,
            PARSING_XML_FINISHED
        }

        public delegate void ProgressAction(Progress p);

        public class VerficationException : ApplicationException
        {
            public VerficationException()
            { }
        }

        /// <summary>
        /// onProgress must be non-null. An ArgumentException raised anywhere in the body, including
        /// during download or parsing, is rethrown as an ApplicationException. Every other
        /// exception reaches the caller unchanged.
        /// </summary>
        public static List<Firmware> FetchAndParse(DownloadLocations loc, ProgressAction onProgress, InternetProxySettings proxySettings, bool DontUseProxy, DebugOut debugOut)
        {
            List<Firmware> ret = new List<Firmware>();

            try
            {
                ParameterTester.TestObjectArgumentsOnNull(onProgress);

                // start downloading
                onProgress(Progress.FILEDOWNLOAD_STARTED);

                // Any code other than SUCCESS makes ErrorCodeToException throw, so
                // FILEDOWNLOAD_FINISHED and the later stages are reported only after a successful
                // download.
                SystemErrorCodes res = FileDownload.DownloadAndReplaceFile(loc.InformationXMLURI, loc.InformationXMLDestinationPath, loc.InformationXMLDestinationFileName, true, proxySettings, DontUseProxy, debugOut);
                if(res != SystemErrorCodes.SUCCESS)
                { ErrorCodeToException(res, debugOut); }
                onProgress(Progress.FILEDOWNLOAD_FINISHED);

                // Both verification stages fire back to back with no work between them.
                onProgress(Progress.VERIFICATION_STARTED);
                onProgress(Progress.VERIFICATION_FINISHED);

                onProgress(Progress.PARSING_XML_STARTED);
                // With the defaults this reads Config.AppDataBaseFolder followed by
                // "\SELROLIA-CPE-Information.xml".
                ret = InformationParser.CreateList(loc.InformationXMLDestinationPath + loc.InformationXMLDestinationFileName);
                onProgress(Progress.PARSING_XML_FINISHED);
            }
            catch (ArgumentException e)
            { throw new ApplicationException("No argument has been given to function", e); }

            return ret;
        }

        /// <summary>
        /// Maps each error code to an exception type; SUCCESS returns without throwing and every
        /// other code throws.
        /// </summary>
        static void ErrorCodeToException(SystemErrorCodes errorCode, DebugOut debugOut)
        {
            debugOut("Converting errorCode: {0} to exception", errorCode);
            switch(errorCode)
            {
                case SystemErrorCodes.SUCCESS:
                    return;
                case SystemErrorCodes.ERROR_PATH_NOT_FOUND:
                case SystemErrorCodes.ERROR_BAD_PATHNAME:
                    throw new FileNotFoundException("The path to the file was not found");
                case SystemErrorCodes.ERROR_ACCESS_DENIED:
                    throw new UnauthorizedAccessException("The user does not have enough rights to open the file.");
                case SystemErrorCodes.ERROR_INVALID_ADDRESS:  // no valid IP address was set
                case SystemErrorCodes.ERROR_HOST_UNREACHABLE: // ip address can be found, but can not be reached.
                    throw new WebException("Address cannot be resolved -or- Host is unreachable");
                case SystemErrorCodes.ERROR_OPEN_FILES: // file has already been opened.
                    throw new IOException("XML file is hold by this or another application.");
                case SystemErrorCodes.ERROR_ALREADY_EXISTS:
                    throw new IOException("The file already exists");
                case SystemErrorCodes.ERROR_INVALID_FUNCTION:
                case SystemErrorCodes.ERROR_FILE_NOT_FOUND:
                case SystemErrorCodes.ERROR_GEN_FAILURE:
                case SystemErrorCodes.ERROR_INVALID_PARAMETER:
                // Codes not listed above also fall through to the general ApplicationException.
                default:
                    throw new ApplicationException("General applictation exception");
            }
        }
    }

    /// <summary>
    /// Carries one progress report for a repeater upgrade; all values are fixed at construction
    /// because the setters are private.
    /// </summary>
    public class RepeaterSpeedportFWUpgradeEventArgs : EventArgs
    {
        public RepeaterSpeedportFWUpgradeEventArgs(RepeaterUpgradeProgress progress, SystemErrorCodes ec, RepeaterUpgradeResult res, string ipAddress)
        {
            Progress = progress;
            Ec = ec;
            Result = res;
            IPAddress = ipAddress;
        }

        public RepeaterUpgradeProgress Progress { get; private set; }
        public SystemErrorCodes Ec { get; private set; }
        public RepeaterUpgradeResult Result { get; private set; }
        public string IPAddress { get; private set; }
    }

    public class HUAWEIRepeaterUpdateHandler : UpdateHandler<RepeaterDownloadTrait, RepeaterFlashTrait>
    {
        /// <summary>
        /// For example "V100R001C81B010" captures type "B" and major "010", which the expansion
        /// turns into "B.010" for the range check.
        /// </summary>
        public const string _Version_Regex = @"V100R001C81(?<type>[A-Z])(?<major>\d+)";
        public const string _Version_Expansion = @"${type}.${major}";
        private const string _ProductClass = "DTW100RH";
        private const string _handlerClass = "REPEATER_W100";

        private const string _MinVersion = "B.010";
        private const string _MaxVersion = "B.999";

        protected override string FirmwareRegExExpansion { get { return _Version_Expansion; } }

        protected override string VersionRegEx { get { return _Version_Regex; } }

        public override string HandlerClass { get { return _handlerClass; } }

        public override bool IsSupportedFirmware(IFirmwareDescriptor desc)
        {
            // The product class must match exactly, case included, before the version is parsed at
            // all.
            if (desc.ProductClass != _ProductClass) return false;
            try
            {
                string target = ParseFirmwareVersion(desc.FirmwareVersion, _Version_Regex, _Version_Expansion); // throws

                // Both bounds are inclusive and compared as strings, so "B.009" is rejected,
                // "B.010" and "B.500" pass, and "C.001" is rejected because it sorts after
                // "B.999".
                if (String.Compare(target, _MinVersion) < 0 || String.Compare(_MaxVersion, target) < 0) return false;
            }
            catch (ArgumentException)
            {
                OutputHelper.OutputHelper.WriteLine("Catched Argument exception.");
                return false;
            }
            catch (ParseException)
            {
                OutputHelper.OutputHelper.WriteLine("Catched parse exception for firmware: {0}, Model: {1}, ProductClass: {2}", desc.FirmwareVersion, desc.ModelName, desc.ProductClass);
                return false;
            }
            catch (ApplicationException)
            {
                OutputHelper.OutputHelper.WriteLine("Catched application exception for firmware: {0}, Model: {1}, ProductClass: {2}", desc.FirmwareVersion, desc.ModelName, desc.ProductClass);
                return false;
            }

            return true;
        }

        public override bool IsSupportedHandlerClass(string handlerClass)
        {
            // Exact, case-sensitive equality with "REPEATER_W100".
            return (_handlerClass == handlerClass);
        }
    }

    public class RepeaterFlashConfig : FlashConfig
    {
        public StartRepeaterSpeedportFWUpgrade StartUpgradeDelegate { get; protected set; }
        /// <summary>
        /// This is a public delegate field, so callers can assign or combine handlers directly;
        /// FireUpdateProgress does nothing when no handler is attached.
        /// </summary>
        public EventHandler<RepeaterSpeedportFWUpgradeEventArgs> UpgradeProgress;
        public void FireUpdateProgress(object sender, RepeaterSpeedportFWUpgradeEventArgs e)
        {
            if (UpgradeProgress != null)
            { UpgradeProgress(sender, e); }
        }

        public CheckFinishRepeaterSpeedportFWUpgrade CheckFinishDelegate { get; protected set; }
        /// <summary>
        /// Works like UpgradeProgress, but for reports raised while checking whether the upgrade
        /// has finished.
        /// </summary>
        public EventHandler<RepeaterSpeedportFWUpgradeEventArgs> CheckFinishProgress;
        public void FireCheckFinishProgress(object sender, RepeaterSpeedportFWUpgradeEventArgs e)
        {
            if (CheckFinishProgress != null)
            { CheckFinishProgress(sender, e); }
        }

        public string IPAddress { get; protected set; }
        public string SerialNumber { get; protected set; }

        /// <summary>
        /// Being private, this constructor leaves only the public one, which always receives an
        /// upgrade delegate and an address.
        /// </summary>
        private RepeaterFlashConfig() { }

        public RepeaterFlashConfig(StartRepeaterSpeedportFWUpgrade startUpgrade, string ipAddress, string serialNumber, CheckFinishRepeaterSpeedportFWUpgrade checkFinish)
        {
            // Only startUpgrade and ipAddress are checked, so serialNumber and checkFinish may be
            // null and CheckFinishDelegate can end up unset.
            ParameterTester.TestObjectArgumentsOnNull(startUpgrade, ipAddress);

            StartUpgradeDelegate = startUpgrade;
            IPAddress = ipAddress;
            SerialNumber = serialNumber;

            CheckFinishDelegate = checkFinish;
        }
    }
}
