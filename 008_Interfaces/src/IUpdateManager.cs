/*
 * Declares update control: getters for the check state and stage, StartUpdate returning an
 * UpdateStatus, and StartUpdateCheck, which returns nothing and reports through two events.
 */
using System;
using Fendavel.CommonUtils;

namespace Interfaces
{
    public interface IUpdateManager
    {
        IUpdateCheckState GetUpdateCheckState();

        UpdateCheckProcessing GetUpdateCheckProcessing();
        UpdateStatus StartUpdate();

        #region async methods
        void StartUpdateCheck();

        event EventHandler<GenericEventArgs<UpdateCheckProcessing>> UpdateCheckProgressChanged;
        event EventHandler<GenericEventArgs<IUpdateCheckState>> UpdateCheckStateChanged;
        #endregion
    }
}
