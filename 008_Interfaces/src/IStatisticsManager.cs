/*
 * Starts statistics collection and counts command clicks, flagging the clicks made with a login.
 */
using System;

namespace Interfaces
{

    public interface IStatisticsManager 
    {
        void Start();
        void AddNMCommandsClicked(Boolean withNMSTSLogin);
    }

}
