/*
 * Checks whether an HTTP request to a fixed check address is auto-redirected to a specific
 * redirect page, and reports the outcome as an AakAvailabilityResult. IsAakAvailable creates one
 * HttpRequest under the m_csReqEnd lock, starts it with two callbacks, then blocks on an
 * AutoResetEvent until ResultEventHandler signals it or the wait expires. WebCBEventHandler
 * records in m_bRedirected whether a response came from the redirect page and steers the request
 * to continue or stop. ResultEventHandler turns the final outcome and that flag into m_result.
 * Each instance runs one check at a time, and StopAakAvailabilityCheck can stop the running
 * request from another thread.
 */
using System;
using System.Linq;
using System.Threading;
using System.Diagnostics;

using Fendavel.MSystemHlp.Web;

namespace Fendavel.MSystemHlp
{
    public class AakHelper
    {
        /// <summary>
        /// Outcomes of a check; the timeout values tell apart expiry before reaching the redirect
        /// page from expiry after it.
        /// </summary>
        public enum AakAvailabilityResult
        {
            UserCancel,
            TimeOutRedirectCheck,
            TimeOutServerResponseCheck,
            AAKRedirectInactive,
            AAKRedirectActive,
            AAKRedirectActiveAndTargetValidated,
            AAKCheckInProgress,
            AAKUnknownError
        }

        private const string strAakCheckUri = "http://www.t-online.de";
        private const string strAakRedirectUri = "https://kundencenter.telekom.de/festnetz/services/walledgarden/index.xhtml";

        /// <summary>
        /// Signalled by ResultEventHandler when the request ends; IsAakAvailable waits on it.
        /// </summary>
        private AutoResetEvent m_reqDoneMutex = new AutoResetEvent(false);
        /// <summary>
        /// Guards creation, stopping and disposal of m_req so that only one check runs per
        /// instance.
        /// </summary>
        private object m_csReqEnd = new object();

        private HttpRequest m_req;
        /// <summary>
        /// Written by the callbacks and read by IsAakAvailable after the wait, hence volatile.
        /// </summary>
        private volatile AakAvailabilityResult m_result;
        private volatile bool m_bWaitForAAKServerResponse;
        private volatile bool m_bRedirected;

        /// <summary>
        /// Returns AAKCheckInProgress at once if a request already exists; otherwise it runs the
        /// check synchronously and disposes the request before returning.
        /// </summary>
        public AakAvailabilityResult IsAakAvailable(bool bWaitForAAKServerResponse, int Timeout)
        {
            AakAvailabilityResult result = AakAvailabilityResult.AAKRedirectInactive;

            // Checking and assigning m_req under the same lock keeps two concurrent callers from
            // both starting a request.
            lock (m_csReqEnd)
            {
                if (m_req != null)
                    return AakAvailabilityResult.AAKCheckInProgress;

                m_req = new HttpRequest();
            }

            string strReqName = "AakRedirectCheck";

            string strProduct = "Online Manager";
            m_req.UserAgent = string.Format("Mozilla/4.0 (compatible; {0} {1})", strProduct, strReqName);

            m_req.ReadTimeout = Timeout;
            m_req.AllowAutoRedirect = true;

            // Both flags must be set before Start, because the callbacks read them.
            m_bWaitForAAKServerResponse = bWaitForAAKServerResponse;
            m_bRedirected = false;

            if (m_reqDoneMutex == null)
                m_reqDoneMutex = new AutoResetEvent(false);
            // Clears any stale signal so the wait below only sees this request's completion.
            m_reqDoneMutex.Reset();

            Uri dstUri = new Uri(strAakCheckUri);

            if (!m_req.Start(WebCBEventHandler, ResultEventHandler, strReqName, dstUri, null))
            {
                Debugout("IsAakRedirectAvailable: error, failed to start HttpRequest");
                result = AakAvailabilityResult.AAKUnknownError;
            }
            else
            {
                try
                {
                    if (m_reqDoneMutex == null)
                    {
                        Debugout("IsAakRedirectAvailable: error, unexpected null reference, m_reqDoneMutex not available.");
                        result = AakAvailabilityResult.AAKUnknownError;
                    }
                    else
                    {
                        // Allows ten seconds beyond Timeout, read as seconds; for example, Timeout
                        // 20 gives a 30-second wait.
                        TimeSpan span = new TimeSpan(0, 0, Timeout + 10);

                        if (!m_reqDoneMutex.WaitOne(span, false))
                        {
                            Debugout("IsAakRedirectAvailable: error, unexpected timeout while waiting for result of http request.");

                            // If the wait expires, m_bRedirected still distinguishes expiry after
                            // the redirect page was reached from expiry before it.
                            if (m_bRedirected)
                                m_result = AakAvailabilityResult.TimeOutServerResponseCheck;
                            else
                                m_result = AakAvailabilityResult.TimeOutRedirectCheck;

                            result = m_result;
                        }
                        else
                            result = m_result;
                    }
                }
                catch (ArgumentNullException ex)
                {
                    Debugout("IsAakRedirectAvailable: Unexpected exception " + ex.ToString());
                    result = AakAvailabilityResult.AAKUnknownError;
                }
                catch (NotSupportedException ex)
                {
                    Debugout("IsAakRedirectAvailable: Unexpected exception " + ex.ToString());
                    result = AakAvailabilityResult.AAKUnknownError;
                }
                catch (ArgumentOutOfRangeException ex)
                {
                    Debugout("IsAakRedirectAvailable: Unexpected exception " + ex.ToString());
                    result = AakAvailabilityResult.AAKUnknownError;
                }
                catch (AbandonedMutexException ex)
                {
                    Debugout("IsAakRedirectAvailable: Unexpected exception " + ex.ToString());
                    result = AakAvailabilityResult.AAKUnknownError;
                }
                catch (ArgumentException ex)
                {
                    Debugout("IsAakRedirectAvailable: Unexpected exception " + ex.ToString());
                    result = AakAvailabilityResult.AAKUnknownError;
                }
                catch (InvalidOperationException ex)
                {
                    Debugout("SyncDownloadFile: Unexpected exception " + ex.ToString());
                    result = AakAvailabilityResult.AAKUnknownError;
                }
            }

            // The request is released and m_req cleared on every path, so a later call can start a
            // new check.
            lock (m_csReqEnd)
            {
                m_req.Dispose();
                m_req = null;
            }

            return result;
        }

        /// <summary>
        /// Has no effect unless a check is running; the lock keeps m_req from being disposed during
        /// Stop.
        /// </summary>
        public void StopAakAvailabilityCheck()
        {
            lock (m_csReqEnd)
            {
                if (m_req != null)
                    m_req.Stop();
            }
        }

        /// <summary>
        /// Lower-cases the response URI before matching it against the redirect constant, which is
        /// already lower-case, so the match ignores case. A match sets m_bRedirected and returns
        /// StopSucceeded unless the caller asked to wait for the server response; any other URI
        /// returns StopFailed.
        /// </summary>
        private HttpRequest.WebCBRet WebCBEventHandler(object sender, HttpRequest.WebCBEventArgs e)
        {
            HttpRequest.WebCBRet result = HttpRequest.WebCBRet.Continue;

            if (e.IsResponseNotRead)
            {
                if (e.Response.ResponseUri.ToString().ToLower().Contains(strAakRedirectUri))
                {
                    m_bRedirected = true;

                    if (!m_bWaitForAAKServerResponse)
                        result = HttpRequest.WebCBRet.StopSucceeded;
                }
                else
                    result = HttpRequest.WebCBRet.StopFailed;
            }

            return result;
        }

        /// <summary>
        /// Success means AAKRedirectActive, or AAKRedirectActiveAndTargetValidated when waiting for
        /// the server response was requested.
        /// </summary>
        private void ResultEventHandler(object sender, HttpRequest.ResultEventArgs e)
        {
            if (e.Success)
            {
                if (m_bWaitForAAKServerResponse)
                    m_result = AakAvailabilityResult.AAKRedirectActiveAndTargetValidated;
                else
                    m_result = AakAvailabilityResult.AAKRedirectActive;
            }
            else if (e.Reason == HttpRequest.EndHttpRequestReason.Timeout)
            {
                if (m_bRedirected)
                    m_result = AakAvailabilityResult.TimeOutServerResponseCheck;
                else
                    m_result = AakAvailabilityResult.TimeOutRedirectCheck;
            }
            else
            {
                // Any other failure still counts as active if the redirect page was reached before
                // the request ended.
                m_result = m_bRedirected ? AakAvailabilityResult.AAKRedirectActive : AakAvailabilityResult.AAKRedirectInactive;
            }

            // Signalling after m_result is written ensures the waiting caller reads the final
            // value.
            if (m_reqDoneMutex != null)
                m_reqDoneMutex.Set();
            else
                Debugout("ResultEventHandler: error, unexpected null reference, m_reqDoneMutex not available.");
        }

        /// <summary>
        /// Calls to this method are removed by the compiler unless DEBUG is defined.
        /// </summary>
        [Conditional("DEBUG")]
        private static void Debugout(string str)
        {
            OutputHelper.WriteLine("aak helper: " + str);
        }
    }
}
