using System;
using Fendavel.MInfraIS2;

namespace MCommon
{
    /// <summary>
    /// Carries a command the service sent to this client, with its two parameters.
    /// </summary>
    public sealed class ClientCommandEventArgs : EventArgs
    {
        public ClientCommandEventArgs(ClientCommand command, string param1, string param2)
        {
            Command = command;
            Param1 = param1;
            Param2 = param2;
        }

        public ClientCommand Command { get; private set; }
        public string Param1 { get; private set; }
        public string Param2 { get; private set; }
    }
}
