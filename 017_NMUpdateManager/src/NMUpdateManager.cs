/*
 * Schedules and runs online update checks for the installed program and reports their progress and
 * results through two events. The constructor loads the stored update ini and arms a one-shot
 * timer for a first check after two minutes. Later checks come from that timer, from WAN-connected
 * notifications and from explicit calls, and all of them go through StartUpdateCheck under
 * m_instanceLock. The downloader reports completion through UpdateDone, which stores the new ini,
 * writes the check time and next-load interval into the config, raises the events and re-arms the
 * timer for at least five hours. DEBUG_OUT is defined here, so ErrorOut calls stay compiled in.
 */
#region Debug Options

#define DEBUG_OUT

#endregion Debug Options

using System;
using System.Diagnostics;
using System.Timers;
using Interfaces;
using Fendavel.CommonUtils;
using Fendavel.OS;

namespace NMUpdateManager
{
    /// <summary>
    /// Diese Klasse verwaltet das interne Update von NetzManager
    /// </summary>
    public sealed class NMUpdateManager : INMUpdateManager, IDisposable
    {
        #region Attributes

        private ITraceFactory           m_traceFactory;
        private ITrace                  m_debugTracer;
        private IUtilities              m_utilities;

        /// <summary>
        /// Null until SetIConnectionInformation is called; until then WANStateChanged returns at
        /// once and only the timer and explicit calls start checks.
        /// </summary>
        private IConnectionInformation  m_connectionInformation;

        private INMUpdateConfig         m_updateConfig;

        /// <summary>
        /// Runs update checks and installer downloads; its UpdateDone event is attached in the
        /// constructor and detached in Dispose.
        /// </summary>
        private UpdateDownload          m_downloader;

        /// <summary>
        /// Serializes the constructor, the interface methods, Dispose and the timer, WAN and
        /// downloader handlers, so check state and the timer are changed by one thread at a time.
        /// </summary>
        private object                  m_instanceLock  = new Object();

        /// <summary>
        /// DateTime.MinValue means no WAN connection has triggered a check yet.
        /// </summary>
        private DateTime                m_lastDateWANConnected  = DateTime.MinValue;

        /// <summary>
        /// Lower bound for every scheduled check delay, retry delay after a failed start, and the
        /// minimum gap between WAN-triggered checks.
        /// </summary>
        private readonly TimeSpan       m_minCheckTimerDelta    = new TimeSpan(5, 0, 0);

        /// <summary>
        /// Delay before the first check after construction.
        /// </summary>
        private readonly TimeSpan       m_initialCheckTimeDelta = new TimeSpan(0, 2, 0);

        /// <summary>
        /// One-shot timer; at most one exists, because CreateTimer disposes the previous one before
        /// making a new one.
        /// </summary>
        private volatile Timer          m_updateCheckTimer  = null;

        /// <summary>
        /// Last processing state sent through UpdateCheckProgressChanged, returned by
        /// GetUpdateCheckProcessing.
        /// </summary>
        private NMUpdateCheckProcessing m_updateCheckProcessing;

        /// <summary>
        /// Null until an ini has loaded; replaced by each successful check in UpdateDone.
        /// </summary>
        private volatile NMUpdatesIni   m_loadedIni             = null;

        /// <summary>
        /// True while a check started by the timer or a WAN event is in flight; UpdateDone then
        /// raises no progress event, so only checks started through the interface report progress.
        /// </summary>
        private volatile bool           m_isStartCheckRunning   = false;

        private volatile bool           m_isDisposed            = false;

        /// <summary>
        /// Backing delegate of UpdateCheckProgressChanged, changed only by the lock-free accessors
        /// below.
        /// </summary>
        private EventHandler<GenericEventArgs<NMUpdateCheckProcessing>> m_updateCheckProgressChanged;

        private EventHandler<GenericEventArgs<INMUpdateCheckState>>     m_updateCheckStateChanged;

        #endregion Attributes

        /// <summary>
        /// Throws ArgumentException if any argument is null. A failed ini load is only logged:
        /// m_loadedIni stays null and GetUpdateCheckState reports no update until a check succeeds,
        /// but the first check is still scheduled.
        /// </summary>
        public NMUpdateManager(ITraceFactory tFactory, IUtilities utils, INMUpdateConfig updateConfig)
        {
            lock(m_instanceLock)
            {
                if(tFactory == null || utils == null || updateConfig == null)
                    throw new ArgumentException("parameter null");

                m_traceFactory  = tFactory;
                m_debugTracer   = tFactory.GetDebugTracer("NMUDT");
                m_utilities     = utils;
                m_updateConfig  = updateConfig;

                m_downloader            = new UpdateDownload(m_traceFactory, m_utilities);
                m_downloader.UpdateDone += this.UpdateDone;

                NMUpdatesIni loadedIni  = new NMUpdatesIni(m_traceFactory, m_utilities);
                SystemErrorCodes loadedIniResult    = loadedIni.Load(m_updateConfig.InstallVersionString);

                if(SystemErrorCodes.NoError == loadedIniResult)
                    m_loadedIni = loadedIni;
                else
                    ErrorOut(String.Format("Loading of initial db/update ini failed! SystemErrorCode: {0}", loadedIniResult));

                // first update check starts after '2 minutes'
                CreateTimer(m_initialCheckTimeDelta);
            }
        }

        #region public methods

        /// <summary>
        /// Not taken under m_instanceLock. The old source is detached first so a replacement does
        /// not leave this handler on two sources. conInfo must not be null, because the handler is
        /// attached to it directly.
        /// </summary>
        public void SetIConnectionInformation(IConnectionInformation conInfo)
        {
            if(m_connectionInformation != null)
                m_connectionInformation.WANStateChanged -= this.WANStateChanged;

            m_connectionInformation                 = conInfo;
            m_connectionInformation.WANStateChanged += this.WANStateChanged;
        }

        #endregion public methods

        #region INMUpdateManager

        /// <summary>
        /// m_isDisposed is set before the lock, so a second call returns early. Disposing the timer
        /// and detaching both handlers stops the timer, WAN and downloader paths of this instance
        /// from starting further checks.
        /// </summary>
        void System.IDisposable.Dispose()
        {
            if(m_isDisposed)
                return;

            GC.SuppressFinalize(this);
            m_isDisposed    = true;

            lock (m_instanceLock)
            {
                DisposeTimer();

                m_downloader.UpdateDone -= this.UpdateDone;

                if(m_connectionInformation != null)
                    m_connectionInformation.WANStateChanged -= this.WANStateChanged;
            }
        }

        /// <summary>
        /// returns the state of the last update check
        /// </summary>
        /// <returns>state of update check</returns>
        INMUpdateCheckState INMUpdateManager.GetUpdateCheckState()
        {
            INMUpdateCheckState retVal = null;
            // With no ini loaded, CreateUpdateState returns a state with no update available,
            // carrying only the configured last check time.
            lock(m_instanceLock)
            {
                // m_loadedIni actual loaded ini info
                retVal = this.CreateUpdateState(m_loadedIni, m_updateConfig.LastOnlineUpdateCheck);
            }
            return retVal;
        }

        /// <summary>
        /// returns the processing state of the update check
        /// </summary>
        /// <returns>state of update check</returns>
        NMUpdateCheckProcessing INMUpdateManager.GetUpdateCheckProcessing()
        {
            NMUpdateCheckProcessing retVal;
            lock(m_instanceLock)
            {
                retVal = m_updateCheckProcessing;
            }
            return retVal;
        }

        /// <summary>
        /// starts the download of the installer update
        /// </summary>
        /// <returns>status of the update start</returns>
        NMUpdateStatus INMUpdateManager.StartUpdate()
        {
            // Returned unchanged if the mapping finds no match; for example ERROR_NOT_FOUND maps
            // to AccessDenied and any unlisted code to Error.
            NMUpdateStatus  retVal  = NMUpdateStatus.Error;

            lock (m_instanceLock)
            {
                SystemErrorCodes    eC  = m_downloader.StartUpdateDownload(UpdateDownload.InstallerUpdateFileName);
                retVal  = MapUpdateDownloadToUpdateStatus(eC);
            }

            return retVal;
        }

        /// <summary>
        /// starts an update check immediately
        /// </summary>
        void INMUpdateManager.StartUpdateCheck()
        {
            lock (m_instanceLock)
            {
                // Passing false skips the due-date test, so the check starts now and its progress
                // is reported through events.
                this.StartUpdateCheck(m_updateConfig.InstallVersionString, false);
            }
        }

        #endregion INMUpdateManager

        #region public events

        /// <summary>
        /// fired when the processing state of the update check changes
        /// </summary>
        public event EventHandler<GenericEventArgs<NMUpdateCheckProcessing>> UpdateCheckProgressChanged
        {
            add
            {
                EventHandler<GenericEventArgs<NMUpdateCheckProcessing>>    oldValue;
                EventHandler<GenericEventArgs<NMUpdateCheckProcessing>>    newValue = m_updateCheckProgressChanged;
                // Lock-free add: combine with the value last read and swap it in only if the field
                // still holds that value; if another thread changed it in between, retry with the
                // newer value.
                do
                {
                    oldValue    = newValue;
                    EventHandler<GenericEventArgs<NMUpdateCheckProcessing>>    tmpValue    = (EventHandler<GenericEventArgs<NMUpdateCheckProcessing>>)Delegate.Combine(oldValue, value);
                    newValue    = System.Threading.Interlocked.CompareExchange(ref m_updateCheckProgressChanged, tmpValue, oldValue);
                }
                while (newValue != oldValue);
            }
            remove
            {
                EventHandler<GenericEventArgs<NMUpdateCheckProcessing>>    oldValue;
                EventHandler<GenericEventArgs<NMUpdateCheckProcessing>>    newValue    = m_updateCheckProgressChanged;
                do
                {
                    oldValue    = newValue;
                    EventHandler<GenericEventArgs<NMUpdateCheckProcessing>>    tmpValue    = (EventHandler<GenericEventArgs<NMUpdateCheckProcessing>>)Delegate.Remove(oldValue, value);
                    newValue    = System.Threading.Interlocked.CompareExchange(ref m_updateCheckProgressChanged, tmpValue, oldValue);
                }
                while (newValue != oldValue);
            }
        }

        /// <summary>
        /// fired when a new update check state is available
        /// </summary>
        public event EventHandler<GenericEventArgs<INMUpdateCheckState>> UpdateCheckStateChanged
        {
            add
            {
                EventHandler<GenericEventArgs<INMUpdateCheckState>>    oldValue;
                EventHandler<GenericEventArgs<INMUpdateCheckState>>    newValue    = m_updateCheckStateChanged;
                // Same compare-and-swap loop as UpdateCheckProgressChanged, for the state event.
                do
                {
                    oldValue    = newValue;
                    EventHandler<GenericEventArgs<INMUpdateCheckState>>    tmpValue    = (EventHandler<GenericEventArgs<INMUpdateCheckState>>)Delegate.Combine(oldValue, value);
                    newValue    = System.Threading.Interlocked.CompareExchange(ref m_updateCheckStateChanged, tmpValue, oldValue);
                }
                while (newValue != oldValue);
            }
            remove
            {
                EventHandler<GenericEventArgs<INMUpdateCheckState>>    oldValue;
                EventHandler<GenericEventArgs<INMUpdateCheckState>>    newValue    = m_updateCheckStateChanged;
                do
                {
                    oldValue    = newValue;
                    EventHandler<GenericEventArgs<INMUpdateCheckState>>    tmpValue    = (EventHandler<GenericEventArgs<INMUpdateCheckState>>)Delegate.Remove(oldValue, value);
                    newValue    = System.Threading.Interlocked.CompareExchange(ref m_updateCheckStateChanged, tmpValue, oldValue);
                }
                while (newValue != oldValue);
            }
        }

        #endregion public events

        #region eventhandler

        #region m_downloader events

        private void UpdateDone(Object o, UpdateDownloadDoneEventArgs ev)
        {
            lock (m_instanceLock)
            {
                if(ev != null)
                {
                    // Only a successful result with an ini replaces m_loadedIni and the config's
                    // last check time; a failed check keeps the previous ini and timestamps.
                    if(SystemErrorCodes.NoError == ev.Result
                        && ev.LoadedNMUpdates != null)
                    {
                        DateTime    lastCheck   = DateTime.Now;

                        m_loadedIni             = ev.LoadedNMUpdates;

                        // update informations
                        UpdateConfigState(m_updateConfig, ev.LoadedNMUpdates.NextLoad, lastCheck);

                        NMUpdateCheckState uCState  = this.CreateUpdateState(ev.LoadedNMUpdates, lastCheck);

                        this.OutUpdateCheckState(uCState);
                    }

                    // Progress goes out only for checks started through the interface; background
                    // checks report only through UpdateCheckStateChanged.
                    if(!m_isStartCheckRunning)
                    {
                        NMUpdateCheckProcessing processing  = this.MapUpdateDownloadToUpdateCheckProcessing(ev.Result, ev.LoadedNMUpdates);
                        m_updateCheckProcessing             = processing;
                        this.OutUpdateCheckProgress(processing);
                    }
                }
                else
                {
                    ErrorOut("UpdateDone, failed! No result or ini (ev == null || SystemErrorCodes.NoError != ev.Result || ev.LoadedNMUpdates == null)");

                    if(!m_isStartCheckRunning)
                    {
                        NMUpdateCheckProcessing processing  = NMUpdateCheckProcessing.UpdateCheckFailed;
                        m_updateCheckProcessing             = processing;
                        this.OutUpdateCheckProgress(processing);
                    }
                }

                // now setup timer to the next download
                TimeSpan    timerToUpdateCheck  = GetMinRelativeTimerCheck(m_updateConfig);
                // GetMinRelativeTimerCheck returns TimeSpan.MinValue when a check is already due,
                // and this clamp turns that into five hours. Example: a last check just now with a
                // 7-day interval gives about 7 days plus one minute; a 1-day interval gives 1 day
                // plus one minute; both exceed five hours and stay as they are.
                if(timerToUpdateCheck < m_minCheckTimerDelta)
                    timerToUpdateCheck  = m_minCheckTimerDelta;
                CreateTimer(timerToUpdateCheck);

                // Cleared after each completion, whether or not the check succeeded, so the next
                // interface-started check reports progress again.
                m_isStartCheckRunning   = false;
            }
        }

        #endregion m_downloader events

        #region m_connectionInformation events

        private void WANStateChanged(Object o, WANStateEventArgs ev)
        {
            // have no ref to the connection interface – what we have to do in this case
            if(m_connectionInformation == null)
                return;
            lock(m_instanceLock)
            {
                // Only a transition to a connected state counts, and only once per five hours.
                // Example: a check at 08:00 ignores a reconnect at 12:00; m_lastDateWANConnected
                // stays 08:00, so a reconnect at 13:01 starts one.
                if(m_connectionInformation.IsConnectedWANState(ev.WANState) // online check on
                    && (DateTime.MinValue == m_lastDateWANConnected     // first time online
                        || DateTime.Now - m_lastDateWANConnected > m_minCheckTimerDelta))   // or connected, 5 hours since last connected
                {
                    m_lastDateWANConnected  = DateTime.Now;

                    // Delayed mode may only re-arm the timer if the configured interval has not
                    // yet passed.
                    this.StartUpdateCheck(m_updateConfig.InstallVersionString, true);
                }
            }
        }

        #endregion m_connectionInformation events

        #region m_updateCheckTimer events

        private void UpdateTimerElapsed(Object o, ElapsedEventArgs ev)
        {
            lock (m_instanceLock)
            {
                // first: if on checking on, check again
                if(m_updateCheckTimer != null)
                {
                    // AutoReset is false, so the timer is spent after this event and is disposed
                    // here before StartUpdateCheck decides whether to run or to re-arm.
                    m_updateCheckTimer.Dispose();
                    m_updateCheckTimer  = null;
                }

                StartUpdateCheck(m_updateConfig.InstallVersionString, true);
            }
        }

        #endregion m_updateCheckTimer events

        #endregion eventhandler

        #region methods

        /// <summary>
        /// setup interval timer
        /// </summary>
        /// <param name="relTimeSpan">time till next check for update</param>
        private void CreateTimer(TimeSpan relTimeSpan)
        {
            // first: if on checking on, check again
            DisposeTimer();

            // System.Timers.Timer accepts intervals only up to Int32.MaxValue milliseconds (about
            // 24.8 days), so longer spans are cut to that; the following elapse then re-arms after
            // checking the due date again.
            m_updateCheckTimer				= new Timer(Math.Min(relTimeSpan.TotalMilliseconds, Int32.MaxValue));
            m_updateCheckTimer.Elapsed      += this.UpdateTimerElapsed;
            // One-shot; each elapse is followed by an explicit CreateTimer from StartUpdateCheck
            // or UpdateDone.
            m_updateCheckTimer.AutoReset    = false;
            m_updateCheckTimer.Enabled      = true;
        }

        /// <summary>
        /// deletes regular update check timer, continuous checking off
        /// </summary>
        private void DisposeTimer()
        {
            if(m_updateCheckTimer != null)
            {
                m_updateCheckTimer.Dispose();
                m_updateCheckTimer  = null;
            }
        }

        /// <summary>
        /// start update check, loads ini file und determine some facts
        /// <para>informs via events about running state and results</para>
        /// </summary>
        /// <param name="verString">version string of installed NetzManager</param>
        /// <param name="delayed">use WAN check</param>
        private void StartUpdateCheck(String verString, Boolean delayed)
        {
            // Delayed mode runs a check only when none was ever recorded or the next-load interval
            // has passed; otherwise it re-arms the timer for the remaining time, at least five
            // hours.
            if(delayed)
            {
                // delay update check
                TimeSpan    timerToUpdateCheck  = this.GetMinRelativeTimerCheck(m_updateConfig);
                if(timerToUpdateCheck > TimeSpan.MinValue)
                {
                    if(timerToUpdateCheck < m_minCheckTimerDelta)
                        timerToUpdateCheck  = m_minCheckTimerDelta;
                    CreateTimer(timerToUpdateCheck);

                    return;
                }
            }

            // regular check immediately
            this.DisposeTimer();

            // The pending timer was disposed just before this, so no scheduled check can fire
            // while this one runs; the next timer comes from UpdateDone or from the failure
            // branches below.
            SystemErrorCodes    eC  = m_downloader.StartUpdateCheck(verString);
            if(!delayed)
            {
                // An interface-started check clears the flag, so its completion in UpdateDone
                // raises a progress event even if a background check was in flight.
                m_isStartCheckRunning   = false;
                // ERROR_INVALID_STATE is treated as a check already running and is reported as
                // DownloadRunning, the same as a fresh start.
                if(eC == SystemErrorCodes.NoError || SystemErrorCodes.ERROR_INVALID_STATE == eC)
                {
                    // now online check
                    m_updateCheckProcessing = NMUpdateCheckProcessing.DownloadRunning;
                    OutUpdateCheckProgress(NMUpdateCheckProcessing.DownloadRunning);
                }
                else
                {
                    NMUpdateCheckProcessing processing  = MapUpdateDownloadToUpdateCheckProcessing(eC, null);
                    m_updateCheckProcessing             = processing;
                    OutUpdateCheckProgress(processing);
                    // A check that could not start retries after five hours instead of waiting for
                    // UpdateDone.
                    CreateTimer(m_minCheckTimerDelta);
                }
            }
            else
            {
                // On success the flag suppresses progress events in UpdateDone. For
                // ERROR_INVALID_STATE no timer is armed here, and UpdateDone arms the next one
                // when the running check completes; any other error retries after five hours.
                if(eC == SystemErrorCodes.NoError)
                {
                    m_isStartCheckRunning   = true;                                
                    return;
                }

                // try it forever
                if(SystemErrorCodes.ERROR_INVALID_STATE != eC)
                    CreateTimer(m_minCheckTimerDelta);
            }
        }

        /// <summary>
        /// determines the time till the next online update check
        /// </summary>
        /// <param name="updateConfig"></param>
        /// <returns>min next load</returns>
        private TimeSpan GetMinRelativeTimerCheck(INMUpdateConfig updateConfig)
        {
            // TimeSpan.MinValue means a check is due now; any other value is the time left until
            // the next one is due.
            DateTime    now             = DateTime.Now;
            TimeSpan    timeSpanUpdData = TimeSpan.MinValue;

            DateTime    basedDateTime   = updateConfig.LastOnlineUpdateCheck;
            // No recorded check: due at once.
            if(0 == basedDateTime.CompareTo(DateTime.MinValue))
            {
                timeSpanUpdData = TimeSpan.MinValue;
            }
            else if(1 == basedDateTime.CompareTo(now))
            {
                // A recorded check in the future is reset to now and the full interval is
                // returned, so a clock set back does not postpone checks indefinitely.
                updateConfig.LastOnlineUpdateCheck  = now;
                timeSpanUpdData = new TimeSpan((int)updateConfig.UpdateNextLoadInterval, 0, 0, 0);
            }
            else
            {
                UInt32  days            = updateConfig.UpdateNextLoadInterval;
                basedDateTime           = basedDateTime.AddDays(days);
                // Example: last check 3 days ago with a 7-day interval gives 4 days plus the
                // one-minute margin; last check 8 days ago gives MinValue. An interval of 0 always
                // makes a past check due.
                int nextRemainingDays   = basedDateTime.CompareTo(now);
                if(0 >= nextRemainingDays)
                    timeSpanUpdData = TimeSpan.MinValue;
                else
                    timeSpanUpdData = basedDateTime.AddMinutes(1) - now;
            }
            return timeSpanUpdData;
        }

        /// <summary>
        /// stores the last online check and the next load interval
        /// </summary>
        /// <param name="updateConfig">updateConfig</param>
        /// <param name="nextLoad">days till next download</param>
        /// <param name="lastCheck">last online check</param>
        private void UpdateConfigState(INMUpdateConfig updateConfig, UInt32 nextLoad, DateTime lastCheck)
        {
            // The last check time is always stored; the interval changes only for values from 1 to
            // 365 days, so 0 or 400 keeps the previous interval.
            updateConfig.LastOnlineUpdateCheck  = lastCheck;
            if(0 < nextLoad && nextLoad < 366)
                updateConfig.UpdateNextLoadInterval = nextLoad;
        }

        /// <summary>
        /// maps the download result to the update status
        /// </summary>
        /// <param name="DownDoneError">error from UpdateDone</param>
        /// <returns>result from downloading</returns>
        private static NMUpdateStatus MapUpdateDownloadToUpdateStatus(SystemErrorCodes DownDoneError)
        {
            NMUpdateStatus retVal = NMUpdateStatus.Error;
            // Any code not listed maps to Error.
            switch (DownDoneError)
            {
                case SystemErrorCodes.NoError:
                    retVal  = NMUpdateStatus.Success;
                    break;
                case SystemErrorCodes.ERROR_NOT_FOUND:
                case SystemErrorCodes.ERROR_ACCESS_DENIED:
                    retVal  = NMUpdateStatus.AccessDenied;
                    break;
                case SystemErrorCodes.ERROR_FILE_NOT_FOUND:
                    retVal  = NMUpdateStatus.FileMissing;
                    break;
                default:
                    break;
            }

            return retVal;
        }

        /// <summary>
        /// creates the update check state from the loaded ini
        /// </summary>
        /// <param name="state">state</param>
        /// <param name="lastCheck">last online check</param>
        /// <returns>update check state</returns>
        private NMUpdateCheckState CreateUpdateState(NMUpdatesIni state, DateTime lastCheck)
        {
            NMUpdateCheckState retVal   = null;
            // A null ini yields a state with no update available, no version or description, an
            // empty support description and length 0.
            if(state != null)
            {
                String  description;
                Int32   length      = 0;

                NMUpdatesSupportIni suppIni = new NMUpdatesSupportIni(m_traceFactory);

                // A failed support-ini load is logged but the state is still built, using whatever
                // description and length Load returned.
                SystemErrorCodes    eC      = suppIni.Load(out description, out length, state);

                if(SystemErrorCodes.NoError != eC)
                {
                    if(SystemErrorCodes.ERROR_GEN_FAILURE == eC)
                        ErrorOut("CreateUpdateState, NMUpdatesSupportIni.Load(...) failed by finding file.");
                    else
                        ErrorOut(String.Format("CreateUpdateState, NMUpdatesSupportIni.Load(...) failed with SystemErrorCodes:{0}", eC));
                }

                retVal  = new NMUpdateCheckState(state.UpdateAvailable, lastCheck, state.NetzmanagerUpdateVersion, state.Description, description, length);
            }
            else
                retVal  = new NMUpdateCheckState(false, lastCheck, null, null, String.Empty, 0);

            return retVal;
        }

        /// <summary>
        /// maps the download result to the update check processing state
        /// </summary>
        /// <param name="eC">errorCode</param>
        /// <param name="state">state of update state</param>
        /// <returns>result from downloading</returns>
        private NMUpdateCheckProcessing MapUpdateDownloadToUpdateCheckProcessing(SystemErrorCodes eC, NMUpdatesIni state)
        {
            // NoError needs an ini to tell UpdateAvailable from UpdateCheckSuccess;
            // ERROR_INVALID_STATE means DownloadRunning, ERROR_HOST_UNREACHABLE means
            // UpdateCheckTimeOut, and any other code means UpdateCheckFailed.
            NMUpdateCheckProcessing retVal = NMUpdateCheckProcessing.UpdateCheckFailed;
            switch (eC)
            {
                case SystemErrorCodes.NoError:
                    if(state != null)
                    {
                        if(state.UpdateAvailable)
                            retVal  = NMUpdateCheckProcessing.UpdateAvailable;
                        else
                            retVal  = NMUpdateCheckProcessing.UpdateCheckSuccess;
                    }
                    else
                    {
                        ErrorOut("WorkerThreadFunc(...) failed, no Ini file.");
                        retVal  = NMUpdateCheckProcessing.UpdateCheckFailed;
                    }
                    break;
                case SystemErrorCodes.ERROR_INVALID_STATE:
                    retVal  = NMUpdateCheckProcessing.DownloadRunning;
                    break;
                case SystemErrorCodes.ERROR_HOST_UNREACHABLE:
                    retVal  = NMUpdateCheckProcessing.UpdateCheckTimeOut;
                    break;
            }

            return retVal;
        }

        /// <summary>
        /// Handlers run synchronously on the calling thread; every caller in this class holds
        /// m_instanceLock, and because Monitor locks are reentrant a handler may call back into the
        /// manager on that same thread.
        /// </summary>
        internal void OutUpdateCheckProgress(NMUpdateCheckProcessing updateCheckProcessing)
        {
            try
            {
                // kreiere Kopie zur Sicherheit vor NULL Referenz
                EventHandler<GenericEventArgs<NMUpdateCheckProcessing>>    localCallback    = m_updateCheckProgressChanged;
                // Copying the delegate first means a handler removed on another thread between the
                // null test and the call cannot cause a NullReferenceException; exceptions from
                // handlers are logged and do not reach the timer, WAN or downloader caller.
                if(localCallback != null)
                    localCallback(this, new GenericEventArgs<NMUpdateCheckProcessing>(updateCheckProcessing));
            }
            catch(Exception ex)
            {
                ErrorOut("OutUpdateCheckProgress, exception from async callback:" + ex.Message);
            }
        }

        /// <summary>
        /// Same pattern as OutUpdateCheckProgress, for the check state event.
        /// </summary>
        internal void OutUpdateCheckState(INMUpdateCheckState state)
        {
            try
            {
                // kreiere Kopie zur Sicherheit vor NULL Referenz
                EventHandler<GenericEventArgs<INMUpdateCheckState>>    localCallback    = m_updateCheckStateChanged;
                if(localCallback != null)
                    localCallback(this, new GenericEventArgs<INMUpdateCheckState>(state));
            }
            catch(Exception ex)
            {
                ErrorOut("OutUpdateCheckState, exception from async callback:" + ex.Message);
            }
        }

        /// <summary>
        /// Calls to this method are compiled only where EXT_DEBUG_OUT is defined; this file does
        /// not define it.
        /// </summary>
        [Conditional("EXT_DEBUG_OUT")]
        private void DebugOut(String debugMessage)
        {
            if(m_debugTracer != null)
                m_debugTracer.Writeline(debugMessage);
        }

        /// <summary>
        /// DEBUG_OUT is defined at the top of this file, so the calls made here are kept; without
        /// the tracer they do nothing.
        /// </summary>
        [Conditional("DEBUG_OUT")]
        private void ErrorOut(String errorMessage)
        {
            if(m_debugTracer != null)
                m_debugTracer.Writeline(errorMessage);
        }

        #endregion methods
    }
}
