/*
 * Adapts the social browser base for one site, fixing its user agent at construction from the
 * update-check state or a built-in default when that state has none. The first SetBrowserVisible
 * call queues a single browser refresh on a background worker, with any exception from it ignored,
 * and switches the string GetWebsite returns.
 */
using System;
using Interfaces;
using Fendavel.CommonUtils;
namespace Adaptors
{
	public sealed class WetterAdaptor : SocialBrowserAdaptor
	{
		private ITraceFactory traceFactory;

		private IUtilities utils;

		private bool browserShown;

		private string userAgent;

		private static Action<Exception> exceptionHandler;

		public WetterAdaptor(ITraceFactory tFactory, IConnectionInformation connectionInformation, IInteraction interaction, ICommandFactory commandFactory, IUtilities utils, IToolbarInteraction toolbarInteraction, IUpdateManager updateManager) : base(connectionInformation, commandFactory, utils, toolbarInteraction)
		{
			this.traceFactory = tFactory;
			base.m_tracer = tFactory.GetDebugTracer(global::A.ET.A(34970));
			this.utils = utils;
			this.browserShown = false;
			// Read once here, so later changes to the update state never reach GetUserAgent.
			this.userAgent = this.GetUserAgentFromState(updateManager.GetUpdateCheckState());
		}

		public override string GetUserAgent()
		{
			return this.userAgent;
		}

		private string GetUserAgentFromState(IUpdateCheckState state)
		{
			string text = state.SocialNetwTwitterUserAgent;
			// Both null and empty fall back to the default.
			if (string.IsNullOrEmpty(text))
			{
				text = global::A.ET.A(34652);
			}
			return text;
		}

		public override void SetBrowserVisible()
		{
			if (!this.browserShown)
			{
				// Set before queuing, so later calls skip straight to the base.
				this.browserShown = true;
				IUtilities utilities = this.utils;
				Action job = new Action(this.RefreshBrowser);
				// Created lazily and cached in a static field shared by every instance.
				if (WetterAdaptor.exceptionHandler == null)
				{
					WetterAdaptor.exceptionHandler = new Action<Exception>(WetterAdaptor.IgnoreException);
				}
				utilities.DoOnBackgroundWorker(job, WetterAdaptor.exceptionHandler);
			}
			base.SetBrowserVisible();
		}

		public override string GetWebsite()
		{
			if (this.browserShown)
			{
				return global::A.ET.A(34909);
			}
			return global::A.ET.A(34884);
		}

		private void RefreshBrowser(bool a, string b, bool c)
		{
			base.RaiseRefreshBrowser(a, b, c);
		}

		private void RefreshBrowser()
		{
			// This overload matches Action, so it can be queued.
			this.RefreshBrowser(false, string.Empty, false);
		}

		private static void IgnoreException(Exception exception)
		{
		}
	}
}
