namespace ValmeRen.UserModeAgent.Scan
{
    /// <summary>
    /// Start parameters of a scanner thread: a path naming the scan and the signals the scanner
    /// waits on and reports to.
    /// </summary>
    public class ThreadScannerStartParams
    {
        public readonly string Path;
        public readonly IThreadScannerSignals Signals;

        public ThreadScannerStartParams(string p_Path, IThreadScannerSignals p_Signals)
        {
            Path = p_Path;
            Signals = p_Signals;
        }
    }
}
