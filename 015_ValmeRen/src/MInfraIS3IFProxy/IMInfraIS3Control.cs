using MInfraIS3IF;
using Fendavel.CommonUtils;


namespace ValmeRen.MInfraIS3IFProxy {
    /// <summary>
    /// Register must be called before the other methods.
    /// </summary>
    public interface IMInfraIS3Control {
        void Register();        
        void SelectMask(MIObjectMask mask);
        void StartScan(int prio, StartScanParams startParams);
        void StopScan();
        void Unregister();
        void Command(ServiceCmd cmd, string param1, string param2);
        void IsAlive();
    }
}
