using System.Collections.Generic;
using Fendavel.CommonUtils;
using Xunit;

namespace Interfaces.Tests
{
    public class FeatureGatingTests
    {
        [Fact]
        public void AFeatureRunsOnceWhileTheLicenceStateAllowsIt()
        {
            // As the items do: one state per item, a feature valid only in some licence states.
            IControlStateDependActions<FeatureStateNLicFeat> actions = new global::Utilities.ControlLicenseDependedActionsFactory(new EmptyTraceFactory())
                .Create(new FeatureStateNLicFeat { LicenseState = LicState.nothing, LicenseFeatures = LicenseFeatures.Prozessor });
            var calls = new List<string>();
            actions.RegisterStateDependendFeature("chart", () => calls.Add("on"), reason => calls.Add("off " + reason),
                s => s.LicenseState == LicState.Evaluating || s.LicenseState == LicState.Activated);

            actions.ActivateStateDependendFeature("chart");
            Assert.Empty(calls);

            actions.ChangeState(s => new FeatureStateNLicFeat { LicenseState = LicState.Evaluating });
            actions.ChangeState(s => new FeatureStateNLicFeat { LicenseState = LicState.Activated });
            Assert.Equal(new[] { "on" }, calls);

            actions.ChangeState(s => new FeatureStateNLicFeat { LicenseState = LicState.EvalPeriodExpired });
            actions.ChangeState(s => new FeatureStateNLicFeat { LicenseState = LicState.Deactivated });
            Assert.Equal(new[] { "on", "off ActivationChange" }, calls);

            actions.ChangeState(s => new FeatureStateNLicFeat { LicenseState = LicState.Activated });
            actions.ChangeState(s => new FeatureStateNLicFeat { LicenseState = LicState.Evaluating });
            Assert.Equal(new[] { "on", "off ActivationChange", "on" }, calls);

            actions.DeactivateStateDependendFeature("chart");
            Assert.Equal(new[] { "on", "off ActivationChange", "on", "off UnlicensedDeactivation" }, calls);
        }
    }
}
