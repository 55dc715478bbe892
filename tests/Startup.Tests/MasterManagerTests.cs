using System;
using System.Collections.Generic;
using Fendavel.CommonUtils;
using Interfaces;
using Shared.Tests;
using Xunit;

namespace Startup.Tests
{
    /// <summary>
    /// J1 through MasterManager as App resolves and starts it: the service and the licence start,
    /// the first licence state shows the toolbar, later states only rebuild the hidden windows, a
    /// second start expands the toolbar, and a first start pins the default items.
    /// </summary>
    public sealed class MasterManagerTests
    {
        private readonly List<string> m_calls = new List<string>();
        private readonly List<EventHandler<GenericEventArgs<LicState>>> m_stateHandlers = new List<EventHandler<GenericEventArgs<LicState>>>();
        private readonly List<Guid> m_pinned = new List<Guid>();

        private IItemProvider Provider(string name, params IItem[] items)
        {
            return new Fake<IItemProvider>()
                .On("GetAnchorItem", a => items.Length > 0 ? items[0] : null)
                .On("GetItems", a => new List<IItem>(items))
                .On("ToString", a => name).Object;
        }

        private IItem Item(Guid id)
        {
            return new Fake<IItem>().On("GetID", a => id).Object;
        }

        private MasterManager.MasterManager Create(bool firstStart, IItemProvider nmcommands, IItemProvider social)
        {
            var machine = new Fake<ILicenseInformationStateMachine>()
                .On("add_StateChanged", a => { m_stateHandlers.Add((EventHandler<GenericEventArgs<LicState>>)a[0]); return null; })
                .On("remove_StateChanged", a => { m_stateHandlers.Remove((EventHandler<GenericEventArgs<LicState>>)a[0]); return null; }).Object;
            var interaction = new Fake<IInteraction>()
                .On("AllowReInitHiddenInstanceHolderWindows", a => { m_calls.Add("allow"); return null; })
                .On("InitializeHiddenWindows", a => { m_calls.Add("hidden " + a[0]); return null; }).Object;
            var toolbar = new Fake<IToolbarInteraction>()
                .On("ShowToolbar", a => { m_calls.Add("toolbar " + a[0]); return null; })
                .On("ExpandToolbar", a => { m_calls.Add("expand"); return null; }).Object;
            var pinning = new Fake<IPinning>()
                .On("IsPinned", a => m_pinned.Contains((Guid)a[0]))
                .On("Pin", a => { m_pinned.Add(((IItem)a[0]).GetID()); return null; }).Object;
            var service = new Fake<IAsyncService>().On("StartAsync", a => { m_calls.Add("service"); return null; }).Object;
            var license = new Fake<ILicenseManager>().On("StartAsync", a => { m_calls.Add("licence " + (a[0] == machine)); return null; }).Object;
            var statistics = new Fake<IStatisticsManager>().On("Start", a => { m_calls.Add("statistics"); return null; }).Object;
            var settings = new Fake<ISettings>().On("get_IsFirstStart", a => firstStart).On("get_DefaultMinVisibleItemsInList", a => 3).Object;

            return new MasterManager.MasterManager(Provider("toolbar"), Provider("networkDevice"), Provider("menuItem"), Provider("cpu"),
                Provider("hardDrive"), nmcommands, social, Provider("webservice"),
                interaction, toolbar, new Fake<ICommandFactory>().Object, service, new Fake<IUserContextEventsWatcher>().Object,
                new Fake<IPinningOrder>().Object, pinning, new EmptyTraceFactory(), new Fake<IUtilities>().Object,
                new Fake<IAutoSuggestionSystem>().Object, license, machine, settings, statistics,
                new Fake<INMUpdateManager>().Object, new Fake<IConnectionInformation>().Object,
                new Fake<IViewContext>().Object, new Fake<IViewContext>().Object, new Fake<ICefSharpAdapter>().Object);
        }

        private void RaiseState(LicState state)
        {
            foreach (var handler in m_stateHandlers.ToArray())
            {
                handler(this, new GenericEventArgs<LicState>(state));
            }
        }

        [Fact]
        public void FirstLicenceStateShowsTheToolbarLaterStatesRebuildTheHiddenWindows()
        {
            var manager = Create(false, Provider("nmcommands"), Provider("social"));
            manager.Startup(new Fake<IToolbarViewContext>().Object);
            Assert.Equal(new[] { "service", "licence True" }, m_calls);

            m_calls.Clear();
            RaiseState(LicState.Evaluating);
            Assert.Equal(new[] { "toolbar toolbar", "allow", "hidden social", "hidden webservice", "statistics" }, m_calls);

            m_calls.Clear();
            RaiseState(LicState.EvalBuyHint);
            Assert.Equal(new[] { "hidden social", "hidden webservice" }, m_calls);

            m_calls.Clear();
            manager.SignalSecondInstance();
            Assert.Equal(new[] { "expand" }, m_calls);

            manager.Dispose();
            Assert.Empty(m_stateHandlers);
        }

        [Fact]
        public void FirstStartPinsTheDefaultItemsOnce()
        {
            Guid anchor = Guid.NewGuid(), facebook = Guid.NewGuid(), twitter = Guid.NewGuid();
            m_pinned.Add(twitter);
            Create(true, Provider("nmcommands", Item(anchor)), Provider("social", Item(facebook), Item(twitter))).Dispose();
            Assert.Equal(new[] { twitter, anchor, facebook }, m_pinned);

            m_pinned.Clear();
            Create(false, Provider("nmcommands", Item(anchor)), Provider("social", Item(facebook))).Dispose();
            Assert.Empty(m_pinned);
        }
    }
}
