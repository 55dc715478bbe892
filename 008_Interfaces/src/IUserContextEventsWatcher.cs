namespace Interfaces
{
    /// <summary>
    /// Watcher of the user's context events; MasterManager takes one and calls no member of it.
    /// </summary>
    public interface IUserContextEventsWatcher
    {
    }
}
