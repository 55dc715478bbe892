using System;
using System.Collections.Generic;
using System.Threading;
using Fendavel.CommonUtils;
using Fendavel.Transferrate;
using Interfaces;

namespace Service
{
    /// <summary>
    /// The transfer rate of the connection in use: the byte counters of the default route's
    /// connection are read once a second and their differences, per second, go to every
    /// registered handler (through its normalizers) and into the cache. A new default route
    /// resets the source and the cache.
    /// </summary>
    public sealed class RegisterForTransferRate : IRegisterForTransferRateWithCache, ITransferRateSource
    {
        /// <summary>
        /// Number of rates kept for late charts.
        /// </summary>
        private const int MaxCachedRates = 200;
        private const int SampleMilliseconds = 1000;

        private sealed class Registration
        {
            public BwInfoHandler Handler;
            public Normalizer Upload;
            public Normalizer Download;
            public ErrorDelegate OnError;
        }

        private readonly object m_lock = new object();
        private IGatewayInformationSource m_gateways;
        private ITrace m_tracer;
        private List<Registration> m_registrations = new List<Registration>();
        private List<TransferRate> m_cache = new List<TransferRate>();
        private IGetBandwidthStatistics m_statistics;
        private Timer m_timer;
        private bool m_hasLastCounters;
        private long m_lastReceived;
        private long m_lastSent;
        private DateTime m_lastPoke;

        public event EventHandler SourceResetted;

        public RegisterForTransferRate(IGatewayInformationSource gateways, ITraceFactory tFactory)
        {
            ParameterTester.TestObjectArgumentsOnNull(gateways, tFactory);
            m_gateways = gateways;
            m_tracer = tFactory.GetDebugTracer();
            m_timer = new Timer(Sample, null, Timeout.Infinite, Timeout.Infinite);
            m_gateways.DefaultGatewayChanged += (sender, e) => TakeDefaultRoute();
            TakeDefaultRoute();
        }

        private void TakeDefaultRoute()
        {
            DefaultRouteInformation route = m_gateways.GetDefaultRoute();
            IGetBandwidthStatistics statistics = route != null && route.ConnectionInfo != null ? route.ConnectionInfo.GetNetworkInterfaceStatistics() : null;
            if (statistics != null)
            {
                SetStatisticsSource(statistics);
            }
            else
            {
                NoSource();
            }
            ClearCache();
            EventHandler handler = SourceResetted;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void Sample(object state)
        {
            IGetBandwidthStatistics statistics;
            lock (m_lock)
            {
                statistics = m_statistics;
            }
            if (statistics == null)
            {
                return;
            }
            try
            {
                Poke(statistics.GetReceivedBytes(), statistics.GetSentBytes());
            }
            catch (Exception e)
            {
                ReportError(e);
            }
        }

        private void ReportError(Exception e)
        {
            m_tracer.TraceException(e);
            Registration[] registrations;
            lock (m_lock)
            {
                registrations = m_registrations.ToArray();
            }
            foreach (Registration registration in registrations)
            {
                if (registration.OnError != null)
                {
                    registration.OnError(e);
                }
            }
        }

        #region ITransferRateSource
        public void SetStatisticsSource(IGetBandwidthStatistics newConnection)
        {
            lock (m_lock)
            {
                m_statistics = newConnection;
                m_hasLastCounters = false;
            }
            m_timer.Change(0, SampleMilliseconds);
        }

        public void SetPokingSource()
        {
            NoSource();
        }

        public void NoSource()
        {
            m_timer.Change(Timeout.Infinite, Timeout.Infinite);
            lock (m_lock)
            {
                m_statistics = null;
                m_hasLastCounters = false;
            }
        }

        /// <summary>
        /// Cumulative byte counts: the first call only sets the start; each later one gives the
        /// bytes per second since the call before.
        /// </summary>
        public void Poke(long received, long sent)
        {
            DateTime now = DateTime.Now;
            double receivedRate;
            double sentRate;
            lock (m_lock)
            {
                bool first = !m_hasLastCounters;
                double seconds = (now - m_lastPoke).TotalSeconds;
                receivedRate = first || seconds <= 0 ? 0 : (received - m_lastReceived) / seconds;
                sentRate = first || seconds <= 0 ? 0 : (sent - m_lastSent) / seconds;
                m_hasLastCounters = true;
                m_lastReceived = received;
                m_lastSent = sent;
                m_lastPoke = now;
                if (first || seconds <= 0)
                {
                    return;
                }
            }
            PokeWithRate(Math.Max(0, receivedRate), Math.Max(0, sentRate));
        }

        public void PokeWithRate(double receivedRate, double sentRate)
        {
            Registration[] registrations;
            lock (m_lock)
            {
                m_cache.Add(new TransferRate(sentRate, receivedRate));
                if (m_cache.Count > MaxCachedRates)
                {
                    m_cache.RemoveAt(0);
                }
                registrations = m_registrations.ToArray();
            }
            foreach (Registration registration in registrations)
            {
                Call(registration, sentRate, receivedRate);
            }
        }
        #endregion

        private void Call(Registration registration, double up, double down)
        {
            try
            {
                registration.Handler(registration.Upload != null ? registration.Upload(up) : up,
                    registration.Download != null ? registration.Download(down) : down);
            }
            catch (Exception e)
            {
                m_tracer.TraceException(e);
                if (registration.OnError != null)
                {
                    registration.OnError(e);
                }
            }
        }

        #region IRegisterForTransferRateWithCache
        public void RegisterWithSource(BwInfoHandler handler, ITrace tracer, ErrorDelegate onError, string Name)
        {
            RegisterWithSource(handler, tracer, null, null, onError, Name);
        }

        public void RegisterWithSource(BwInfoHandler handler, ITrace tracer, Normalizer uploadNormalizer, Normalizer downloadNormalizer, ErrorDelegate onError, string Name)
        {
            ParameterTester.TestObjectArgumentsOnNull(handler);
            m_tracer.Writeline("RegisterForTransferRate: {0} registers", Name);
            lock (m_lock)
            {
                m_registrations.Add(new Registration() { Handler = handler, Upload = uploadNormalizer, Download = downloadNormalizer, OnError = onError });
            }
        }

        public bool UnregisterFromSource(BwInfoHandler handler)
        {
            lock (m_lock)
            {
                return m_registrations.RemoveAll(r => r.Handler == handler) > 0;
            }
        }

        public void ReplayCacheEntriesOnHandler(BwInfoHandler handler)
        {
            foreach (TransferRate rate in GetCachedRates())
            {
                handler(rate.Up, rate.Down);
            }
        }

        public void ClearCache()
        {
            lock (m_lock)
            {
                m_cache.Clear();
            }
        }

        public List<TransferRate> GetCachedRates()
        {
            lock (m_lock)
            {
                return new List<TransferRate>(m_cache);
            }
        }

        public void Dispose()
        {
            NoSource();
            m_timer.Dispose();
        }
        #endregion
    }
}
