namespace Interfaces
{
    /// <summary>
    /// A gateway in the list of IGatewayInformationSource.GetGateways.
    /// </summary>
    public sealed class GatewayInformation
    {
    }
}
