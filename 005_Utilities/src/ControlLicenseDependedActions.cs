using Interfaces;
using Fendavel.CommonUtils;
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using Utilities.Internal;

namespace Utilities
{
	/// <summary>
	/// Runs feature callbacks that depend on a predicate over the current STATE. Ids move between
	/// pending (waiting for a valid state), active and suspended lists.
	/// </summary>
	public sealed class ControlLicenseDependedActions<STATE> : IControlStateDependActions<STATE> where STATE : new()
	{
		private object syncRoot;

		private ITrace tracer;

		private STATE state;

		private Dictionary<string, ControlLicenseDependedActions<STATE>.FeatureRegistration> features;

		private List<string> pendingFeatures;

		private List<string> activeFeatures;

		private List<string> suspendedFeatures;

		private Dictionary<string, ControlLicenseDependedActions<STATE>.ConditionalAction> validityActions;

		private Dictionary<string, ControlLicenseDependedActions<STATE>.ConditionalAction> deferredActions;

		public ControlLicenseDependedActions(ITraceFactory tFactory, STATE init)
		{
			syncRoot = new object();
			tracer = tFactory.GetDebugTracer();
			features = new Dictionary<string, ControlLicenseDependedActions<STATE>.FeatureRegistration>();
			pendingFeatures = new List<string>();
			activeFeatures = new List<string>();
			suspendedFeatures = new List<string>();
			state = init;
			validityActions = new Dictionary<string, ControlLicenseDependedActions<STATE>.ConditionalAction>();
			deferredActions = new Dictionary<string, ControlLicenseDependedActions<STATE>.ConditionalAction>();
		}
		/// <summary>
		/// Throws on a duplicate id. One action runs at once, on the calling thread, under the
		/// lock. Later state changes post the actions to the dispatcher of the thread that
		/// registered them.
		/// </summary>
		public void DoWhenValidOrNot(string id, Action whenValid, Action whenNotValid, Predicate<STATE> IsValidState)
		{
			lock (syncRoot)
			{
				if (validityActions.ContainsKey(id))
				{
					throw new ArgumentException(StringTable.Get(596), id);
				}
				validityActions.Add(id, new ControlLicenseDependedActions<STATE>.ConditionalAction
				{
					IsValidState = IsValidState,
					ToInvokeOn = Dispatcher.CurrentDispatcher,
					whenLicensed = whenValid,
					whenNotLicensed = whenNotValid
				});
				if (validityActions[id].IsValidState(state))
				{
					whenValid();
				}
				else
				{
					whenNotValid();
				}
			}
		}
		public void DeregisterDoWhenValidOrNot(string id)
		{
			lock (syncRoot)
			{
				validityActions.Remove(id);
			}
		}
		/// <summary>
		/// change is computed outside the lock from the current state. Pending features are
		/// activated before the checks that follow, so they take part in the same pass.
		/// </summary>
		public void ChangeState(Func<STATE, STATE> change)
		{
			STATE newState = change(state);
			lock (syncRoot)
			{
				state = newState;
				this.ActivatePendingFeatures(newState);
				this.DeactivateInvalidFeatures(newState);
				this.ReactivateValidFeatures(newState);
				this.NotifyValidityActions(newState);
				this.RunDeferredActions(newState);
			}
		}
		private void NotifyValidityActions(STATE newState)
		{
			foreach (ControlLicenseDependedActions<STATE>.ConditionalAction current in validityActions.Values)
			{
				if (current.IsValidState(newState))
				{
					current.ToInvokeOn.BeginInvoke(DispatcherPriority.Normal, current.whenLicensed);
				}
				else
				{
					current.ToInvokeOn.BeginInvoke(DispatcherPriority.Normal, current.whenNotLicensed);
				}
			}
		}
		private void DeactivateInvalidFeatures(STATE newState)
		{
			foreach (string current in new List<string>(activeFeatures))
			{
				ControlLicenseDependedActions<STATE>.FeatureRegistration feature = features[current];
				if (!feature.IsValidState(newState))
				{
					this.InvokeDeactivate(feature, FeatureDeactivationType.ActivationChange);
					activeFeatures.Remove(current);
					suspendedFeatures.Add(current);
				}
			}
		}
		private void ReactivateValidFeatures(STATE newState)
		{
			foreach (string current in new List<string>(suspendedFeatures))
			{
				ControlLicenseDependedActions<STATE>.FeatureRegistration feature = features[current];
				if (feature.IsValidState(newState))
				{
					this.InvokeActivate(feature);
					suspendedFeatures.Remove(current);
					activeFeatures.Add(current);
				}
			}
		}
		private void ActivatePendingFeatures(STATE newState)
		{
			foreach (string current in new List<string>(pendingFeatures))
			{
				this.TryActivateFeature(current, newState);
			}
		}
		/// <summary>
		/// Finished keys are removed after the loop, since a Dictionary cannot change while it is
		/// enumerated. Each deferred action fires at most once.
		/// </summary>
		private void RunDeferredActions(STATE newState)
		{
			List<string> done = new List<string>();
			foreach (KeyValuePair<string, ControlLicenseDependedActions<STATE>.ConditionalAction> current in deferredActions)
			{
				if (current.Value.IsValidState(newState))
				{
					current.Value.ToInvokeOn.BeginInvoke(DispatcherPriority.Normal, current.Value.whenLicensed);
					done.Add(current.Key);
				}
			}
			foreach (string current2 in done)
			{
				deferredActions.Remove(current2);
			}
		}
		private void TryActivateFeature(string id, STATE currentState)
		{
			if (!features.ContainsKey(id))
			{
				throw new ArgumentException(string.Format(StringTable.Get(675), id));
			}
			if (activeFeatures.Contains(id))
			{
				tracer.Writeline(StringTable.Get(805), new object[0]);
				return;
			}
			if (features[id].IsValidState(currentState))
			{
				this.InvokeActivate(features[id]);
				activeFeatures.Add(id);
				pendingFeatures.Remove(id);
				suspendedFeatures.Remove(id);
				return;
			}
			if (!pendingFeatures.Contains(id))
			{
				pendingFeatures.Add(id);
			}
		}
		/// <summary>
		/// Runs directly on the owning thread. On any other thread it blocks until that dispatcher
		/// runs it at Render priority. This runs under the lock, so a dispatcher thread waiting on
		/// the same lock would never return.
		/// </summary>
		private void InvokeActivate(ControlLicenseDependedActions<STATE>.FeatureRegistration feature)
		{
			if (feature.ToInvokeOn.CheckAccess())
			{
				feature.Activate();
				return;
			}
			feature.ToInvokeOn.Invoke(DispatcherPriority.Render, feature.Activate);
		}
		/// <summary>
		/// Clears the id from every list, but calls deactivate only if the feature is active.
		/// </summary>
		private void DeactivateFeature(string id, FeatureDeactivationType reason)
		{
			if (!features.ContainsKey(id))
			{
				throw new ArgumentException(string.Format(StringTable.Get(675), id));
			}
			if (pendingFeatures.Contains(id))
			{
				pendingFeatures.Remove(id);
			}
			if (suspendedFeatures.Contains(id))
			{
				suspendedFeatures.Remove(id);
			}
			if (activeFeatures.Contains(id))
			{
				this.InvokeDeactivate(features[id], reason);
				activeFeatures.Remove(id);
			}
		}
		private void InvokeDeactivate(ControlLicenseDependedActions<STATE>.FeatureRegistration feature, FeatureDeactivationType reason)
		{
			if (feature.ToInvokeOn.CheckAccess())
			{
				feature.Deactivate(reason);
				return;
			}
			feature.ToInvokeOn.Invoke(DispatcherPriority.Normal, feature.Deactivate, reason);
		}
		public void RegisterStateDependendFeature(string id, Action activate, FeatureDeactivation deactivate, Predicate<STATE> IsValidState)
		{
			this.RegisterStateDependendFeature(id, activate, deactivate, Dispatcher.CurrentDispatcher, IsValidState);
		}
		/// <summary>
		/// A duplicate id is only traced, and the first registration is kept.
		/// </summary>
		public void RegisterStateDependendFeature(string id, Action activate, FeatureDeactivation deactivate, Dispatcher toInvokeOn, Predicate<STATE> IsValidState)
		{
			lock (syncRoot)
			{
				if (features.ContainsKey(id))
				{
					tracer.Writeline(StringTable.Get(894), new object[]
					{
						id
					});
				}
				else
				{
					features.Add(id, new ControlLicenseDependedActions<STATE>.FeatureRegistration
					{
						Activate = activate,
						Deactivate = deactivate,
						ToInvokeOn = toInvokeOn,
						IsValidState = IsValidState
					});
				}
			}
		}
		public void DeregisterStateDependendFeature(string id)
		{
			lock (syncRoot)
			{
				if (!features.ContainsKey(id))
				{
					tracer.Writeline(StringTable.Get(675), new object[]
					{
						id
					});
				}
				else
				{
					features.Remove(id);
				}
			}
		}
		/// <summary>
		/// If the state is already valid, the action is posted to the current thread's dispatcher.
		/// Otherwise it is stored once per id, and later calls with the same id keep the first
		/// action.
		/// </summary>
		public void DoDeferredIfNotActivated(string id, Action deferred, Predicate<STATE> IsValidState)
		{
			if (!IsValidState(state))
			{
				if (!deferredActions.ContainsKey(id))
				{
					deferredActions.Add(id, new ControlLicenseDependedActions<STATE>.ConditionalAction
					{
						whenLicensed = deferred,
						ToInvokeOn = Dispatcher.CurrentDispatcher,
						IsValidState = IsValidState
					});
				}
				return;
			}
			Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal, deferred);
		}
		public void DeactivateStateDependendFeature(string id)
		{
			lock (syncRoot)
			{
				this.DeactivateFeature(id, FeatureDeactivationType.UnlicensedDeactivation);
			}
		}
		public void ActivateStateDependendFeature(string id)
		{
			lock (syncRoot)
			{
				this.TryActivateFeature(id, state);
			}
		}
		public STATE GetState()
		{
			return state;
		}

		private sealed class FeatureRegistration
		{
			public Action Activate { get; set; }

			public FeatureDeactivation Deactivate { get; set; }

			public Predicate<STATE> IsValidState { get; set; }

			public Dispatcher ToInvokeOn { get; set; }
		}

		private sealed class ConditionalAction
		{
			public Action whenLicensed { get; set; }

			public Action whenNotLicensed { get; set; }

			public Predicate<STATE> IsValidState { get; set; }

			public Dispatcher ToInvokeOn { get; set; }
		}
	}
}
