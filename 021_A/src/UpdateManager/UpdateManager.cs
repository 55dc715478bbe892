#define DEBUG_OUT

using System;
using System.Diagnostics;
using System.Threading;
using System.Timers;
using A;
using Interfaces;
using Fendavel.CommonUtils;
using Fendavel.OS;
using Timer               = System.Timers.Timer;
using ElapsedEventArgs    = System.Timers.ElapsedEventArgs;
using ElapsedEventHandler = System.Timers.ElapsedEventHandler;
using TimeSpan            = System.TimeSpan;

namespace UpdateManager
{
    //////////////    This source file contains    //////////////
    //////////////            UpdateManager        //////////////
    //////////////              Notification       //////////////
    ////////////////////////////////////////////////////////////

    public sealed class UpdateManager : INotificationSystem, IUpdateManager, IDisposable
    {
        #region Lock, trace, misc

        private Fendavel.CommonUtils.ITraceFactory traceFactory;
        private ITrace                         trace;
        private IUtilities                     utilities;
        private IConnectionInformation         connectionInformation;
        private IUpdateConfig                  updateConfig;
        private UpdateLoader                   updateLoader;
        private object                         syncRoot = new object();
        private DateTime                       lastWanCheck = DateTime.MinValue;
        private readonly TimeSpan              checkDelta = new TimeSpan(5, 0, 0);
 private readonly TimeSpan startupDelay = new TimeSpan(0, 2, 0);    // 2 minutes

        #endregion

        #region Member variables

        private volatile Timer                 timer;
        private UpdateCheckProcessing          updateCheckProcessing;
        private volatile UpdatesIni            updatesIni;
        private volatile bool                  backgroundCheckStarted;

        #endregion

        #region Public events

        private EventHandler<GenericEventArgs<UpdateCheckProcessing>>
            updateCheckProgressChanged;
        private EventHandler<GenericEventArgs<IUpdateCheckState>>
            updateCheckStateChanged;
        private EventHandler<NotificationChangedEventArgs>
            notificationChanged;

        #endregion

        #region Constructor, destructor

        /// <summary>
        ///   <para>Initialises a new instance of the UpdateManager
        ///   class.</para>
        /// </summary>
        /// <param name="tFactory">(I, Req) Trace factory</param>
        /// <param name="utils">(I, Req) Utility functions</param>
        /// <param name="connInfo">(I, Req) Connectivity
        /// information</param>
        /// <param name="updateConfig">(I, Req) Update process
        /// configuration</param>
        /// <param name="settings">(I, Req) Application Settings</param>
        /// <seealso cref="IUtilities"/>
        /// <seealso cref="IUpdateConfig"/>
        /// <seealso cref="A.UpdateLoader" />
        public UpdateManager(Fendavel.CommonUtils.ITraceFactory tFactory,
                             IUtilities               utils,
                             IConnectionInformation   connInfo,
                             IUpdateConfig            updateConfig,
                             ISettings                settings)
        {
            // The lock covers the startup load and timer creation, so a WAN event or timer firing
            // during construction waits until the fields are set.
            lock (this.syncRoot)
            {
                if (tFactory    is null ||
                    utils       is null ||
                    connInfo    is null ||
                    updateConfig is null)
                {
                    throw new ArgumentException(BG.A(661));
                }

                this.traceFactory = tFactory;
                this.trace = tFactory.GetDebugTracer(BG.A(768));
                this.utilities = utils;
                this.connectionInformation = connInfo;

                this.connectionInformation.WANStateChanged
                    += this.OnWANStateChanged;

                this.updateConfig = updateConfig;

                this.updateLoader = new UpdateLoader(this.traceFactory, this.utilities, settings);
                this.updateLoader.IniLoaded
                    += this.OnUpdatesIniLoaded;

                // The locally stored update info is loaded first so that state and notifications
                // are available before any online check. On failure, updatesIni stays null.
                UpdatesIni initIni = new UpdatesIni(this.traceFactory, this.utilities);

                SystemErrorCodes initErr
                    = initIni.Load(this.updateConfig.InstallVersionString);

                if (initErr == SystemErrorCodes.Success)
                {
                    this.updatesIni = initIni;
                }
                else
                {
                    this.DebugOut(string.Format(BG.A(795), initErr));
                }

                // The first timed check comes 2 minutes after startup. It still runs only if the
                // schedule says it is due.
                this.SetTimer(this.startupDelay);
            }
        }

        void IDisposable.Dispose()
        {
            // The timer is stopped first so that no elapsed callback can run against the fields
            // cleared below.
            lock (this.syncRoot)
            {
                this.StopTimer();

                this.updatesIni = null;

                this.updateLoader.IniLoaded
                    -= this.OnUpdatesIniLoaded;
                this.updateLoader = null;

                this.updateConfig = null;

                this.connectionInformation.WANStateChanged
                    -= this.OnWANStateChanged;
                this.connectionInformation = null;

                this.utilities = null;
                this.trace = null;
                this.traceFactory = null;
            }
        }

        #endregion

        #region IUpdateManager Members

        IUpdateCheckState IUpdateManager.GetUpdateCheckState()
        {
            IUpdateCheckState result;

            lock (this.syncRoot)
            {
                result = this.CreateUpdateCheckState(this.updatesIni, this.updateConfig.LastOnlineUpdateCheck);
            }

            return result;
        }

        UpdateCheckProcessing IUpdateManager.GetUpdateCheckProcessing()
        {
            UpdateCheckProcessing result;

            lock (this.syncRoot)
            {
                result = this.updateCheckProcessing;
            }

            return result;
        }

        UpdateStatus IUpdateManager.StartUpdate()
        {
            UpdateStatus result = UpdateStatus.ErrorUnknown;

            lock (this.syncRoot)
            {
                SystemErrorCodes downloadResult
                    = this.updateLoader.LoadFile(UpdateLoader.UpdateFile.SetupPackage);

                result = ToUpdateStatus(downloadResult);
            }

            return result;
        }

        void IUpdateManager.StartUpdateCheck()
        {
            lock (this.syncRoot)
            {
                this.CheckForUpdate(this.updateConfig.InstallVersionString, false);
            }
        }

        /// <summary>
        /// Lock-free add: retry until no other thread has swapped the delegate between the read and
        /// the CompareExchange. The accessors below follow the same pattern.
        /// </summary>
        public event EventHandler<GenericEventArgs<UpdateCheckProcessing>>
            UpdateCheckProgressChanged
        {
            add
            {
                EventHandler<GenericEventArgs<UpdateCheckProcessing>>
                    arg = this.updateCheckProgressChanged;

                while (true)
                {
                    EventHandler<GenericEventArgs<UpdateCheckProcessing>>
                        before = arg;

                    EventHandler<GenericEventArgs<UpdateCheckProcessing>>
                        combined = (EventHandler<
                                        GenericEventArgs<UpdateCheckProcessing>
                                    >)Delegate.Combine(before, value);

                    arg = Interlocked.CompareExchange(
                              ref this.updateCheckProgressChanged, combined, before);

                    if ((object)arg == (object)before)
                    {
                        break;
                    }
                }
            }
            remove
            {
                EventHandler<GenericEventArgs<UpdateCheckProcessing>>
                    arg = this.updateCheckProgressChanged;

                while (true)
                {
                    EventHandler<GenericEventArgs<UpdateCheckProcessing>>
                        before = arg;

                    EventHandler<GenericEventArgs<UpdateCheckProcessing>>
                        excluded = (EventHandler<
                                        GenericEventArgs<UpdateCheckProcessing>
                                    >)Delegate.Remove(before, value);

                    arg = Interlocked.CompareExchange(
                              ref this.updateCheckProgressChanged, excluded, before);

                    if ((object)arg == (object)before)
                    {
                        break;
                    }
                }
            }
        }

        public event EventHandler<GenericEventArgs<IUpdateCheckState>>
            UpdateCheckStateChanged
        {
            add
            {
                EventHandler<GenericEventArgs<IUpdateCheckState>>
                    arg = this.updateCheckStateChanged;

                while (true)
                {
                    EventHandler<GenericEventArgs<IUpdateCheckState>>
                        before = arg;

                    EventHandler<GenericEventArgs<IUpdateCheckState>>
                        combined = (EventHandler<
                                        GenericEventArgs<IUpdateCheckState>
                                    >)Delegate.Combine(before, value);

                    arg = Interlocked.CompareExchange(
                              ref this.updateCheckStateChanged, combined, before);

                    if ((object)arg == (object)before)
                    {
                        break;
                    }
                }
            }
            remove
            {
                EventHandler<GenericEventArgs<IUpdateCheckState>>
                    arg = this.updateCheckStateChanged;

                while (true)
                {
                    EventHandler<GenericEventArgs<IUpdateCheckState>>
                        before = arg;

                    EventHandler<GenericEventArgs<IUpdateCheckState>>
                        excluded = (EventHandler<
                                        GenericEventArgs<IUpdateCheckState>
                                    >)Delegate.Remove(before, value);

                    arg = Interlocked.CompareExchange(
                              ref this.updateCheckStateChanged, excluded, before);

                    if ((object)arg == (object)before)
                    {
                        break;
                    }
                }
            }
        }

        public event EventHandler<NotificationChangedEventArgs>
            NotificationChanged
        {
            add
            {
                EventHandler<NotificationChangedEventArgs>
                    arg = this.notificationChanged;

                EventHandler<NotificationChangedEventArgs>
                    before = default(EventHandler<NotificationChangedEventArgs>);

                do
                {
                    before = arg;

                    EventHandler<NotificationChangedEventArgs>
                        combined = (EventHandler<NotificationChangedEventArgs>)
                                    Delegate.Combine(before, value);

                    arg = Interlocked.CompareExchange(
                              ref this.notificationChanged,
                              combined,
                              before);

                } while ((object)arg != (object)before);
            }
            remove
            {
                EventHandler<NotificationChangedEventArgs>
                    arg = this.notificationChanged;

                EventHandler<NotificationChangedEventArgs>
                    before = default(EventHandler<NotificationChangedEventArgs>);

                do
                {
                    before = arg;

                    EventHandler<NotificationChangedEventArgs>
                        excluded = (EventHandler<NotificationChangedEventArgs>)
                                    Delegate.Remove(before, value);

                    arg = Interlocked.CompareExchange(
                              ref this.notificationChanged,
                              excluded,
                              before);

                } while ((object)arg != (object)before);
            }
        }

        #endregion

        #region INotificationSystem Members

        INotification INotificationSystem.GetNotification()
        {
            INotification result;

            lock (this.syncRoot)
            {
                result = this.CreateNotification(this.updateConfig, this.updatesIni);
            }

            return result;
        }

        void INotificationSystem.NotificationClosed(
                                    string lastPushInfoID)
        {
            lock (this.syncRoot)
            {
                // Recording the closed id makes CreateNotification return null for it, so
                // listeners get a cleared notification.
                this.updateConfig.LastHandledPushInfoID = lastPushInfoID;

                INotification ntf
                    = this.CreateNotification(this.updateConfig, this.updatesIni);

                this.RaiseNotificationChanged(ntf);
            }
        }

        #endregion

        #region Event management functions

        private void OnUpdatesIniLoaded(object _,
                                        UpdateLoader.IniLoadedEventArgs arg)
        {
            lock (this.syncRoot)
            {
                if (arg != null)
                {
                    if (arg.Result == SystemErrorCodes.Success &&
                        arg.UpdatesIni != null)
                    {
                        DateTime now = DateTime.Now;

                        this.updatesIni = arg.UpdatesIni;

                        // The check time is stored before the notification and state are built, so
                        // the reported state uses the same "now".
                        this.StoreCheckTime(this.updateConfig, arg.UpdatesIni.NextLoad, now);

                        INotification notification
                                          = this.CreateNotification(this.updateConfig, arg.UpdatesIni);
                        this.RaiseNotificationChanged(notification);

                        UpdateCheckState state = this.CreateUpdateCheckState(arg.UpdatesIni, now);
                        this.RaiseUpdateCheckStateChanged(state);
                    }

                    // A check started silently in the background does not raise progress events.
                    // Its state and notification are still raised above when it succeeds.
                    if (!this.backgroundCheckStarted)
                    {
                        UpdateCheckProcessing processing
                            = this.ToUpdateCheckProcessing(arg.Result, arg.UpdatesIni);
                        this.updateCheckProcessing = processing;
                        this.RaiseUpdateCheckProgressChanged(processing);
                    }
                }
                else // null arg
                {
                    this.DebugOut(BG.A(1));

                    if (!this.backgroundCheckStarted)
                    {
                        UpdateCheckProcessing processing
                            = UpdateCheckProcessing.ErrorUnknown;
                        this.updateCheckProcessing = processing;
                        this.RaiseUpdateCheckProgressChanged(processing);
                    }
                }

                // Every load result, including a failure or a null arg, re-arms the timer with at
                // least checkDelta. This keeps the periodic check alive.
                TimeSpan period = this.GetRemainingTime(this.updateConfig);

                // Wait at least 'checkDelta' before the next check.
                if (period < this.checkDelta)
                {
                    period = this.checkDelta;
                }

                this.SetTimer(period);

                // This is cleared only after the progress decision above, so the current result is
                // still judged by how it was started.
                this.backgroundCheckStarted = false;
            }
        }

        private void OnWANStateChanged(object                _,
                                       WANStateEventArgs     wanArgs)
        {
            lock (this.syncRoot)
            {
                if (this.connectionInformation.IsConnectedWANState(
                        wanArgs.WANState))
                {
                    // The first WAN connect (lastWanCheck still MinValue) always attempts a check.
                    // Later connects within 5 h are ignored. CheckForUpdate still applies the
                    // schedule.
                    if (this.lastWanCheck != DateTime.MinValue &&
                        DateTime.Now - this.lastWanCheck <= this.checkDelta)
                    {
                        // Within 'checkDelta' after last check:
                        // reject.
                    }
                    else
                    {
                        // Either the first startup or the
                        // 'checkDelta' time span has
                        // been exceeded since last check,
                        // so perform a new check.
                        this.lastWanCheck = DateTime.Now;

                        this.CheckForUpdate(this.updateConfig.InstallVersionString,
                                            true);
                    }
                }
            }
        }

        private void OnTimerElapsed(object       _,
                                    ElapsedEventArgs __)
        {
            lock (this.syncRoot)
            {
                // If timer still maintained, stop it.
                if (this.timer != null)
                {
                    this.timer.Dispose();
                    this.timer = null;
                }

                this.CheckForUpdate(this.updateConfig.InstallVersionString, true);
            }
        }

        #endregion

        #region Other functions (private)

        /* LOCKS: INTERNAL */
        private void SetTimer(TimeSpan interval)
        {
            // Only one timer may exist. Replacing it without disposing would leave the old one
            // able to fire a second check.
            this.StopTimer();  // clear any existing timer

            this.timer = new Timer(Math.Min(interval.TotalMilliseconds, (double)Int32.MaxValue));
            this.timer.Elapsed += this.OnTimerElapsed;
            // One-shot timer: each firing leads to an explicit SetTimer for the next period.
            this.timer.AutoReset = false;
            this.timer.Enabled = true;
        }

        /* LOCKS: INTERNAL */
        private void StopTimer()
        {
            if (this.timer != null)
            {
                this.timer.Dispose();
                this.timer = null;
            }
        }

        /* LOCKS: EXTERN */
        private void CheckForUpdate(string installVersion,
                                    bool   runInBackground)
        {
            // Check how much time is left until next periodic
            // update check is performed.
            if (runInBackground)
            {
                TimeSpan measure = this.GetRemainingTime(this.updateConfig);

                if (measure > TimeSpan.MinValue)
                {
                    // Wait at least 'checkDelta' before checking again.
                    if (measure < this.checkDelta)
                    {
                        measure = this.checkDelta;
                    }

                    this.SetTimer(measure);
                    return;
                }
            }

            // If timer still maintained, stop it.
            this.StopTimer();

            SystemErrorCodes result =
                this.updateLoader.StartIniLoad(installVersion);

            // Only user-started checks report progress, and they clear backgroundCheckStarted so
            // the load callback reports their result. A silent background check sets the flag
            // instead, so its completion is not reported as progress.
            if (!runInBackground)
            {
                this.backgroundCheckStarted = false;

                // ERROR_INVALID_STATE means a load is already running, so it is reported as
                // Checking rather than as an error.
                if (result == SystemErrorCodes.Success ||
                    result == SystemErrorCodes.ERROR_INVALID_STATE)
                {
                    // Check started or already in progress.
                    this.updateCheckProcessing = UpdateCheckProcessing.UpdateCheckInProgress;

                    this.RaiseUpdateCheckProgressChanged(UpdateCheckProcessing.UpdateCheckInProgress);
                }
                else
                {
                    UpdateCheckProcessing processing = this.ToUpdateCheckProcessing(result, null);

                    this.updateCheckProcessing = processing;
                    this.RaiseUpdateCheckProgressChanged(processing);
                    this.SetTimer(this.checkDelta);
                }
            }
            else if (result == SystemErrorCodes.Success)
            {
                // Don't notify on error-free start of a
                // background check.
                this.backgroundCheckStarted = true;
            }
            else
            {
                // Don't notify, and try again later
                if (result != SystemErrorCodes.ERROR_INVALID_STATE)
                {
                    this.SetTimer(this.checkDelta);
                }
            }
        }

        /* LOCKS: INTERNAL */
        private TimeSpan GetRemainingTime(IUpdateConfig updateConfig)
        {
            DateTime now = DateTime.Now;

            TimeSpan result = TimeSpan.MinValue;

            DateTime last = updateConfig.LastOnlineUpdateCheck;

            // TimeSpan.MinValue is the "overdue" marker, and callers test for it with ">
            // TimeSpan.MinValue". A never-run check (DateTime.MinValue) is therefore always
            // overdue.
            if (last.CompareTo(DateTime.MinValue) == 0)
            {
                // No check performed yet:
                // Return 'overdue'
                result = TimeSpan.MinValue;
            }
            else if (last.CompareTo(now) > 0 /*last > now*/)
            {
                // Last update check set in future: Calculation error.
                // Correct by setting to current date, and return
                // full 'update-cycle' period, i.e. the full
                // update interval in days.
                updateConfig.LastOnlineUpdateCheck = now;

                result = new TimeSpan(
                             (int)updateConfig.UpdateNextLoadInterval,
                             0, 0, 0);
            }
            else
            {
                // Last update check in past or equal: Calculate
                // remaining time span, in which an update check is
                // performed.
                uint      interval = updateConfig.UpdateNextLoadInterval;

                // Get remaining period till next scheduled
                // update check
                last = last.AddDays(interval);

                int       compare  = last.CompareTo(now);

                // Period overdue? Time to check again !
                if (compare <= 0)
                {
                    result = TimeSpan.MinValue;
                }
                else
                {
                    // The extra minute makes the timer fire just after the due time rather than
                    // just before it. Otherwise GetRemainingTime could still report time left and
                    // reschedule instead of checking. Example: last check at 10:00 with a 1-day
                    // interval, now 10:00 the next morning minus 5 h, gives a wait of 5 h 1 min.
                    result = last.AddMinutes(1.0) - now;
                }
            }

            return result;
        }

        /* LOCKS: INTERNAL */
        private void StoreCheckTime(IUpdateConfig config,
                                    uint         nextCheckInterval,
                                    DateTime     now)
        {
            config.LastOnlineUpdateCheck = now;

            // The server-supplied interval is accepted only within 1..365 days. Zero or larger
            // values keep the previous interval, while the check time is still updated.
            if (nextCheckInterval > 0 && nextCheckInterval <= 365)
            {
                config.UpdateNextLoadInterval = nextCheckInterval;
            }
        }

        /* LOCKS: INTERNAL */
        private INotification CreateNotification(IUpdateConfig  config,
                                                 UpdatesIni     updateInfo)
        {
            INotification result = null;

            // A notification is produced only for a push id that has not already been closed by
            // the user. A null id or null info yields null.
            if (updateInfo != null &&
                updateInfo.PushInfoID != null &&
                updateInfo.PushInfoID != config.LastHandledPushInfoID)
            {
                result = new Notification(
                                updateInfo.PushInfoID,
                                updateInfo.PushInfoLinkText,
                                updateInfo.PushInfoLinkURL,
                                updateInfo.PushInfoText);
            }

            return result;
        }

        private static UpdateStatus ToUpdateStatus(SystemErrorCodes   downloadResult)
        {
            UpdateStatus result = UpdateStatus.ErrorUnknown;

            switch (downloadResult)
            {
                case SystemErrorCodes.Success:
                    result = UpdateStatus.Success;
                    break;

                // Both access denied and not found are reported as files that could not be
                // replaced.
                case SystemErrorCodes.ERROR_ACCESS_DENIED:
                case SystemErrorCodes.ERROR_NOT_FOUND:
                    result = UpdateStatus.ProtectedFiles;
                    break;

                case SystemErrorCodes.ERROR_FILE_NOT_FOUND:
                    result = UpdateStatus.NoPackageOnServer;
                    break;

                default:
                    result = UpdateStatus.ErrorUnknown;
                    break;
            }

            return result;
        }

        /* LOCKS: INTERNAL */
        private UpdateCheckState CreateUpdateCheckState(UpdatesIni updateIni,
                                          DateTime  at)
        {
            UpdateCheckState result = null;

            if (updateIni != null)
            {
                string socialNetwUserAgent = null;
                // Each user agent is decrypted separately. A decrypt failure is logged and leaves
                // that value null, without affecting the other value or the state.
                if (!string.IsNullOrEmpty(
                     updateIni.SocialNetwUserAgent))
                {
                    try
                    {
                        socialNetwUserAgent
                            = AESEncryptionHelper.DecryptStringFromHexString(
                                  updateIni.SocialNetwUserAgent);
                    }
                    catch (Exception ex)
                    {
                        this.DebugOut(
                            BG.A(149) + ex.Message);
                    }
                }

                string socialNetwTwitterUserAgent = null;
                if (!string.IsNullOrEmpty(
                        updateIni.SocialNetwTwitterUserAgent))
                {
                    try
                    {
                        socialNetwTwitterUserAgent
                            = AESEncryptionHelper.DecryptStringFromHexString(
                                updateIni.SocialNetwTwitterUserAgent);
                    }
                    catch (Exception ex)
                    {
                        this.DebugOut(
                                BG.A(149) + ex.Message);
                    }
                }

                result = new UpdateCheckState(updateIni.UpdateAvailable,
                                                   at,
                                                   updateIni.CoCPitUpdateVersion,
                                                   updateIni.Description,
                                                   updateIni.ReportingIDs,
                                                   updateIni.ReportingNextWriteInterval,
                                                   socialNetwUserAgent,
                                                   socialNetwTwitterUserAgent);
            }
            else
            {
                result = new UpdateCheckState(false,
                                                   at,
                                                   null, null, null, 0, null, null);
            }

            return result;
        }

        private UpdateCheckProcessing ToUpdateCheckProcessing(
                                          SystemErrorCodes downloadResult,
                                          UpdatesIni loadedInfo)
        {
            UpdateCheckProcessing result
                                          = UpdateCheckProcessing.ErrorUnknown;

            switch (downloadResult)
            {
                case SystemErrorCodes.Success:
                    if (loadedInfo != null)
                    {
                        result = loadedInfo.UpdateAvailable
                                     ? UpdateCheckProcessing.UpdateAvailable
                                     : UpdateCheckProcessing.NoUpdateAvailable;
                    }
                    else
                    {
                        this.DebugOut(BG.A(220));
                        result = UpdateCheckProcessing.ErrorUnknown;
                    }
                    break;

                case SystemErrorCodes.ERROR_HOST_UNREACHABLE:
                    result
                        = UpdateCheckProcessing.ErrorHostUnreachable;
                    break;

                // A load already in progress is shown as still checking.
                case SystemErrorCodes.ERROR_INVALID_STATE:
                    result
                        = UpdateCheckProcessing.UpdateCheckInProgress;
                    break;

                default: // Not handled, revert to generic error
                    result = UpdateCheckProcessing.ErrorUnknown;
                    break;
            }

            return result;
        }

        /////////////////////////////////////////////////////////
        // Event accu
        ////
        internal void RaiseUpdateCheckProgressChanged(UpdateCheckProcessing state)
        {
            // Handler exceptions are caught and logged, so a faulty subscriber cannot break the
            // check cycle while the lock is held.
            try
            {
                EventHandler<GenericEventArgs<UpdateCheckProcessing>>
                    e = this.updateCheckProgressChanged;
                if (e != null)
                {
                    e(this, new GenericEventArgs<UpdateCheckProcessing>(state));
                }
            }
            catch (Exception e)
            {
                this.DebugOut(
                    BG.A(410) + e.Message);
            }
        }

        internal void RaiseUpdateCheckStateChanged(IUpdateCheckState state)
        {
            try
            {
                EventHandler<GenericEventArgs<IUpdateCheckState>>
                    e = this.updateCheckStateChanged;
                if (e != null)
                {
                    e(this, new GenericEventArgs<IUpdateCheckState>(state));
                }
            }
            catch (Exception e)
            {
                this.DebugOut(
                    BG.A(497) + e.Message);
            }
        }

        internal void RaiseNotificationChanged(INotification state)
        {
            try
            {
                EventHandler<NotificationChangedEventArgs>
                    e = this.notificationChanged;

                if (e != null)
                {
                    e(this, new NotificationChangedEventArgs(state));
                }
            }
            catch (Exception e)
            {
                this.DebugOut(
                    BG.A(578) + e.Message);
            }
        }
        ////// Local debug support accu
        ////
        [Conditional("EXT_DEBUG_OUT")]
        private void ExtDebugOut(string log)
        {
            if (this.trace is null)
            {
                return;
            }

            this.trace.Writeline(log);
        }

        [Conditional("DEBUG_OUT")]
        private void DebugOut(string log)
        {
            if (this.trace != null)
            {
                this.trace.Writeline(log);
            }
        }
        ////
        /////////////////////////////////////////////////////////

        #endregion
    }

    public sealed class Notification
        : INotification
    {
        internal Notification(string id,
                              string linkText,
                              string linkUrl,
                              string text)
        {
            this.Id       = id;
            this.LinkText = linkText;
            this.LinkUrl  = linkUrl;
            this.Text     = text;
        }
        #region INotification Members

        public string Id
        {
            get
            {
                return this.id;
            }
            private set
            {
                this.id = value;
            }
        }

        public string LinkText
        {
            get
            {
                return this.linkText;
            }
            private set
            {
                this.linkText = value;
            }
        }

        public string LinkUrl
        {
            get
            {
                return this.linkUrl;
            }
            private set
            {
                this.linkUrl = value;
            }
        }

        public string Text
        {
            get
            {
                return this.text;
            }
            private set
            {
                this.text = value;
            }
        }

        #endregion

        private string id;
        private string linkText;
        private string linkUrl;
        private string text;
    }
}
