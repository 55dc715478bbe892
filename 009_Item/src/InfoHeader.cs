using System.Windows.Input;
using Interfaces;

namespace Item
{
    /// <summary>
    /// Header of the information list: licence key entry and deactivation, update check and the
    /// web links. The item's licence view is brought up to date when the header is shown.
    /// </summary>
    public sealed class InfoHeader : Header.HeaderViewItem, ICommand
    {
        InfoItem _InfoItem;
        public InfoHeader(InfoItem InfoItem, int layer, long ID, ISettings settings)
            : base(InfoItem, layer, ID, settings, SubContentType.Subwindow)
        {
            _InfoItem = InfoItem;
            RegisterHandler("ExecuteLicenceState", () => _InfoItem.ExecuteLicenceState(this));
            RegisterHandler("DeactivateLincence", () => _InfoItem.DeactivateLincence(this));
            RegisterHandler("CheckUpdate", () => _InfoItem.CheckUpdate(this));
            RegisterHandler("OpenCocpitUpdate", () => _InfoItem.OpenCocpitUpdate(this));
            RegisterHandler("DoCocpitUpdateCommand", () => _InfoItem.DoCocpitUpdateCommand(this));
            RegisterHandler("OpenFendavelWebsite", () => _InfoItem.OpenFendavelWebsite(this));
            RegisterHandler("OpenFaceBook", () => _InfoItem.OpenFaceBook(this));
            RegisterHandler("ExecuteCocpitWebSite", () => _InfoItem.ExecuteCocpitWebSite(this));
            _InfoItem.ApplyWhenInfoItemIsVisible();
            _InfoItem.ApplyUpdateStatusFromWANState();
        }

        public InfoItem Data
        {
            get { return _InfoItem; }
        }
    }
}
