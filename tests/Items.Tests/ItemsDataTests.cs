using System;
using System.Collections.Generic;
using System.Windows;
using Fendavel.CommonUtils;
using HardDiskInformationSource;
using Interfaces;
using Item;
using MInfraIS3IF.Info;
using Shared.Tests;
using Xunit;

namespace Items.Tests
{
    /// <summary>
    /// J10: what a hard drive tile shows of a disk (SMART health, warnings, values) and how a
    /// refreshed disk is merged into the shown one.
    /// </summary>
    public sealed class ItemsDataTests
    {
        private static HardDiskInformation Disk(HealthState state, HealthReason reason, HardDiskInformation.ValidFields valid)
        {
            HardDiskInformation disk = new HardDiskInformation();
            disk.ID = new Guid("0b6c1b49-7e53-4d8e-8a3a-7f0f3a7d2c11");
            disk.DriveID = 1;
            disk.DriveLetters = new List<string> { "C:", "D:" };
            disk.SmartAvailable = true;
            disk.Health = SMARTHealth.Create(state);
            disk.Health.Reason = reason;
            disk.TemperatureInCelcius = 56;
            disk.RevolutionsPerMin = 7200;
            disk.Capacity = 2048;
            disk.WhichSmartValuesAreValid = valid;
            return disk;
        }

        private static IUtilities Utils()
        {
            return new Utilities.Utilities(new EmptyTraceFactory(), null);
        }

        [Fact]
        public void ADiskShowsItsHealthWarningsAndOnlyItsValidValues()
        {
            HardDriveItemData data = new HardDriveItemData(
                Disk(HealthState.critical, HealthReason.TemperatureAbove54Degree | HealthReason.SurfaceWithReallocations,
                     HardDiskInformation.ValidFields.Temperature | HardDiskInformation.ValidFields.Capacity),
                Utils());

            Assert.Equal(ImagesEnum.SmartStarRed, data.SmartState.Value);
            Assert.True(data.HealthProblem.Value);
            Assert.False(data.HealthInfo.Value);
            Assert.Equal(Visibility.Visible, data.TemperatureAbove54Degree.Value);
            Assert.Equal(Visibility.Visible, data.SectorWarning.Value);
            Assert.True(data.TemperatureWarningRedText.Value);
            Assert.Equal(ImagesEnum.i91_Achtung, data.StatusImage.Value);
            Assert.Equal("Drive1", data.DriveID.Value);
            Assert.Equal("C:\n\tD:", data.DriveLetter.Value);
            Assert.Equal(Visibility.Visible, data.TempVis.Value);
            Assert.Equal(Visibility.Collapsed, data.RotationsVis.Value);
            Assert.Equal("56 °C", data.SmartTemperature.Value);
            Assert.Equal("-", data.SmartRotations.Value);
            Assert.Equal("2 GB", data.Capacity.Value.Replace(",", "."));
        }

        [Fact]
        public void InfoReasonsWarnWithoutAProblemAndNoSmartShowsNoWarning()
        {
            HardDriveItemData cool = new HardDriveItemData(
                Disk(HealthState.alert, HealthReason.TemperatureBelove15Degree, HardDiskInformation.ValidFields.None), Utils());
            Assert.True(cool.HealthInfo.Value);
            Assert.False(cool.HealthProblem.Value);
            Assert.Equal(Visibility.Visible, cool.TemperatureBelow15Warning.Value);
            Assert.Equal(ImagesEnum.i07_Infos, cool.StatusImage.Value);
            Assert.Equal(ImagesEnum.SmartStarYellow, cool.SmartState.Value);

            HardDiskInformation noSmart = Disk(HealthState.critical, HealthReason.SurfaceWithReallocations, HardDiskInformation.ValidFields.Temperature);
            noSmart.SmartAvailable = false;
            HardDriveItemData data = new HardDriveItemData(noSmart, Utils());
            Assert.Equal(Visibility.Collapsed, data.SmartStateVisibility.Value);
            Assert.Equal(Visibility.Collapsed, data.SectorWarning.Value);
            Assert.False(data.HealthProblem.Value);
            // The star still follows the health state.
            Assert.Equal(ImagesEnum.SmartStarRed, data.SmartState.Value);
        }

        [Fact]
        public void FillFromTakesTheRefreshedDiskAndTellsWhetherAnythingChanged()
        {
            HardDriveItemData shown = new HardDriveItemData(
                Disk(HealthState.good, HealthReason.unknown, HardDiskInformation.ValidFields.Temperature), Utils());
            HardDriveItemData same = new HardDriveItemData(
                Disk(HealthState.good, HealthReason.unknown, HardDiskInformation.ValidFields.Temperature), Utils());
            Assert.False(shown.FillFrom(same));

            HardDriveItemData hot = new HardDriveItemData(
                Disk(HealthState.critical, HealthReason.TemperatureAbove54Degree, HardDiskInformation.ValidFields.Temperature), Utils());
            Assert.True(shown.FillFrom(hot));
            Assert.Equal(ImagesEnum.SmartStarRed, shown.SmartState.Value);
            Assert.Equal(Visibility.Visible, shown.TemperatureAbove54Degree.Value);
            Assert.True(shown.HealthProblem.Value);
        }

        [Fact]
        public void DetectionStatesShowTheirOverlayAndHideTheHealthWarnings()
        {
            HardDriveItemData data = new HardDriveItemData(
                Disk(HealthState.critical, HealthReason.SurfaceWithReallocations, HardDiskInformation.ValidFields.None), Utils());

            data.SetDetectionState(ItemDetectionState.DetectionInProgress);
            Assert.False(data.IsSmartAvailable.Value);
            Assert.Equal(Visibility.Visible, data.InDetection.Value);
            Assert.Equal(Visibility.Collapsed, data.SectorWarning.Value);
            Assert.Equal(ImagesEnum.Spinner, data.StatusImage.Value);

            data.SetDetectionState(ItemDetectionState.NotDetected);
            Assert.Equal(Visibility.Collapsed, data.InDetection.Value);
            Assert.Equal(Visibility.Visible, data.NotDetected.Value);
            Assert.Equal(ImagesEnum.i92_Fehler, data.StatusImage.Value);
        }

        [Fact]
        public void ADriveShowsItsSizesAndDetailsOnlyWhenAvailable()
        {
            Guid id = new Guid("5a0f5d1e-2b7c-4f4e-9f4a-3c2d1e0f9a88");
            DriveItemData pending = new DriveItemData(Utils(), id, Guid.Empty, "System", "C", 3L << 30, 1L << 30, 2L << 30, ItemDetectionState.Pending);
            Assert.Equal("(C:)", pending.DriveLetterDisplayed.Value);
            Assert.Equal(string.Format("{0:F}", 3.0), pending.Capacity.Value);
            Assert.Equal(string.Format("{0:F}", 1.0), pending.Free.Value);
            Assert.Equal(Visibility.Visible, pending.InDetection.Value);
            Assert.Equal(Visibility.Collapsed, pending.DetailsAvailable.Value);

            DriveItemData available = new DriveItemData(Utils(), id, Guid.Empty, "System", "C", 3L << 30, 1L << 29, 2L << 30, ItemDetectionState.DriveAvailable);
            Assert.True(pending.FillFrom(available));
            Assert.Equal(Visibility.Collapsed, pending.InDetection.Value);
            Assert.Equal(Visibility.Visible, pending.DetailsAvailable.Value);
            Assert.Equal(string.Format("{0:F}", 0.5), pending.Free.Value);
            Assert.False(pending.FillFrom(available));
        }

        [Fact]
        public void TheNMCommandsAnchorShowsAnAvailableUpdateOverItsProgramState()
        {
            bool updateAvailable = false;
            EventHandler<GenericEventArgs<INMUpdateCheckState>> updateChanged = null;
            Fake<INMUpdateCheckState> checkState = new Fake<INMUpdateCheckState>().On("get_UpdateAvailable", a => updateAvailable);
            Fake<INMUpdateManager> updateManager = new Fake<INMUpdateManager>()
                .On("GetUpdateCheckState", a => checkState.Object)
                .On("add_UpdateCheckStateChanged", a => { updateChanged = (EventHandler<GenericEventArgs<INMUpdateCheckState>>)a[0]; return null; });

            using (NMRemoteCommand.NMInteraction nm = new NMRemoteCommand.NMInteraction(new EmptyTraceFactory(), null, TimeSpan.FromMinutes(1)))
            {
                NMInteractionState state = new NMInteractionState(nm, updateManager.Object);
                Assert.Equal(ImagesEnum.ClosedOverlay, state.StateImage.Value);
                Assert.Equal(Visibility.Visible, state.StateImageVisibility.Value);
                Assert.Equal(Visibility.Collapsed, state.NMUpdatAvailableVisibility.Value);

                updateAvailable = true;
                updateChanged(updateManager.Object, new GenericEventArgs<INMUpdateCheckState>(checkState.Object));
                Assert.Equal(ImagesEnum.AttentionOverlay, state.StateImage.Value);
                Assert.Equal(Visibility.Collapsed, state.StateImageVisibility.Value);
                Assert.Equal(Visibility.Visible, state.NMUpdatAvailableVisibility.Value);
            }
        }
    }
}
