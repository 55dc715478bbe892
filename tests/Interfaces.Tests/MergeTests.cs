using System;
using System.Collections.Generic;
using System.Reflection;
using ViewHelper;
using Shared.Tests;
using Xunit;

namespace Interfaces.Tests
{
    /// <summary>
    /// A network device built the way the parameterless constructor asks: every MViewType set
    /// before FillFrom runs.
    /// </summary>
    internal sealed class Device : BaseRouterNWDData
    {
        public Device(string name)
        {
            foreach (PropertyInfo p in typeof(BaseRouterNWDData).GetProperties())
            {
                if (p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(MViewType<>) && p.CanWrite)
                {
                    p.SetValue(this, Activator.CreateInstance(p.PropertyType));
                }
            }
            Name.Value = name;
        }
    }

    public class MergeTests
    {
        [Fact]
        public void MViewTypeMergeTakesANewValueAndOnlyEverSetsTheFlag()
        {
            var value = new MViewType<string>(value: "a");
            var raised = new List<string>();
            value.PropertyChanged += (s, e) => raised.Add(e.PropertyName);
            bool changed = false;

            Assert.False(value.Merge("a", ref changed));
            Assert.False(changed);
            Assert.Empty(raised);

            Assert.True(value.Merge("b", ref changed));
            Assert.Equal("b", value.Value);
            Assert.Equal(new[] { "Value" }, raised);

            Assert.False(value.Merge("b", ref changed));
            Assert.True(changed);
        }

        [Fact]
        public void BaseItemDataFillFromTakesTheHiddenOverlay()
        {
            var target = new BaseItemData();
            var source = new BaseItemData();
            source.SetHiddenOverlayError();
            bool changed = false;

            Assert.True(target.FillFrom(source, ref changed));
            Assert.True(changed);
            changed = false;
            Assert.False(target.FillFrom(source, ref changed));
            Assert.False(changed);
        }

        [Fact]
        public void NetworkDeviceFillFromReportsAChangeOfAnyProperty()
        {
            var shown = new Device("nas");
            // Only the first merged property differs; the later merges must not hide it.
            var update = new Device("nas");
            update.DetectionState.Value = ItemDetectionState.NotDetected;
            Assert.True(shown.FillFrom(update, null, null));
            Assert.Equal(ItemDetectionState.NotDetected, shown.DetectionState.Value);

            update = new Device("nas2");
            update.DetectionState.Value = ItemDetectionState.NotDetected;
            Assert.True(shown.FillFrom(update, null, null));
            Assert.Equal("nas2", shown.Name.Value);

            update = new Device("nas2");
            update.DetectionState.Value = ItemDetectionState.NotDetected;
            Assert.False(shown.FillFrom(update, null, null));
        }

        [Fact]
        public void RouterFillFromMergesItsOwnData()
        {
            var shown = new Device("box");
            var update = new Device("box");
            update.ExternalIPAddress.Value = "192.0.2.1";

            Assert.True(shown.FillFrom(update, null, null));
            Assert.Equal("192.0.2.1", shown.ExternalIPAddress.Value);
        }

        [Fact]
        public void AGatewayKeepsItsImageAndDescription()
        {
            var shown = new Device("box");
            shown.IsNetworkGateway.Value = true;
            shown.Image.Value = ImagesEnum.i14_ModemRouter;
            shown.Description.Value = "Network Gateway";

            var update = new Device("box");
            update.Image.Value = ImagesEnum.i12_Computer;
            update.Description.Value = "Network device";

            Assert.False(shown.FillFrom(update, null, null));
            Assert.True(shown.IsNetworkGateway.Value);
            Assert.Equal(ImagesEnum.i14_ModemRouter, shown.Image.Value);
            Assert.Equal("Network Gateway", shown.Description.Value);
        }

        [Fact]
        public void ShareFillFromReportsAChangedComment()
        {
            var utils = new global::Utilities.Utilities(new Fake<Fendavel.CommonUtils.ITraceFactory>().Object, null);
            Guid device = Guid.NewGuid();
            var shown = new ShareData(new Fendavel.MInfraIS2.Info.NBShare { Name = "music", Comment = "old" }, device, utils, "192.0.2.5");

            Assert.True(shown.FillFrom(new ShareData(new Fendavel.MInfraIS2.Info.NBShare { Name = "music", Comment = "new" }, device, utils, "192.0.2.5"), utils));
            Assert.Equal("new", shown.Comment.Value);
            Assert.False(shown.FillFrom(new ShareData(new Fendavel.MInfraIS2.Info.NBShare { Name = "music", Comment = "new" }, device, utils, "192.0.2.5"), utils));
        }
    }
}
