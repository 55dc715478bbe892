using System;
using Interfaces;
using ViewHelper;

namespace Item
{
    /// <summary>
    /// container for data on which the control is acting, i.e. you want your control to be
    /// opertable for property changes  from outside, for Binding among many other reasons
    /// </summary>
    [Serializable]
    public sealed class NotificationItemData : BaseItemData
    {
        public NotificationItemData()
        {
        }
    }
}
