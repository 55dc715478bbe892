using System;

namespace MasterManager
{
    /// <summary>
    /// Tells the application that it has been asked from outside to close.
    /// </summary>
    public interface IAppShutdown
    {
        /// <summary>
        /// May be raised off the GUI thread.
        /// </summary>
        event EventHandler AppShutdown;

        void Start();
    }
}
