using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Threading;
using Fendavel.CommonUtils;
using Interfaces;
using LicenseManager;
using Microsoft.Win32;
using Xunit;

namespace License.Tests
{
	/// <summary>
	/// J16 under Mono: LicenseManager, LicenseInformation and LicenseInformationStateMachine joined as
	/// MasterManager starts them, over LicenseWrapper and the licence library stand-in (which refuses
	/// every code). The registry, where CryptoLicenseEx keeps the evaluation info and records, is
	/// Mono's file-backed one in the test's own folder, emptied before each test: every test is a first start.
	/// </summary>
	public class LicenseTests : IDisposable
	{
		/// <summary>
		/// One GUI thread for all tests: Mono's dispatcher serves only the first one started.
		/// </summary>
		private static readonly Dispatcher m_gui;

		static LicenseTests()
		{
			string registry = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "registry");
			if (Directory.Exists(registry))
			{
				Directory.Delete(registry, true);
			}
			Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registry);
			Dispatcher gui = null;
			ManualResetEvent running = new ManualResetEvent(false);
			Thread thread = new Thread(() =>
			{
				gui = Dispatcher.CurrentDispatcher;
				running.Set();
				Dispatcher.Run();
			});
			thread.IsBackground = true;
			thread.Start();
			running.WaitOne();
			m_gui = gui;
		}

		private readonly ITraceFactory m_traceFactory = new EmptyTraceFactory();
		private readonly IUtilities m_utilities;
		private readonly List<LicState> m_states = new List<LicState>();
		private readonly AutoResetEvent m_stateChanged = new AutoResetEvent(false);
		private global::LicenseManager.LicenseManager m_manager;
		private ILicenseInformationStateMachine m_machine;

		public LicenseTests()
		{
			foreach (string name in Registry.LocalMachine.GetValueNames())
			{
				Registry.LocalMachine.DeleteValue(name);
			}
			m_utilities = new Utilities.Utilities(m_traceFactory, m_gui);
		}

		public void Dispose()
		{
			if (m_manager != null)
			{
				m_manager.Dispose();
			}
		}

		/// <summary>
		/// Builds the three as the kernel does and starts them as MasterManager.Startup does.
		/// </summary>
		private ILicenseInformation Start(ILicense license)
		{
			m_manager = new global::LicenseManager.LicenseManager(m_traceFactory, license, m_utilities, new MemoryPersistence());
			ILicenseInformation information = new LicenseInformation(m_traceFactory, m_manager, m_utilities);
			m_machine = new LicenseInformationStateMachine(information, m_traceFactory);
			m_machine.StateChanged += (sender, e) =>
			{
				lock (m_states)
				{
					m_states.Add(e.Value);
				}
				m_stateChanged.Set();
			};
			m_manager.StartAsync(m_machine);
			return information;
		}

		private LicState NextState()
		{
			Assert.True(m_stateChanged.WaitOne(10000), "no StateChanged");
			lock (m_states)
			{
				return m_states[m_states.Count - 1];
			}
		}

		/// <summary>
		/// The start's worker may still hold the manager for a moment after its StateChanged:
		/// a user's click comes later, so the call is repeated while the manager is busy.
		/// </summary>
		private EnterLicenseKeyResult WhenIdle(Func<EnterLicenseKeyResult> call)
		{
			EnterLicenseKeyResult result = OnGui(call);
			for (int i = 0; i < 100 && result == EnterLicenseKeyResult.AlreadyProcessing; i++)
			{
				Thread.Sleep(20);
				result = OnGui(call);
			}
			return result;
		}

		/// <summary>
		/// Runs the call on the GUI thread, as the info panel's buttons do.
		/// </summary>
		private T OnGui<T>(Func<T> call)
		{
			T result = default(T);
			ManualResetEvent done = new ManualResetEvent(false);
			m_gui.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
			{
				result = call();
				done.Set();
			}));
			Assert.True(done.WaitOne(10000));
			return result;
		}

		/// <summary>
		/// J16/J1: with no licence the first start reaches the trial and raises the StateChanged the
		/// toolbar waits for; the trial has its days and the free features, not the editions.
		/// </summary>
		[Fact]
		public void FirstStart_NoLicence_ReachesTrialAndRaisesStateChanged()
		{
			ILicenseInformation information = Start(new LicenseWrapper(m_traceFactory, m_utilities));

			Assert.Equal(LicState.Evaluating, NextState());
			Assert.Equal(LicState.Evaluating, information.GetLicState());
			Assert.Equal(30, information.GetEvaluationData().EvaluationPeriodRemaining);
			Assert.True(information.AreWeInALicenseValidState());
			Assert.True(information.HasFeature(LicenseFeatures.Router));
			Assert.Equal(0, information.EscalationSecondsFromFeature(LicenseFeatures.Router));
			Assert.False(information.HasFeature(LicenseFeatures.EditionProfessional));
			Assert.Equal(5, information.EscalationSecondsFromFeature(LicenseFeatures.EditionProfessional));
		}

		/// <summary>
		/// A key entered goes to the licence library, which refuses it: the machine stays in the
		/// trial, the Activating step ends and nothing is saved or licensed.
		/// </summary>
		[Fact]
		public void EnteredKey_RefusedByLibrary_StateStaysTrial()
		{
			ILicenseInformation information = Start(new LicenseWrapper(m_traceFactory, m_utilities));
			Assert.Equal(LicState.Evaluating, NextState());

			EnterLicenseKeyResult result = WhenIdle(() => m_machine.ActivateKey("AMAAMACtVzMRLWpEhE7rrjn7t2EyNBR2V78zplzVGY0ZQYHwq3eV"));

			Assert.Equal(EnterLicenseKeyResult.InvalidParam, result);
			Assert.Equal(LicState.Evaluating, NextState());
			Assert.Equal(LicState.Evaluating, information.GetLicState());
			Assert.Equal(LicensingProcessing.nothing, information.GetLicensingProcessing());
			Assert.False(information.HasFeature(LicenseFeatures.EditionBasic));
		}

		/// <summary>
		/// The trial's end as LicenseManager computes it from the engine's days (30, buy hint from
		/// half): the last day before half is still the trial, half gives the buy hint, the last day
		/// gone expires it; once expired no feature is had and the wait grows by a second per day.
		/// </summary>
		[Theory]
		[InlineData(14, LicState.Evaluating, 0)]
		[InlineData(15, LicState.EvalBuyHint, 0)]
		[InlineData(30, LicState.EvalPeriodExpired, 5)]
		[InlineData(33, LicState.EvalPeriodExpired, 8)]
		public void TrialDays_DecideTrialBuyHintAndExpiry(int daysGone, LicState expected, int escalationSeconds)
		{
			ILicenseInformation information = Start(new EngineLicense { Gone = daysGone });

			Assert.Equal(expected, NextState());
			Assert.Equal(escalationSeconds, information.EscalationSecondsFromFeature(LicenseFeatures.Router));
			Assert.Equal(expected != LicState.EvalPeriodExpired, information.AreWeInALicenseValidState());
		}

		/// <summary>
		/// Deactivating a stored licence: the engine deactivates it, the licence file is removed,
		/// the machine goes through DeactivationProcessing to Deactivated and the features go.
		/// </summary>
		[Fact]
		public void Deactivation_OfStoredLicence_EndsDeactivated()
		{
			EngineLicense license = new EngineLicense { Stored = true };
			ILicenseInformation information = Start(license);
			Assert.Equal(LicState.Activated, NextState());
			Assert.True(information.HasFeature(LicenseFeatures.EditionBasic));

			EnterLicenseKeyResult result = WhenIdle(() => m_machine.DeactivateLicense());

			Assert.Equal(EnterLicenseKeyResult.KeyActivated, result);
			Assert.Equal(LicState.Deactivated, NextState());
			Assert.False(license.Stored);
			Assert.False(information.HasFeature(LicenseFeatures.Router));
		}

		/// <summary>
		/// An engine with a stored licence (Stored) or a 30-day trial with Gone days used.
		/// </summary>
		private sealed class EngineLicense : ILicense
		{
			public bool Stored;
			public int Gone;

			public bool Init4WorkerThread() { return true; }
			public bool Cleanup4WorkerThread() { return true; }
			public void SetEvaluationKey() { }
			public bool LoadLicense() { return Stored; }
			public SaveLicenseResult SaveActivatedLicense() { return SaveLicenseResult.InvalidAction; }
			public bool RemoveLicense() { Stored = false; return true; }
			public LicenseValidationResult LocalValidateInActivatedState() { return Stored ? LicenseValidationResult.Ok_LicenseValid : LicenseValidationResult.StatusInvalid; }
			public LicenseValidationResult LocalValidateInEvaluatingState() { return Gone >= 30 ? LicenseValidationResult.Upgrade2FullVersion : LicenseValidationResult.Status_NotActivated; }
			public LicenseServerResponseTristate ServerActivationCheck() { return LicenseServerResponseTristate.Unknown; }
			public LicenseServerResponseTristate ServerBlacklistCheck() { return LicenseServerResponseTristate.Unknown; }
			public LicenseValidationResult DoActivateLicense(string key, string userData) { return LicenseValidationResult.Status_NotActivated; }
			public LicenseValidationResult DoDeactivateLicense(out string serial) { serial = "serial"; return LicenseValidationResult.Status_NotActivated; }
			public bool DoBlacklistLicense() { return false; }
			public bool IsServerReachable() { return false; }
			public int EvaluationPeriodMax { get { return 30; } }
			public int EvaluationPeriodGone { get { return Gone; } }
			public string UserData { get { return Stored ? "user@example.org" : string.Empty; } }
			public void GetLicenseEngine(Action<object> hiddenObjectAccess) { hiddenObjectAccess(null); }
			public void Dispose() { }
		}

		private sealed class MemoryPersistence : IEncryptedPersistence
		{
			private readonly Dictionary<string, object> m_files = new Dictionary<string, object>();

			public void Serialize(string filename, object data, string cryptoKey) { m_files[filename] = data; }
			public TResult DeSerialize<TResult>(string filename, string cryptoKey) { return (TResult)m_files[filename]; }
			public void Serialize(string filename, object data, byte[] cryptoKey) { m_files[filename] = data; }
			public TResult DeSerialize<TResult>(string filename, byte[] cryptoKey) { return (TResult)m_files[filename]; }
			public bool Exists(string fileName) { return m_files.ContainsKey(fileName); }
		}
	}
}
