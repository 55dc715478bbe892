/*
 * Builds CommandDelegate values for user actions: opening explorers, browsers, a media player,
 * system dialogs and web pages, mounting shares, and update or reinstall steps. Each method
 * returns a delegate instead of acting, so the action runs only when a caller executes it, for
 * example through IInteraction.Execute.
 */
using Common;

namespace Interfaces
{
    public interface ICommandFactory
    {
        CommandDelegate OpenInExplorer(string uri);
        CommandDelegate OpenFileExplorer();
        CommandDelegate OpenInMediaPlayer(string ip);
        CommandDelegate OpenInternetExplorer();
        CommandDelegate OpenDefaultBrowser();
        CommandDelegate OpenDefaultBrowser(string uri);
        CommandDelegate OpenSystemInformationDlg();
        CommandDelegate MountShare(string uri);
        CommandDelegate InstallNetzManager();
        CommandDelegate OpenFendavelWebsite();
        CommandDelegate OpenCocpitWebshopInfo();
        CommandDelegate OpenCocpitWebshopHelp();
        CommandDelegate OpenNMLandingPage();
        CommandDelegate StartCocpitUpdate();
        CommandDelegate OpenCocpitUpdate();
        CommandDelegate ShowReinstallMsg();
        CommandDelegate OpenInternetOptions();
        CommandDelegate OpenUpdateSettings();
        CommandDelegate OpenFacebookWebsite();
    }
}
