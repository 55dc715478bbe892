using System.Windows.Controls;

namespace View.Controls {


    /// <summary>
    /// NotificationControl is inside the ControlTemplate 'NotificationTemplate'
    /// </summary>
    public sealed class NotificationControl : ContentControl { }
}
