using System;
using System.ComponentModel;
using Interfaces;
using Fendavel.CommonUtils;

namespace Item
{
    /// <summary>
    /// The settings entry of the menu. Its view edits the settings object directly; a change of
    /// the autostart flag there sets or removes the autostart link.
    /// </summary>
    public sealed class SettingsItem : BaseItem
    {
        private ICommandFactory _commandFactory;
        private Guid _id;
        private IAutostart _autostart;
        private ILicenseInformation _license;
        private bool _autostartApplied;

        public SettingsItem(IPinning manager, IInteraction interaction, ICommandFactory commandFactory, Guid ID, string name, ISettings settings, IUtilities utils, ITraceFactory tFactory, IAutostart autostart, ILicenseInformation license)
            : base(manager, interaction, utils, tFactory, settings, ItemType.SettingsItem)
        {
            _commandFactory = commandFactory;
            _id = ID;
            Name = name;
            _autostart = autostart;
            _license = license;
            _tracer = tFactory.GetDebugTracer("SettingsItem");
            _autostartApplied = settings.IsAutoStartEnabled;
        }

        public string Name { get; private set; }

        public ISettings Settings
        {
            get { return _settings; }
        }

        /// <summary>
        /// Pins the settings entry to the toolbar, from where it opens the settings again.
        /// </summary>
        public void ShowAssistant(IViewItem viewItem)
        {
            Pin();
        }

        /// <summary>
        /// Follows the settings edited in the view; subscribing again replaces the earlier
        /// subscription, so several views apply a change once.
        /// </summary>
        public void RegisterHandlersForChilds()
        {
            _settings.PropertyChanged -= SettingsPropertyChanged;
            _settings.PropertyChanged += SettingsPropertyChanged;
        }

        private void SettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            bool enabled = _settings.IsAutoStartEnabled;
            if (enabled == _autostartApplied)
            {
                return;
            }
            _autostartApplied = enabled;
            bool result = _autostart.SetStartOnWindowsStartInUserAutostart(enabled);
            _tracer.Writeline("autostart {0}: {1}", enabled, result);
        }

        public override IViewItem GetKachel(int layer)
        {
            return new SettingsContent(this, layer, _utils.GetNextUniqueValue(), _settings);
        }

        public override IViewItem GetContent(int layer)
        {
            return new SettingsContent(this, layer, _utils.GetNextUniqueValue(), _settings);
        }

        public override IViewItem GetList(int layer)
        {
            return new SettingsContent(this, layer, _utils.GetNextUniqueValue(), _settings);
        }

        public override Guid GetID()
        {
            return _id;
        }

        public override IItem FillFrom(IItem item)
        {
            throw new NotSupportedException();
        }

        public override void Dispose()
        {
            _settings.PropertyChanged -= SettingsPropertyChanged;
            base.Dispose();
        }
    }
}
