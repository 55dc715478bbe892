/*
 * Provides a base class that holds two logging delegates for the mobile broadband classes, plus
 * extension methods that format connection and PIN structures as bracketed text for those logs.
 */
using System.Linq;

namespace Fendavel.MSystemHlp.Mbn
{
    /// <summary>
    /// Send messages from mobile broadband manager for debug console.
    /// </summary>
    internal class TraceHelper
    {
        /// <summary>
        /// Subclasses use this for error messages, while ExtDebugout carries the detailed entry and
        /// exit tracing.
        /// </summary>
        protected T_Debugout Debugout;
        protected T_ExtDebugout ExtDebugout;
        internal TraceHelper(T_Debugout debugout, T_ExtDebugout extdebugout)
        {
            Debugout = debugout;
            ExtDebugout = extdebugout;
        }
        internal delegate void T_Debugout(string str, params object[] args);
        internal delegate void T_ExtDebugout(string str, params object[] args);
    }

    internal static class StructTraceExtensionMethods
    {
        public static string ToExtString(this MbnApi.MBN_PIN_INFO pinInfo)
        {
            // Builds text such as "[state = …, type = …, attempts = 3]" from the PIN state, type
            // and remaining attempts.
            return string.Format("[state = {0}, type = {1}, attempts = {2}]", pinInfo.pinState, pinInfo.pinType, pinInfo.attemptsRemaining);
        }

        public static string ToExtString(this MbnApi.IMbnConnection conn)
        {
            // Reads InterfaceID and ConnectionID from the COM connection each time it is called.
            return string.Format("[ifId = {0}, connId = {1}]", conn.InterfaceID, conn.ConnectionID);
        }
    }
}
