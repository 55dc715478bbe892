namespace Interfaces
{
    /// <summary>
    /// A help document: its key and its description.
    /// </summary>
    public sealed class HelpContentDescription
    {
        public HelpContentDescription(string key, string description)
        {
            this.Key = key;
            this.Description = description;
        }

        public string Key { get; private set; }

        public string Description { get; private set; }
    }
}
