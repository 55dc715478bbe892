/*
 * Packages one WLAN notification for event handlers as an immutable EventArgs object. It holds a
 * source flag, the matching notification code, a Guid and at most one typed payload. Each
 * constructor sets the source to ACM or MSM to match the type of code it takes, then stores that
 * code and the Guid. It fills only the payload field whose type matches its third argument, if
 * there is one. All fields are readonly, so once the object is built, the non-null payload shows
 * which overload was used. Handlers should read notificationSource first and then only the code
 * and payload fields that go with it.
 */
using System;

namespace Fendavel.MSystemHlp.WLAN
{
    public class WlanConnectionNotificationVistaExEventArgs : EventArgs
    {
        /// <summary>
        /// Every constructor sets this to exactly ACM or MSM, never both. It is the only reliable
        /// way to tell whether codeAcm or codeMsm is meaningful.
        /// </summary>
        public readonly WlanNotificationSourceFlags notificationSource;
        /// <summary>
        /// Meaningful only when notificationSource is ACM. The MSM constructors leave it at the
        /// enum's default value, which may equal a real code, so do not test this field alone.
        /// </summary>
        public readonly WlanNotificationCodeAcm codeAcm;
        /// <summary>
        /// Set only by the MSM constructors; the ACM constructors leave it at its default value.
        /// </summary>
        public readonly WlanNotificationMsm codeMsm;
        /// <summary>
        /// Every constructor stores this as given; nothing in this class reads or checks it.
        /// </summary>
        public readonly Guid guid;
        /// <summary>
        /// The payload fields that follow are each assigned only by the one constructor that takes
        /// their type. So at most one of them is non-null on any instance, and all stay null after
        /// a two-argument constructor.
        /// </summary>
        public readonly WlanConnectionNotificationData? connNotifyData;
        public readonly WlanMsmNotificationData? msmNotifyData;
        /// <summary>
        /// Grouped with the MSM payloads because only an MSM constructor sets it.
        /// </summary>
        public readonly WlanPhyRadioState? msmNotifyRadioState;
        public readonly WlanMsmSignalQualityNotificationData? msmNotifySignalQualityData;
        public readonly WlanMsmAdapterOperationModeNotificationData? msmNotifyAdapterOperationModeData;
        /// <summary>
        /// Only ACM constructors set the payload fields from here down.
        /// </summary>
        public readonly WlanAcmBssTypeNotificationData? acmNotifyBssTypeData;
        public readonly WlanAcmPowerSettingNotificationData? acmNotifyPowerSettingData;
        public readonly WlanAcmScanFailNotificationData? acmNotifyScanFailData;
        public readonly WlanAcmProfileNameNotificationData? acmNotifyProfileNameData;
        public readonly WlanAcmAdhocNetworkStateNotificationData? acmNotifyAdhocNetworkStateData;
        public readonly WlanAcmScreenPowerNotificationData? acmNotifyScreenPowerData;

        /// <summary>
        /// Used for notifications without a payload: only the source, the code and the Guid are
        /// set.
        /// </summary>
        public WlanConnectionNotificationVistaExEventArgs(
            WlanNotificationCodeAcm codeAcm,
            Guid guid)
        {
            // The source comes from which overload was chosen, not from the code's value, so any
            // ACM code is accepted unchecked.
            this.notificationSource = WlanNotificationSourceFlags.ACM;
            this.codeAcm = codeAcm;
            this.guid = guid;
        }

        /// <summary>
        /// The MSM counterpart of the constructor above; codeAcm keeps its default value.
        /// </summary>
        public WlanConnectionNotificationVistaExEventArgs(
            WlanNotificationMsm codeMsm,
            Guid guid)
        {
            this.notificationSource = WlanNotificationSourceFlags.MSM;
            this.codeMsm = codeMsm;
            this.guid = guid;
        }

        /// <summary>
        /// The compiler picks among overloads with the same code type by the static type of the
        /// third argument. The payload type alone therefore decides which field is filled.
        /// </summary>
        public WlanConnectionNotificationVistaExEventArgs(
            WlanNotificationCodeAcm codeAcm,
            Guid guid,
            WlanConnectionNotificationData connNotifyData)
        {
            this.notificationSource = WlanNotificationSourceFlags.ACM;
            this.codeAcm = codeAcm;
            this.guid = guid;
            this.connNotifyData = connNotifyData;
        }

        public WlanConnectionNotificationVistaExEventArgs(
            WlanNotificationMsm codeMsm,
            Guid guid,
            WlanMsmNotificationData msmNotifyData)
        {
            this.notificationSource = WlanNotificationSourceFlags.MSM;
            this.codeMsm = codeMsm;
            this.guid = guid;
            this.msmNotifyData = msmNotifyData;
        }

        /// <summary>
        /// The radio-state payload is paired with an MSM code, so it only ever appears alongside
        /// notificationSource MSM.
        /// </summary>
        public WlanConnectionNotificationVistaExEventArgs(
            WlanNotificationMsm codeMsm,
            Guid guid,
            WlanPhyRadioState msmNotifyRadioState)
        {
            this.notificationSource = WlanNotificationSourceFlags.MSM;
            this.codeMsm = codeMsm;
            this.guid = guid;
            this.msmNotifyRadioState = msmNotifyRadioState;
        }

        public WlanConnectionNotificationVistaExEventArgs(
            WlanNotificationMsm codeMsm,
            Guid guid,
            WlanMsmSignalQualityNotificationData msmNotifySignalQualityData)
        {
            this.notificationSource = WlanNotificationSourceFlags.MSM;
            this.codeMsm = codeMsm;
            this.guid = guid;
            this.msmNotifySignalQualityData = msmNotifySignalQualityData;
        }

        public WlanConnectionNotificationVistaExEventArgs(
            WlanNotificationMsm codeMsm,
            Guid guid,
            WlanMsmAdapterOperationModeNotificationData msmNotifyAdapterOperationModeData)
        {
            this.notificationSource = WlanNotificationSourceFlags.MSM;
            this.codeMsm = codeMsm;
            this.guid = guid;
            this.msmNotifyAdapterOperationModeData = msmNotifyAdapterOperationModeData;
        }

        /// <summary>
        /// The ACM payload constructors from here on all follow one pattern: source ACM, then the
        /// code, the Guid and one payload.
        /// </summary>
        public WlanConnectionNotificationVistaExEventArgs(
            WlanNotificationCodeAcm codeAcm,
            Guid guid,
            WlanAcmBssTypeNotificationData acmNotifyBssTypeData)
        {
            this.notificationSource = WlanNotificationSourceFlags.ACM;
            this.codeAcm = codeAcm;
            this.guid = guid;
            this.acmNotifyBssTypeData = acmNotifyBssTypeData;
        }

        public WlanConnectionNotificationVistaExEventArgs(
            WlanNotificationCodeAcm codeAcm,
            Guid guid,
            WlanAcmPowerSettingNotificationData acmNotifyPowerSettingData)
        {
            this.notificationSource = WlanNotificationSourceFlags.ACM;
            this.codeAcm = codeAcm;
            this.guid = guid;
            this.acmNotifyPowerSettingData = acmNotifyPowerSettingData;
        }

        public WlanConnectionNotificationVistaExEventArgs(
            WlanNotificationCodeAcm codeAcm,
            Guid guid,
            WlanAcmScanFailNotificationData acmNotifyScanFailData)
        {
            this.notificationSource = WlanNotificationSourceFlags.ACM;
            this.codeAcm = codeAcm;
            this.guid = guid;
            this.acmNotifyScanFailData = acmNotifyScanFailData;
        }

        public WlanConnectionNotificationVistaExEventArgs(
            WlanNotificationCodeAcm codeAcm,
            Guid guid,
            WlanAcmProfileNameNotificationData acmNotifyProfileNameData)
        {
            this.notificationSource = WlanNotificationSourceFlags.ACM;
            this.codeAcm = codeAcm;
            this.guid = guid;
            this.acmNotifyProfileNameData = acmNotifyProfileNameData;
        }

        public WlanConnectionNotificationVistaExEventArgs(
            WlanNotificationCodeAcm codeAcm,
            Guid guid,
            WlanAcmAdhocNetworkStateNotificationData acmNotifyAdhocNetworkStateData)
        {
            this.notificationSource = WlanNotificationSourceFlags.ACM;
            this.codeAcm = codeAcm;
            this.guid = guid;
            this.acmNotifyAdhocNetworkStateData = acmNotifyAdhocNetworkStateData;
        }

        /// <summary>
        /// A new payload kind needs both a new field and a constructor like this one that sets only
        /// that field, so that at most one payload stays set.
        /// </summary>
        public WlanConnectionNotificationVistaExEventArgs(
            WlanNotificationCodeAcm codeAcm,
            Guid guid,
            WlanAcmScreenPowerNotificationData acmNotifyScreenPowerData)
        {
            this.notificationSource = WlanNotificationSourceFlags.ACM;
            this.codeAcm = codeAcm;
            this.guid = guid;
            this.acmNotifyScreenPowerData = acmNotifyScreenPowerData;
        }
    }
}
