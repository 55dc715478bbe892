namespace Interfaces
{
    /// <summary>
    /// The auto suggestion system; MasterManager takes one and calls no member of it.
    /// </summary>
    public interface IAutoSuggestionSystem
    {
    }
}
