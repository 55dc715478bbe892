/*
 * Registers features by string id, and activates or deactivates them depending on a predicate over
 * a State value held by the implementation. ChangeState rewrites that value through a function
 * from the old state to the new one. One overload also takes a Dispatcher to invoke the callbacks
 * on.
 */
using System;
using System.Windows.Threading;

namespace Interfaces
{
    public interface IControlStateDependActions<State>
    {
        void RegisterStateDependendFeature(string id,  Action activate, FeatureDeactivation deactivate, Predicate<State> IsValidState);
        void RegisterStateDependendFeature(string id, Action activate, FeatureDeactivation deactivate, System.Windows.Threading.Dispatcher toInvokeOn, Predicate<State> IsValidState);
        void DeregisterStateDependendFeature(string id);

        void DoDeferredIfNotActivated(string id, Action deferred, Predicate<State> IsValidState);
        void DoWhenValidOrNot(string id, Action whenLicensed, Action whenNotLicensed, Predicate<State> IsValidState);
        void DeregisterDoWhenValidOrNot(string id);

        void ActivateStateDependendFeature(string id);
        void DeactivateStateDependendFeature(string id);


        /// <summary>
        /// A Func rather than a new value lets the change be computed from whatever state is
        /// current when it is applied.
        /// </summary>
        void ChangeState(Func<State, State> change);
        State GetState();
    }
}
