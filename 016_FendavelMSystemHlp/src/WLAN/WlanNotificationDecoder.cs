/*
 * Translates one WLAN notification event-args object into a single call on an IWLanNotifY target
 * and reports the outcome as a SystemErrorCodes value. DecodeEventArgs first selects the
 * notification source (ACM or MSM), then the code within that source, then reads the payload field
 * that belongs to that code and forwards it with the interface Guid. The result shows which path
 * was taken: SUCCESS after a call, ERROR_INVALID_DATA for an unknown source or code, and
 * ERROR_INVALID_PARAMETER for a null target or a missing payload. No state is kept between calls.
 * Diagnostic messages go through Debugout, which compiles away unless DEBUG_OUT is defined.
 */
using System.Diagnostics;

using Fendavel.MSystemHlp.OS;

namespace Fendavel.MSystemHlp.WLAN
{
    /// <summary>
    /// The class is static and has no fields, so each call is independent. It works against the
    /// IWLanNotifY interface and does not depend on which implementation it is given.
    /// </summary>
    public static class WLanNotificationDecoder
    {

        /// <summary>
        /// At most one target method runs per call. The target call comes before ec is set to
        /// SUCCESS, so if a handler throws, the exception leaves DecodeEventArgs and no code is
        /// returned. Example: with source MSM, code Connected and msmNotifyData set, the method
        /// calls SignalMSM_Connected(e.guid, value) and returns SUCCESS.
        /// </summary>
        public static SystemErrorCodes DecodeEventArgs(WlanConnectionNotificationVistaExEventArgs e, IWLanNotifY target)
        {
            // ERROR_INVALID_PARAMETER is the starting value. It stays the result on every path
            // that neither calls the target nor reaches a default branch: a null target, and each
            // payload case whose HasValue check fails. The caller cannot tell those two situations
            // apart from the code alone.
            SystemErrorCodes ec = SystemErrorCodes.ERROR_INVALID_PARAMETER; ;
            // The null check happens before e is read, so a null target returns without touching
            // e.
            if(target == null)
            {
                return ec;
            }

            // The source is matched by equality, so only a value that is exactly ACM or exactly
            // MSM is decoded. Any other value goes to the outer default and returns
            // ERROR_INVALID_DATA.
            switch(e.notificationSource)
            {
                case WlanNotificationSourceFlags.ACM:
                    // Within ACM only codeAcm is consulted, and codeMsm is ignored. Each case with
                    // a payload reads exactly one nullable field, chosen by the code.
                    switch(e.codeAcm)
                    {
                        case WlanNotificationCodeAcm.ConnectionStart:
                            // Payload guard pattern: if connNotifyData is null, the target is not
                            // called, the message goes to Debugout, and ec keeps
                            // ERROR_INVALID_PARAMETER. Example: ConnectionStart with no connection
                            // data returns ERROR_INVALID_PARAMETER, and
                            // OnSignalACM_ConnectionStart is never invoked.
                            if(e.connNotifyData.HasValue == true)
                            {
                                target.SignalACM_ConnectionStart(e.guid, e.connNotifyData.Value);
                                ec = SystemErrorCodes.SUCCESS;
                            } 
                            else
                            {
                                Debugout("foo exception #1");
                            }
                            break;
                        case WlanNotificationCodeAcm.Disconnecting:
                            if(e.connNotifyData.HasValue == true)
                            {
                                target.SignalACM_Disconnecting(e.guid, e.connNotifyData.Value);
                                ec = SystemErrorCodes.SUCCESS;
                            } 
                            else
                            {
                                Debugout("foo exception #2");
                            }
                            break;
                        // Disconnected skips the HasValue guard and passes the nullable
                        // connNotifyData straight through. Once reached, it returns SUCCESS with
                        // or without data, which matches the nullable parameter of
                        // SignalACM_Disconnected.
                        case WlanNotificationCodeAcm.Disconnected:
                            target.SignalACM_Disconnected(e.guid, e.connNotifyData);
                            ec = SystemErrorCodes.SUCCESS;
                            break;
                        case WlanNotificationCodeAcm.ConnectionAttemptFail:
                            if(e.connNotifyData.HasValue == true)
                            {
                                target.SignalACM_ConnectionAttemptFail(e.guid, e.connNotifyData.Value);
                                ec = SystemErrorCodes.SUCCESS;
                            } 
                            else
                            {
                                Debugout("foo exception #3");
                            }
                            break;
                        // ConnectionComplete is handled like Disconnected. The nullable payload is
                        // forwarded unchecked, and the case ends in SUCCESS even when
                        // connNotifyData is null.
                        case WlanNotificationCodeAcm.ConnectionComplete:
                            target.SignalACM_ConnectionComplete(e.guid, e.connNotifyData);
                            ec = SystemErrorCodes.SUCCESS;
                            break;
                        // From BssTypeChange through AdhocNetworkStateChange, each code has its
                        // own payload field. A field filled for a different code is not consulted,
                        // so a payload placed in the wrong field counts as missing.
                        case WlanNotificationCodeAcm.BssTypeChange:
                            if(e.acmNotifyBssTypeData.HasValue)
                            {
                                target.SignalACM_BssTypeChange(e.guid, e.acmNotifyBssTypeData.Value);
                                ec = SystemErrorCodes.SUCCESS;
                            } 
                            else
                            {
                                Debugout("foo exception #4");
                            }
                            break;
                        case WlanNotificationCodeAcm.PowerSettingChange:
                            if(e.acmNotifyPowerSettingData.HasValue)
                            {
                                target.SignalACM_PowerSettingChange(e.guid, e.acmNotifyPowerSettingData.Value);
                                ec = SystemErrorCodes.SUCCESS;
                            } 
                            else
                            {
                                Debugout("foo exception #5");
                            }
                            break;
                        case WlanNotificationCodeAcm.ScanFail:
                            if(e.acmNotifyScanFailData.HasValue)
                            {
                                target.SignalACM_ScanFail(e.guid, e.acmNotifyScanFailData.Value);
                                ec = SystemErrorCodes.SUCCESS;
                            } 
                            else
                            {
                                Debugout("foo exception #6");
                            }
                            break;
                        case WlanNotificationCodeAcm.ProfileNameChange:
                            if(e.acmNotifyProfileNameData.HasValue)
                            {
                                target.SignalACM_ProfileNameChange(e.guid, e.acmNotifyProfileNameData.Value);
                                ec = SystemErrorCodes.SUCCESS;
                            } 
                            else
                            {
                                Debugout("foo exception #7");
                            }
                            break;
                        case WlanNotificationCodeAcm.AdhocNetworkStateChange:
                            if(e.acmNotifyAdhocNetworkStateData.HasValue == true)
                            {
                                target.SignalACM_AdhocNetworkStateChange(e.guid, e.acmNotifyAdhocNetworkStateData.Value);
                                ec = SystemErrorCodes.SUCCESS;
                            } 
                            else
                            {
                                Debugout("foo exception #8");
                            }
                            break;
                        // Guid-only codes need no payload check and end in SUCCESS unless the
                        // target throws.
                        case WlanNotificationCodeAcm.AutoconfEnabled:
                            target.SignalACM_AutoconfEnabled(e.guid);
                            ec = SystemErrorCodes.SUCCESS;
                            break;
                        case WlanNotificationCodeAcm.AutoconfDisabled:
                            target.SignalACM_AutoconfDisabled(e.guid);
                            ec = SystemErrorCodes.SUCCESS;
                            break;
                        case WlanNotificationCodeAcm.BackgroundScanEnabled:
                            target.SignalACM_BackgroundScanEnabled(e.guid);
                            ec = SystemErrorCodes.SUCCESS;
                            break;
                        case WlanNotificationCodeAcm.BackgroundScanDisabled:
                            target.SignalACM_BackgroundScanDisabled(e.guid);
                            ec = SystemErrorCodes.SUCCESS;
                            break;
                        case WlanNotificationCodeAcm.ScanComplete:
                            target.SignalACM_ScanComplete(e.guid);
                            ec = SystemErrorCodes.SUCCESS;
                            break;
                        case WlanNotificationCodeAcm.FilterListChange:
                            target.SignalACM_FilterListChange(e.guid);
                            ec = SystemErrorCodes.SUCCESS;
                            break;
                        case WlanNotificationCodeAcm.InterfaceArrival:
                            target.SignalACM_InterfaceArrival(e.guid);
                            ec = SystemErrorCodes.SUCCESS;
                            break;
                        case WlanNotificationCodeAcm.InterfaceRemoval:
                            target.SignalACM_InterfaceRemoval(e.guid);
                            ec = SystemErrorCodes.SUCCESS;
                            break;
                        case WlanNotificationCodeAcm.ProfileChange:
                            target.SignalACM_ProfileChange(e.guid);
                            ec = SystemErrorCodes.SUCCESS;
                            break;
                        case WlanNotificationCodeAcm.ProfilesExhausted:
                            target.SignalACM_ProfilesExhausted(e.guid);
                            ec = SystemErrorCodes.SUCCESS;
                            break;
                        case WlanNotificationCodeAcm.NetworkNotAvailable:
                            target.SignalACM_NetworkNotAvailable(e.guid);
                            ec = SystemErrorCodes.SUCCESS;
                            break;
                        case WlanNotificationCodeAcm.NetworkAvailable:
                            target.SignalACM_NetworkAvailable(e.guid);
                            ec = SystemErrorCodes.SUCCESS;
                            break;
                        case WlanNotificationCodeAcm.ProfileUnblocked:
                            target.SignalACM_ProfileUnblocked(e.guid);
                            ec = SystemErrorCodes.SUCCESS;
                            break;
                        // Like the other payload cases, acmNotifyScreenPowerData is checked with
                        // HasValue. A missing payload leaves ERROR_INVALID_PARAMETER as the result.
                        case WlanNotificationCodeAcm.ScreenPowerChange:
                            if(e.acmNotifyScreenPowerData.HasValue)
                            {
                                target.SignalACM_ScreenPowerChange(e.guid, e.acmNotifyScreenPowerData.Value);
                                ec = SystemErrorCodes.SUCCESS;
                            } 
                            else
                            {
                                Debugout("foo exception #24");
                            }
                            break;
                        case WlanNotificationCodeAcm.ProfileBlocked:
                            target.SignalACM_ProfileBlocked(e.guid);
                            ec = SystemErrorCodes.SUCCESS;
                            break;
                        case WlanNotificationCodeAcm.ScanListRefresh:
                            target.SignalACM_ScanListRefresh(e.guid);
                            ec = SystemErrorCodes.SUCCESS;
                            break;
                        // An ACM code not listed above returns ERROR_INVALID_DATA without calling
                        // the target and without a Debugout message.
                        default:
                            ec = SystemErrorCodes.ERROR_INVALID_DATA;
                            break;
                    }
                    break;
                // Within MSM only codeMsm is consulted. The twelve codes from Start through
                // AdapterRemoval all read the same msmNotifyData field, so one payload value is
                // valid for any of them, and the code alone picks the target method.
                case WlanNotificationSourceFlags.MSM:
                    switch(e.codeMsm)
                    {
                        case WlanNotificationMsm.Start:
                            if(e.msmNotifyData.HasValue)
                            {
                                target.SignalMSM_Start(e.guid, e.msmNotifyData.Value);
                                ec = SystemErrorCodes.SUCCESS;
                            } else
                            {
                                Debugout("foo exception #9");
                            }
                            break;
                        case WlanNotificationMsm.Associating:
                            if(e.msmNotifyData.HasValue)
                            {
                                target.SignalMSM_Associating(e.guid, e.msmNotifyData.Value);
                                ec = SystemErrorCodes.SUCCESS;
                            } else
                            {
                                Debugout("foo exception #10");
                            }
                            break;
                        case WlanNotificationMsm.Associated:
                            if(e.msmNotifyData.HasValue)
                            {
                                target.SignalMSM_Associated(e.guid, e.msmNotifyData.Value);
                                ec = SystemErrorCodes.SUCCESS;
                            } else
                            {
                                Debugout("foo exception #11");
                            }
                            break;
                        case WlanNotificationMsm.Authenticating:
                            if(e.msmNotifyData.HasValue)
                            {
                                target.SignalMSM_Authenticating(e.guid, e.msmNotifyData.Value);
                                ec = SystemErrorCodes.SUCCESS;
                            } else
                            {
                                Debugout("foo exception #12");
                            }
                            break;
                        case WlanNotificationMsm.Connected:
                            if(e.msmNotifyData.HasValue)
                            {
                                target.SignalMSM_Connected(e.guid, e.msmNotifyData.Value);
                                ec = SystemErrorCodes.SUCCESS;
                            } else
                            {
                                Debugout("foo exception #13");
                            }
                            break;
                        case WlanNotificationMsm.Roaming_start:
                            if(e.msmNotifyData.HasValue)
                            {
                                target.SignalMSM_Roaming_start(e.guid, e.msmNotifyData.Value);
                                ec = SystemErrorCodes.SUCCESS;
                            } else
                            {
                                Debugout("foo exception #14");
                            }
                            break;
                        case WlanNotificationMsm.Roaming_end:
                            if(e.msmNotifyData.HasValue)
                            {
                                target.SignalMSM_Roaming_end(e.guid, e.msmNotifyData.Value);
                                ec = SystemErrorCodes.SUCCESS;
                            } else
                            {
                                Debugout("foo exception #15");
                            }
                            break;
                        case WlanNotificationMsm.Disassociating:
                            if(e.msmNotifyData.HasValue)
                            {
                                target.SignalMSM_Disassociating(e.guid, e.msmNotifyData.Value);
                                ec = SystemErrorCodes.SUCCESS;
                            } else
                            {
                                Debugout("foo exception #16");
                            }
                            break;
                        // MSM Disconnected, unlike ACM Disconnected, requires a payload. Without
                        // msmNotifyData it returns ERROR_INVALID_PARAMETER and the target hears
                        // nothing.
                        case WlanNotificationMsm.Disconnected:
                            if(e.msmNotifyData.HasValue)
                            {
                                target.SignalMSM_Disconnected(e.guid, e.msmNotifyData.Value);
                                ec = SystemErrorCodes.SUCCESS;
                            } else
                            {
                                Debugout("foo exception #17");
                            }
                            break;
                        case WlanNotificationMsm.PeerJoin:
                            if(e.msmNotifyData.HasValue)
                            {
                                target.SignalMSM_PeerJoin(e.guid, e.msmNotifyData.Value);
                                ec = SystemErrorCodes.SUCCESS;
                            } else
                            {
                                Debugout("foo exception #18");
                            }
                            break;
                        case WlanNotificationMsm.PeerLeave:
                            if(e.msmNotifyData.HasValue)
                            {
                                target.SignalMSM_PeerLeave(e.guid, e.msmNotifyData.Value);
                                ec = SystemErrorCodes.SUCCESS;
                            } else
                            {
                                Debugout("foo exception #19");
                            }
                            break;
                        case WlanNotificationMsm.AdapterRemoval:
                            if(e.msmNotifyData.HasValue)
                            {
                                target.SignalMSM_AdapterRemoval(e.guid, e.msmNotifyData.Value);
                                ec = SystemErrorCodes.SUCCESS;
                            } else
                            {
                                Debugout("foo exception #20");
                            }
                            break;
                        // RadioStateChange reads msmNotifyRadioState instead of msmNotifyData. A
                        // radio event with only msmNotifyData set is treated as missing its
                        // payload.
                        case WlanNotificationMsm.RadioStateChange:
                            if(e.msmNotifyRadioState.HasValue)
                            {
                                target.SignalMSM_RadioStateChange(e.guid, e.msmNotifyRadioState.Value);
                                ec = SystemErrorCodes.SUCCESS;
                            } else
                            {
                                Debugout("foo exception #21");
                            }
                            break;
                        case WlanNotificationMsm.SignalQualityChange:
                            if(e.msmNotifySignalQualityData.HasValue)
                            {
                                target.SignalMSM_SignalQualityChange(e.guid, e.msmNotifySignalQualityData.Value);
                                ec = SystemErrorCodes.SUCCESS;
                            } else
                            {
                                Debugout("foo exception #22");
                            }
                            break;
                        // AdapterOperationModeChange reads msmNotifyAdapterOperationModeData. Like
                        // the other guarded MSM cases, a missing value is logged and left as
                        // ERROR_INVALID_PARAMETER.
                        case WlanNotificationMsm.AdapterOperationModeChange:
                            if(e.msmNotifyAdapterOperationModeData.HasValue)
                            {
                                target.SignalMSM_AdapterOperationModeChange(e.guid, e.msmNotifyAdapterOperationModeData.Value);
                                ec = SystemErrorCodes.SUCCESS;
                            } else
                            {
                                Debugout("foo exception #23");
                            }
                            break;
                        // An MSM code not listed above returns ERROR_INVALID_DATA without calling
                        // the target.
                        default:
                            ec = SystemErrorCodes.ERROR_INVALID_DATA;
                            break;
                    }
                    break;
                default:
                    ec = SystemErrorCodes.ERROR_INVALID_DATA;
                    break;
            }
            // Apart from the null-target return, this is the only exit. At this point ec holds
            // SUCCESS, ERROR_INVALID_DATA or ERROR_INVALID_PARAMETER, depending on which branch
            // ran.
            return ec;
        }

        /// <summary>
        /// [Conditional("DEBUG_OUT")] makes the compiler drop every call to Debugout, including the
        /// building of its argument, from code compiled without the DEBUG_OUT symbol. In that build
        /// the missing-payload branches do nothing beyond leaving ec unchanged. Each message is
        /// prefixed so its origin can be identified in OutputHelper's output.
        /// </summary>
        [Conditional("DEBUG_OUT")]
        private static void Debugout(string str)
        {
            OutputHelper.WriteLine("wl:WlanNotificationDecoder:" + str);
        }

        /// <summary>
        /// ExtDebugout writes with the same prefix but is tied to EXT_DEBUGOUT, so the two kinds of
        /// output can be turned on separately. Its calls disappear when that symbol is not defined.
        /// </summary>
        [Conditional("EXT_DEBUGOUT")]
        private static void ExtDebugout(string str)
        {
            OutputHelper.WriteLine("wl:WlanNotificationDecoder:" + str);
        }
    }
}
