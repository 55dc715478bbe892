/*
 * Carries start settings for a scanner: the base path and signals, plus an on/off flag and a
 * seconds interval for each of three counters.
 */
using ValmeRen.UserModeAgent.Scan;

namespace ValmeRen.UserModeAgent
{
	public sealed class PerfDataScannerStartParams : ThreadScannerStartParams
	{
		public bool UseProcessorCounter = false;
		public bool UsePhysDiskCounter = false;
		public bool UseMemoryCounter = false;
		public int ProcessorIntervalSec = 0;
		public int PhysDiskIntervalSec = 0;
		public int MemoryIntervalSec = 0;

		/// <summary>
		/// Being internal, only code in this assembly can create these objects.
		/// </summary>
		internal PerfDataScannerStartParams(string p_Path, IThreadScannerSignals p_Signals) : base(p_Path, p_Signals)
		{
		}
	}
}
