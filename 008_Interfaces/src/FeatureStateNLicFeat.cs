using System.Collections.Generic;

namespace Interfaces
{
    /// <summary>
    /// Item state with the licence feature the item depends on.
    /// </summary>
    public sealed class FeatureStateNLicFeat
    {
        /// <summary>
        /// The edition features, lowest first: the last one the licence has is its edition.
        /// </summary>
        public static readonly List<LicenseFeatures> EditionsStates = new List<LicenseFeatures>
        {
            LicenseFeatures.ExtEditionStandAlone,
            LicenseFeatures.ExtEditionStandard,
            LicenseFeatures.NewCapacity10,
            LicenseFeatures.ExtEditionProf,
            LicenseFeatures.ExtEditionEnt
        };

        public FeatureStateNLicFeat()
        {
            this.LicenseState = LicState.nothing;
            this.ItemDetected = false;
            this.LicenseFeatures = LicenseFeatures.nothing;
        }

        public LicState LicenseState { get; set; }

        public bool ItemDetected { get; set; }

        public LicenseFeatures LicenseFeatures { get; set; }
    }
}
