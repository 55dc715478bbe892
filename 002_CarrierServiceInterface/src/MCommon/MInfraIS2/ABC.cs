/*
 * Holds the service's base address and one shared named-pipe binding. The binding is built on
 * first use with transaction flow, a five-minute send timeout, a two-minute receive timeout and at
 * most 140 connections. Later reads return the same cached object, so changes made to it affect
 * every user.
 */
using System;

namespace MCommon.MInfraIS2
{
    public static class ABC
    {

        /// <summary>
        /// Basisadresse für den Endpointaufruf des Services
        /// </summary>
        public static readonly Uri BaseAddress = new Uri(global::A.YP.A(952));

        private static System.ServiceModel.Channels.Binding binding = null;

        /// <summary>
        /// Default-Binding.
        /// </summary>
        public static System.ServiceModel.Channels.Binding NamedPipeBinding
        {
            get
            {
                if (binding == null)
                {
                    var result = new System.ServiceModel.NetNamedPipeBinding();
                    result.TransactionFlow = true;
                    // Both branches set the same five-minute send timeout, so an attached debugger
                    // does not change it.
                    if (System.Diagnostics.Debugger.IsAttached)
                        result.SendTimeout = TimeSpan.FromMinutes(5);
                    else
                        result.SendTimeout = TimeSpan.FromMinutes(5);
                    result.ReceiveTimeout = TimeSpan.FromMinutes(2);
                    result.MaxConnections = 140;
                    binding = result;
                }
                return binding;
            }
        }

    }
}
