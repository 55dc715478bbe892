/*
 * Declares a disposable display input fed by an IGetBandwidthStatistics object, by pushed byte
 * totals or rates, or by nothing at all.
 */
using System;
using Fendavel.Transferrate;

namespace Interfaces
{
    /// <summary>
    /// Anzeigeausgabe
    /// </summary>
    public interface ITransferRateSource : IDisposable
    {
        void SetStatisticsSource(IGetBandwidthStatistics newConnection);
        void SetPokingSource();

        void Poke(long received, long sent);
        void PokeWithRate(double receivedRate, double sentRate);

        void NoSource();
    }
}
