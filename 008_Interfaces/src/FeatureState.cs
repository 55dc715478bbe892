/*
 * Holds two mutable values for one license item, its license state and whether the item was
 * detected, each kept in a private field behind a plain read/write property with no checks.
 */
namespace Interfaces
{
    /// <summary>
    /// ライセンスアイテムの状態
    /// </summary>
    public sealed class FeatureState
    {
        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        public FeatureState()
        {
            // A new instance starts as LicState.nothing and not detected until a caller sets
            // either property.
            this.LicenseState = LicState.nothing;
            this.ItemDetected = false;
        }
        /// <summary>
        /// ライセンス状態（「S/A」、「使用中」等）を設定／取得します。
        /// </summary>
        public LicState LicenseState { get { return this._licenseState; } set { this._licenseState = value; } }
        private LicState _licenseState;
        /// <summary>
        /// アイテムが検出出来たか設定／取得します。
        /// </summary>
        public bool ItemDetected { get { return this._isItemDetected; } set { this._isItemDetected = value; } }
        private bool _isItemDetected;
    }
}
