using System;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Fendavel.CommonUtils;
using Fendavel.OS;
using Interfaces;

namespace NMUpdateManager
{
    /// <summary>
    /// Loads the connection manager's update ini and its installer from the update server. The
    /// server address is the application setting NMUpdateServerBaseURL, else
    /// Fendavel.MSystemHlp.Config.UpdateServerBaseURL.
    /// </summary>
    public sealed class UpdateDownload
    {
        public static readonly String InstallerUpdateFileName = "setup.exe";

        private ITraceFactory   m_traceFactory;
        private ITrace          m_debugTracer;
        private IUtilities      m_utilities;
        private Uri             m_serverBaseUri;
        private object          m_checkLock = new Object();
        private bool            m_isCheckRunning = false;

        /// <summary>
        /// fired on a worker thread when an update check has ended
        /// </summary>
        public event EventHandler<UpdateDownloadDoneEventArgs> UpdateDone;

        public UpdateDownload(ITraceFactory tFactory, IUtilities utils)
        {
            m_traceFactory  = tFactory;
            m_debugTracer   = tFactory.GetDebugTracer("NMUpdDL");
            m_utilities     = utils;

            String baseUrl  = ConfigurationManager.AppSettings["NMUpdateServerBaseURL"];
            m_serverBaseUri = new Uri(String.IsNullOrEmpty(baseUrl) ? Fendavel.MSystemHlp.Config.UpdateServerBaseURL : baseUrl);
        }

        /// <summary>
        /// starts loading the update ini; the result comes with UpdateDone
        /// </summary>
        /// <returns>NoError, or ERROR_INVALID_STATE while a check is running</returns>
        public SystemErrorCodes StartUpdateCheck(String verString)
        {
            lock(m_checkLock)
            {
                if(m_isCheckRunning)
                    return SystemErrorCodes.ERROR_INVALID_STATE;
                m_isCheckRunning = true;
            }

            ThreadPool.QueueUserWorkItem(delegate { this.CheckWorker(verString); });
            return SystemErrorCodes.NoError;
        }

        /// <summary>
        /// loads the file from the update server beside the update ini and starts it
        /// </summary>
        public SystemErrorCodes StartUpdateDownload(String fileName)
        {
            String iniPath;
            SystemErrorCodes eC = new NMUpdatesIni(m_traceFactory, m_utilities).GetFullIniPath(out iniPath);
            if(SystemErrorCodes.NoError != eC)
                return eC;

            String filePath = Path.Combine(Path.GetDirectoryName(iniPath), fileName);
            eC = FileIOHelper.DownloadFile(new Uri(m_serverBaseUri, fileName), filePath, ErrorOut);
            if(SystemErrorCodes.NoError == eC)
            {
                try
                {
                    Process.Start(filePath);
                }
                catch(Win32Exception ex)
                {
                    ErrorOut("StartUpdateDownload, start failed: " + ex.Message);
                    eC = SystemErrorCodes.ERROR_ACCESS_DENIED;
                }
            }
            return eC;
        }

        private void CheckWorker(String verString)
        {
            NMUpdatesIni ini = new NMUpdatesIni(m_traceFactory, m_utilities);
            String iniPath;
            SystemErrorCodes eC = ini.GetFullIniPath(out iniPath);
            if(SystemErrorCodes.NoError == eC)
                eC = FileIOHelper.DownloadFile(new Uri(m_serverBaseUri, NMUpdatesIni.UPDATE_INI_NAME), iniPath, ErrorOut);
            if(SystemErrorCodes.NoError == eC)
                eC = ini.Load(verString);

            lock(m_checkLock)
            {
                m_isCheckRunning = false;
            }

            EventHandler<UpdateDownloadDoneEventArgs> updateDone = UpdateDone;
            if(updateDone != null)
                updateDone(this, new UpdateDownloadDoneEventArgs(eC, SystemErrorCodes.NoError == eC ? ini : null));
        }

        private void ErrorOut(String errorMessage)
        {
            if(m_debugTracer != null)
                m_debugTracer.Writeline(errorMessage);
        }
    }
}
