/*
 * Contract for a disposable license state machine: registering listeners, querying state, entering
 * a typed or stored key, and validating.
 */
using System;
using LicenseManager;
namespace A {
	internal interface ILicenseStateMachine : IDisposable {
		void Register (UO listener);
		bool IsInState (TO state);
		TO GetState ();
		Interfaces.EnterLicenseKeyResult EnterKey (string key);
		Interfaces.EnterLicenseKeyResult EnterKey (string key, string name);
		Interfaces.EnterLicenseKeyResult EnterStoredKey ();
		bool Validate ();
	}
}
