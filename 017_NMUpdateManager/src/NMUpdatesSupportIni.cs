using System;
using Fendavel.CommonUtils;
using Fendavel.OS;

namespace NMUpdateManager
{
    /// <summary>
    /// The online check settings the connection manager takes from the update ini: the address
    /// (NetzmanagerData/Data1_107) and the interval (NetzmanagerData/Data2_107).
    /// </summary>
    internal sealed class NMUpdatesSupportIni
    {
        private ITrace m_debugTracer;

        public NMUpdatesSupportIni(ITraceFactory tFactory)
        {
            m_debugTracer = tFactory.GetDebugTracer("NMUpdSupIni");
        }

        /// <summary>
        /// ERROR_GEN_FAILURE when the ini holds no address, ERROR_INVALID_DATA when the interval is
        /// no number; the address is then empty and the interval 0.
        /// </summary>
        public SystemErrorCodes Load(out String onlineCheckUri, out Int32 onlineCheckInterval, NMUpdatesIni state)
        {
            onlineCheckUri      = String.Empty;
            onlineCheckInterval = 0;

            if(state == null || String.IsNullOrEmpty(state.Data1_107))
                return SystemErrorCodes.ERROR_GEN_FAILURE;

            Int32 interval = 0;
            if(!String.IsNullOrEmpty(state.Data2_107) && !Int32.TryParse(state.Data2_107.Trim(), out interval))
            {
                if(m_debugTracer != null)
                    m_debugTracer.Writeline("Data2_107 is no number: " + state.Data2_107);
                return SystemErrorCodes.ERROR_INVALID_DATA;
            }

            onlineCheckUri      = state.Data1_107;
            onlineCheckInterval = interval;
            return SystemErrorCodes.NoError;
        }
    }
}
