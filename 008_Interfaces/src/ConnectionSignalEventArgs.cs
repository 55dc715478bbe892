using System;
using Fendavel.Transferrate;

namespace Interfaces
{
    /// <summary>
    /// Signals an up state of the connection.
    /// </summary>
    public sealed class ConnectionSignalEventArgs : EventArgs
    {
        /// <param name="connection">The connection that is up.</param>
        /// <param name="newConnection">True if it is another connection than the one signalled before.</param>
        public ConnectionSignalEventArgs(IConnection connection, bool newConnection)
        {
            this.Connection = connection;
            this.NewConnection = newConnection;
        }

        public IConnection Connection { get; private set; }

        public bool NewConnection { get; private set; }
    }
}
