using System;
using System.Collections.Generic;
using Fendavel.CommonUtils;
using Shared.Tests;
using Xunit;

namespace Interfaces.Tests
{
    public class UtilitiesTests
    {
        private static Fake<IItem> Item(string name)
        {
            var item = new Fake<IItem>();
            item.On("ToString", a => name);
            return item;
        }

        [Fact]
        public void MergeKeepsTheShownItemsAndThePinnedOnesThatAreGone()
        {
            var utils = new global::Utilities.Utilities(new Fake<ITraceFactory>().Object, null);
            Fake<IItem> shown = Item("shown"), fresh = Item("fresh"), added = Item("added");
            Fake<IItem> gonePinned = Item("gonePinned"), goneUnpinned = Item("goneUnpinned");
            Guid a = Guid.NewGuid(), b = Guid.NewGuid(), c = Guid.NewGuid(), d = Guid.NewGuid();
            var pinning = new Fake<IPinning>().On("IsPinned", args => args[0] == (object)gonePinned.Object);

            var from = new Dictionary<Guid, IItem> { { a, fresh.Object }, { b, added.Object } };
            var to = new Dictionary<Guid, IItem> { { a, shown.Object }, { c, gonePinned.Object }, { d, goneUnpinned.Object } };
            utils.Merge(from, to, pinning.Object);

            Assert.Equal(3, to.Count);
            Assert.Same(shown.Object, to[a]);
            Assert.Same(added.Object, to[b]);
            Assert.Same(gonePinned.Object, to[c]);
            Assert.Contains("FillFrom(fresh)", shown.Calls);
            Assert.Contains("SetDetectionState(NotDetected)", gonePinned.Calls);
            Assert.DoesNotContain(goneUnpinned.Calls, call => call.StartsWith("SetDetectionState"));
        }

        [Fact]
        public void TheSizeConverterScalesByThousandsAndNamesPrefixAndUnit()
        {
            var utils = new global::Utilities.Utilities(new Fake<ITraceFactory>().Object, null);
            Func<double, string> convert = utils.GetUnitWithSizeIndicatorConverter("Byte", "0.#");

            Assert.Equal(string.Format("{0:0.#} MegaByte", 1.5), convert(1500000));
            Assert.Equal(string.Format("{0:0.#} Byte", 0.5), convert(0.5));
            Assert.Equal("999 KiloByte", convert(999000));
            Assert.Throws<ArgumentException>(() => convert(-1));
        }
    }
}
