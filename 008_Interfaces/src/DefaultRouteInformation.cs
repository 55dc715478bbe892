using Fendavel.Transferrate;

namespace Interfaces
{
    /// <summary>
    /// The default route: the connection it runs over, null if there is none.
    /// </summary>
    public sealed class DefaultRouteInformation
    {
        public IConnection ConnectionInfo { get; set; }
    }
}
