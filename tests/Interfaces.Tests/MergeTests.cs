using System;
using System.Collections.Generic;
using ViewHelper;
using Xunit;

namespace Interfaces.Tests
{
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
    }
}
