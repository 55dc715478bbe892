using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Fendavel.CommonUtils;
using Fendavel.OS;
using Interfaces;
using UpdateManager;

namespace A
{
    /// <summary>
    /// The update loader: loads the update ini from the address the settings give for
    /// RedirectWebUriType.upd_update_ini into the program data folder, and the setup package
    /// from beside it.
    /// </summary>
    internal sealed class UpdateLoader
    {
        /// <summary>
        /// What LoadFile loads: the update ini, or the setup package (started once loaded).
        /// </summary>
        internal enum UpdateFile
        {
            UpdatesIni,
            SetupPackage,
        }

        /// <summary>
        /// End of an update ini load: the error code and, on success, the loaded ini.
        /// </summary>
        internal sealed class IniLoadedEventArgs : EventArgs
        {
            internal IniLoadedEventArgs(SystemErrorCodes result, UpdatesIni updatesIni)
            {
                this.Result = result;
                this.UpdatesIni = updatesIni;
            }

            internal SystemErrorCodes Result { get; private set; }

            internal UpdatesIni UpdatesIni { get; private set; }
        }

        private const string SetupFileName = "CoCPitSetup.exe";

        private ITraceFactory traceFactory;
        private ITrace trace;
        private IUtilities utilities;
        private ISettings settings;
        private object syncRoot = new object();
        private bool loadRunning;

        /// <summary>
        /// Raised on a worker thread when a load started with StartIniLoad(string) has ended.
        /// </summary>
        internal event EventHandler<IniLoadedEventArgs> IniLoaded;

        internal UpdateLoader(ITraceFactory tFactory, IUtilities utils, ISettings settings)
        {
            this.traceFactory = tFactory;
            this.trace = tFactory.GetDebugTracer("UpdLoader");
            this.utilities = utils;
            this.settings = settings;
        }

        /// <summary>
        /// Starts loading the update ini; the result comes with event IniLoaded.
        /// </summary>
        /// <returns>Success; ERROR_INVALID_STATE while a load runs; ERROR_INVALID_PARAMETER
        /// when the settings give no valid address</returns>
        internal SystemErrorCodes StartIniLoad(string installVersion)
        {
            Uri iniUri = this.GetIniUri();
            if (iniUri == null)
            {
                return SystemErrorCodes.ERROR_INVALID_PARAMETER;
            }

            lock (this.syncRoot)
            {
                if (this.loadRunning)
                {
                    return SystemErrorCodes.ERROR_INVALID_STATE;
                }
                this.loadRunning = true;
            }

            ThreadPool.QueueUserWorkItem(delegate { this.LoadIni(iniUri, installVersion); });
            return SystemErrorCodes.Success;
        }

        /// <summary>
        /// Loads the file at once; the setup package is then started.
        /// </summary>
        internal SystemErrorCodes LoadFile(UpdateFile file)
        {
            Uri iniUri = this.GetIniUri();
            if (iniUri == null)
            {
                return SystemErrorCodes.ERROR_INVALID_PARAMETER;
            }

            string fileName = file == UpdateFile.SetupPackage ? SetupFileName : UpdatesIni.UPDATE_INI_NAME;
            string path = this.utilities.GetFullProgrammDataPath(fileName);
            SystemErrorCodes result = FileIOHelper.DownloadFile(new Uri(iniUri, fileName), path, this.DebugOut);
            if (result == SystemErrorCodes.Success && file == UpdateFile.SetupPackage)
            {
                try
                {
                    Process.Start(path);
                }
                catch (Win32Exception ex)
                {
                    this.DebugOut("Setup start failed: " + ex.Message);
                    result = SystemErrorCodes.ERROR_ACCESS_DENIED;
                }
            }
            return result;
        }

        private Uri GetIniUri()
        {
            Uri uri;
            string address = this.settings.RedirectWebUri.GetUri(RedirectWebUriType.upd_update_ini);
            if (!Uri.TryCreate(address, UriKind.Absolute, out uri))
            {
                this.DebugOut("No valid update ini address: " + address);
                return null;
            }
            return uri;
        }

        private void LoadIni(Uri iniUri, string installVersion)
        {
            UpdatesIni ini = new UpdatesIni(this.traceFactory, this.utilities);
            SystemErrorCodes result = FileIOHelper.DownloadFile(iniUri, this.utilities.GetFullProgrammDataPath(UpdatesIni.UPDATE_INI_NAME), this.DebugOut);
            if (result == SystemErrorCodes.Success)
            {
                result = ini.Load(installVersion);
            }

            lock (this.syncRoot)
            {
                this.loadRunning = false;
            }

            EventHandler<IniLoadedEventArgs> loaded = this.IniLoaded;
            if (loaded != null)
            {
                loaded(this, new IniLoadedEventArgs(result, result == SystemErrorCodes.Success ? ini : null));
            }
        }

        private void DebugOut(string log)
        {
            if (this.trace != null)
            {
                this.trace.Writeline(log);
            }
        }
    }
}
