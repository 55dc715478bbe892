using System;
using System.Diagnostics;
using System.Windows;

using Interfaces;

using Fendavel.CommonUtils;
using Fendavel.Shell;

namespace Adaptors
{
    /// <summary>
    /// The commands the items and windows hand to IInteraction: programs and system dialogs to
    /// start, web pages (addresses from ISettings.RedirectWebUri) to open, updates to start.
    /// </summary>
    public sealed class CommandFactory : ICommandFactory
    {
        private ITrace m_trace;
        private ISettings m_settings;
        private IUpdateManager m_updateManager;
        private INMUpdateManager m_nmUpdateManager;

        public CommandFactory(ITraceFactory tFactory, ISettings settings, IUpdateManager updateManager, INMUpdateManager nmUpdateManager)
        {
            m_trace = tFactory.GetDebugTracer(nameof(CommandFactory));
            m_settings = settings;
            m_updateManager = updateManager;
            m_nmUpdateManager = nmUpdateManager;
        }

        public CommandDelegate OpenInExplorer(string uri)
        {
            return () => Start("explorer.exe", "\"" + uri + "\"");
        }

        public CommandDelegate OpenFileExplorer()
        {
            return () => Start("explorer.exe", String.Empty);
        }

        /// <summary>
        /// The media player lists the media servers of the network itself.
        /// </summary>
        public CommandDelegate OpenInMediaPlayer(string ip)
        {
            return () =>
            {
                m_trace.Writeline("OpenInMediaPlayer {0}", ip);
                Start("wmplayer.exe", String.Empty);
            };
        }

        public CommandDelegate OpenInternetExplorer()
        {
            return () => Browser.StartInternetExplorer(GetUri(RedirectWebUriType.ui_home_ie), false);
        }

        public CommandDelegate OpenDefaultBrowser()
        {
            return OpenDefaultBrowser(RedirectWebUriType.ui_home_defb);
        }

        public CommandDelegate OpenDefaultBrowser(string uri)
        {
            return () => Browser.StartDefaultBrowser(uri, false);
        }

        public CommandDelegate OpenSystemInformationDlg()
        {
            return () => SystemControlPanel.OpenSystemInformationDlg();
        }

        /// <summary>
        /// Connects the share to the next free drive letter.
        /// </summary>
        public CommandDelegate MountShare(string uri)
        {
            return () => Start("net.exe", "use * \"" + uri + "\"");
        }

        /// <summary>
        /// Fetches and starts the connection manager's installer; when that fails, its download
        /// page is opened.
        /// </summary>
        public CommandDelegate InstallNetzManager()
        {
            return () =>
            {
                NMUpdateStatus status = m_nmUpdateManager.StartUpdate();
                m_trace.Writeline("InstallNetzManager {0}", status);
                if (status != NMUpdateStatus.Success)
                {
                    OpenDefaultBrowser(RedirectWebUriType.ui_nm_notinstalled)();
                }
            };
        }

        public CommandDelegate OpenFendavelWebsite()
        {
            return OpenDefaultBrowser(RedirectWebUriType.ui_home_info);
        }

        public CommandDelegate OpenCocpitWebshopInfo()
        {
            return OpenDefaultBrowser(RedirectWebUriType.ui_shop_info);
        }

        public CommandDelegate OpenCocpitWebshopHelp()
        {
            return OpenDefaultBrowser(RedirectWebUriType.hlp_shop);
        }

        public CommandDelegate OpenNMLandingPage()
        {
            return OpenDefaultBrowser(RedirectWebUriType.ui_nm_notinstalled);
        }

        /// <summary>
        /// Starts the downloaded program update; when that fails, the page about the failed
        /// update start is opened.
        /// </summary>
        public CommandDelegate StartCocpitUpdate()
        {
            return () =>
            {
                UpdateStatus status = m_updateManager.StartUpdate();
                m_trace.Writeline("StartCocpitUpdate {0}", status);
                if (status != UpdateStatus.Success)
                {
                    OpenDefaultBrowser(RedirectWebUriType.upd_update_start_error)();
                }
            };
        }

        public CommandDelegate OpenCocpitUpdate()
        {
            return OpenDefaultBrowser(RedirectWebUriType.ui_update_info);
        }

        public CommandDelegate ShowReinstallMsg()
        {
            return () => MessageBox.Show("This version does not fit the installed components. Please install CoCPit again.",
                                         "CoCPit", MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        public CommandDelegate OpenInternetOptions()
        {
            return () => SystemControlPanel.OpenInternetSettingsDlg();
        }

        public CommandDelegate OpenUpdateSettings()
        {
            return () => SystemControlPanel.OpenWindowsUpdateDlg();
        }

        public CommandDelegate OpenFacebookWebsite()
        {
            return OpenDefaultBrowser(RedirectWebUriType.ui_facebook);
        }

        private CommandDelegate OpenDefaultBrowser(RedirectWebUriType type)
        {
            return () => Browser.StartDefaultBrowser(GetUri(type), false);
        }

        private string GetUri(RedirectWebUriType type)
        {
            return m_settings.RedirectWebUri.GetUri(type);
        }

        private void Start(string fileName, string arguments)
        {
            m_trace.Writeline("{0} {1}", fileName, arguments);
            try
            {
                // Through the shell, which also finds programs registered outside the search path
                // (the media player).
                Process.Start(fileName, arguments);
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                m_trace.TraceException(ex);
            }
        }
    }
}
