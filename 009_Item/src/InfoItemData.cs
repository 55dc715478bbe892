using System;
using ViewHelper;

namespace Item
{
    /// <summary>
    /// Data of the info item's views; carries the overlay the licence and update state set.
    /// </summary>
    [Serializable]
    public sealed class InfoItemData : BaseItemData
    {
        public InfoItemData()
        {
        }
    }
}
