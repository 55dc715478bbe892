using Interfaces;

namespace MasterManager
{
    /// <summary>
    /// MasterManager takes an IAutoSuggestionSystem and calls nothing on it, so it has no members.
    /// </summary>
    public sealed class AutoSuggestionSystem : IAutoSuggestionSystem
    {
    }
}
