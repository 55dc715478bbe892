/*
 * Rebuilds the toolbar's right-click menu on every call: Populate clears the supplied menu and
 * adds, in fixed order, the unpin entry, a separator, scale up and down, auto-hide, a single
 * docking entry, another separator and exit. Each entry's enabled or checked state is read from
 * the settings, pinning and license objects when the menu is built, and its click handler writes
 * back to those same objects. Most handlers call CloseAllButToolbar before changing anything.
 * Because the menu instance is reused, a second Populate replaces all earlier entries.
 */
namespace A {
    
    
    sealed class ToolbarContextMenuPopulator {
        private global::Interfaces.ISettings settings;

        private global::Interfaces.IInteraction interaction;

        private global::Interfaces.IToolbarInteraction toolbarInteraction;

        private global::Interfaces.ILicenseInformation licenseInformation;

        private global::Interfaces.IPinning pinning;

        /// <summary>
        /// Dependencies are stored without null checks; settings is read on every Populate, and
        /// pinning is used as soon as a non-null item is passed in.
        /// </summary>
        internal ToolbarContextMenuPopulator(global::Interfaces.ISettings settings, global::Interfaces.IInteraction interaction, global::Interfaces.IToolbarInteraction toolbarInteraction, global::Interfaces.IPinning pinning, global::Interfaces.ILicenseInformation licenseInformation) {
            this.settings = settings;
            this.pinning = pinning;
            this.licenseInformation = licenseInformation;
            this.interaction = interaction;
            this.toolbarInteraction = toolbarInteraction;
        }
        
        /// <summary>
        /// Clearing first keeps repeated openings from piling up duplicate entries; the same menu
        /// object that was passed in is returned.
        /// </summary>
        internal global::System.Windows.Controls.ContextMenu Populate(global::System.Windows.Controls.ContextMenu menu, global::Interfaces.IItem item) {
            menu.Items.Clear();
            this.AddUnpinItem(menu, item);
            menu.Items.Add(new System.Windows.Controls.Separator());
            this.AddScaleItems(menu);
            this.AddAutoHideItem(menu);
            this.AddDockingItem(menu);
            menu.Items.Add(new System.Windows.Controls.Separator());
            this.AddExitItem(menu);
            return menu;
        }
        
        private void AddUnpinItem(global::System.Windows.Controls.ContextMenu menu, global::Interfaces.IItem item) {
            global::System.Windows.Controls.MenuItem unpinItem = new System.Windows.Controls.MenuItem();
            unpinItem.Header = global::A.PV.A(1);
            // The lambda captures the item passed to this call, so each rebuild binds unpinning to
            // the current item.
            unpinItem.Click += (sender, args) => {
                this.toolbarInteraction.CloseAllButToolbar();
                this.pinning.UnPin(item);
            };
            menu.Items.Add(unpinItem);
            // The entry is disabled only when an item is given and is not pinned; with a null item
            // it stays enabled.
            if ((item != null) && (this.pinning.IsPinned(item) == false)) {
                unpinItem.IsEnabled = false;
            }
        }
        
        private void AddDockingItem(global::System.Windows.Controls.ContextMenu menu) {
            // Only the opposite side is offered: when docked left the entry docks right, and for
            // any other position it docks left.
            if ((this.settings.ToolbarDockingPosition == global::Interfaces.ToolBarPosition.Left)) {
                global::System.Windows.Controls.MenuItem dockRightItem = new System.Windows.Controls.MenuItem();
                dockRightItem.Header = global::A.PV.A(50);
                dockRightItem.Click += new global::System.Windows.RoutedEventHandler(this.OnDockRightClick);
                menu.Items.Add(dockRightItem);
                return;
            }
            global::System.Windows.Controls.MenuItem dockLeftItem = new System.Windows.Controls.MenuItem();
            dockLeftItem.Header = global::A.PV.A(79);
            dockLeftItem.Click += new global::System.Windows.RoutedEventHandler(this.OnDockLeftClick);
            menu.Items.Add(dockLeftItem);
        }
        
        private void AddAutoHideItem(global::System.Windows.Controls.ContextMenu menu) {
            global::System.Windows.Controls.MenuItem autoHideItem = new global::System.Windows.Controls.MenuItem();
            autoHideItem.Header = global::A.PV.A(106);
            // IsCheckable makes WPF flip IsChecked before raising Click, so the handler stores the
            // new state.
            autoHideItem.Click += (sender, args) => {
                this.toolbarInteraction.CloseAllButToolbar();
                this.settings.AutoHideToolbar = autoHideItem.IsChecked;
            };
            autoHideItem.IsCheckable = true;
            menu.Items.Add(autoHideItem);
            // Setting IsChecked in code does not raise Click, so filling in the current value here
            // does not write back to settings.
            autoHideItem.IsChecked = this.settings.AutoHideToolbar;
        }
        
        private void AddScaleItems(global::System.Windows.Controls.ContextMenu menu) {
            global::System.Windows.Controls.MenuItem increaseItem = new global::System.Windows.Controls.MenuItem();
            increaseItem.Header = global::A.PV.A(151);
            increaseItem.Click += (sender, args) => {
                // The license is checked again at click time, because it may have changed since
                // the menu was built.
                if ((this.licenseInformation.AreWeInALicenseValidState(new global::Interfaces.LicState[0]) == false)) {
                    return;
                }
                this.settings.IncreaseScaleFactor();
                // After each step the entry disables itself once no further increase is possible;
                // the decrease entry keeps its state until the next rebuild.
                increaseItem.IsEnabled = this.settings.CanScaleBeIncreased();
            };
            menu.Items.Add(increaseItem);
            // Enabled only when the scale can still grow and the license check passes; both are
            // evaluated once, at build time.
            increaseItem.IsEnabled = (this.settings.CanScaleBeIncreased() && this.licenseInformation.AreWeInALicenseValidState(new global::Interfaces.LicState[0]));
            
            global::System.Windows.Controls.MenuItem decreaseItem = new global::System.Windows.Controls.MenuItem();
            decreaseItem.Header = global::A.PV.A(180);
            decreaseItem.Click += (sender, args) => {
                if ((this.licenseInformation.AreWeInALicenseValidState(new global::Interfaces.LicState[0]) == false)) {
                    return;
                }
                // Mirrors the increase handler, with the same license guard and self-disabling
                // once the scale cannot shrink further.
                this.settings.DescreaseScaleFactor();
                decreaseItem.IsEnabled = this.settings.CanScaleBeDecreased();
            };
            menu.Items.Add(decreaseItem);
            decreaseItem.IsEnabled = (this.settings.CanScaleBeDecreased() && this.licenseInformation.AreWeInALicenseValidState(new global::Interfaces.LicState[0]));
        }
        
        private void AddExitItem(global::System.Windows.Controls.ContextMenu menu) {
            global::System.Windows.Controls.MenuItem exitItem = new System.Windows.Controls.MenuItem();
            exitItem.Header = global::A.PV.A(211);
            exitItem.Click += new global::System.Windows.RoutedEventHandler(ToolbarContextMenuPopulator.OnExitClick);
            menu.Items.Add(exitItem);
        }
        
        private void OnDockRightClick(object sender, global::System.Windows.RoutedEventArgs args) {
            this.toolbarInteraction.CloseAllButToolbar();
            this.settings.ToolbarDockingPosition = global::Interfaces.ToolBarPosition.Right;
        }
        
        private void OnDockLeftClick(object sender, global::System.Windows.RoutedEventArgs args) {
            this.toolbarInteraction.CloseAllButToolbar();
            this.settings.ToolbarDockingPosition = global::Interfaces.ToolBarPosition.Left;
        }
        
        /// <summary>
        /// Static because it needs no instance state; it shuts down the whole WPF application, not
        /// just the toolbar.
        /// </summary>
        private static void OnExitClick(object sender, global::System.Windows.RoutedEventArgs args) {
            global::System.Windows.Application.Current.Shutdown();
        }
    }
}
