using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media;
using Fendavel.CommonUtils;
using Interfaces;
using Shared.Tests;
using Xunit;

namespace Settings.Tests
{
    /// <summary>
    /// J15: the settings are read from settings.bin in the data folder when built and written back
    /// when disposed. One class, because the settings dictionary is shared by all instances.
    /// </summary>
    public sealed class SettingsTests : IDisposable
    {
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "SettingsTests" + Guid.NewGuid().ToString("N"));
        private readonly IUtilities m_utils;

        public SettingsTests()
        {
            Directory.CreateDirectory(m_dir);
            m_utils = new Fake<IUtilities>().On("GetFullProgrammDataPath", a => Path.Combine(m_dir, (string)a[0])).Object;
        }

        public void Dispose()
        {
            Directory.Delete(m_dir, true);
        }

        private global::Settings.Settings Load()
        {
            return new global::Settings.Settings(new EmptyTraceFactory(), new global::Persistence.Persistence(m_utils), m_utils);
        }

        [Fact]
        public void ChangedSettingsAreSavedAndLoadedBack()
        {
            var settings = Load();
            settings.AutoHideToolbar = true;
            settings.ToolbarDockLeft = true;
            settings.IncreaseScaleFactor();
            settings.DropShadowEffectColor = Color.FromArgb(0x66, 0x10, 0x20, 0x30);
            settings.LastOnlineUpdateCheck = new DateTime(2026, 12, 1);
            settings.Dispose();
            Assert.True(File.Exists(Path.Combine(m_dir, "settings.bin")));

            var loaded = Load();
            Assert.True(loaded.AutoHideToolbar);
            Assert.Equal(ToolBarPosition.Left, loaded.ToolbarDockingPosition);
            Assert.Equal(1.2, loaded.ScaleFactor, 5);
            Assert.Equal(Color.FromArgb(0x66, 0x10, 0x20, 0x30), loaded.DropShadowEffectColor);
            Assert.Equal(new DateTime(2026, 12, 1), loaded.LastOnlineUpdateCheck);
            Assert.False(loaded.ShowPinnedItemsWhenDetectedOnly);
            Assert.False(loaded.IsFirstStart);
        }

        [Fact]
        public void MissingOrDamagedSettingsFileGivesTheDefaults()
        {
            var settings = Load();
            Assert.False(settings.AutoHideToolbar);
            Assert.Equal(ToolBarPosition.Right, settings.ToolbarDockingPosition);
            Assert.Equal(7u, settings.UpdateNextLoadInterval);

            File.WriteAllBytes(Path.Combine(m_dir, "settings.bin"), new byte[] { 0, 1, 2, 3, 4, 5 });
            settings = Load();
            Assert.True(settings.IsAutoStartEnabled);
            Assert.Equal(DateTime.MinValue, settings.LastOnlineUpdateCheck);
            // the damaged file is replaced by the next save
            settings.AutoHideToolbar = true;
            settings.Dispose();
            Assert.True(Load().AutoHideToolbar);
        }

        [Fact]
        public void ScaleStepsStopAtTheirBounds()
        {
            var settings = Load();
            var changed = new List<string>();
            settings.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            while (settings.CanScaleBeIncreased())
            {
                settings.IncreaseScaleFactor();
            }
            Assert.Equal(1.5, settings.ScaleFactor, 5);
            settings.IncreaseScaleFactor();
            Assert.Equal(1.5, settings.ScaleFactor, 5);
            while (settings.CanScaleBeDecreased())
            {
                settings.DescreaseScaleFactor();
            }
            Assert.Equal(1.0, settings.ScaleFactor, 5);
            Assert.Equal(9, changed.Count);
        }
    }
}
