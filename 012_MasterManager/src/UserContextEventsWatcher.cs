using Interfaces;

namespace MasterManager
{
    /// <summary>
    /// MasterManager takes an IUserContextEventsWatcher and calls nothing on it, so it has no members.
    /// </summary>
    public sealed class UserContextEventsWatcher : IUserContextEventsWatcher
    {
    }
}
