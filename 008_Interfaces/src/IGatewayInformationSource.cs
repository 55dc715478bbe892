/*
 * Supplies the gateway list and the default route, each paired with an event that signals a
 * change.
 */
using Common;
using System;
using System.Collections.Generic;

namespace Interfaces
{
    public interface IGatewayInformationSource
    {
        event EventHandler GatewaysChanged;
        List<GatewayInformation> GetGateways();

        event EventHandler DefaultGatewayChanged;
        DefaultRouteInformation GetDefaultRoute();

    }
}
