/*
 * Adds sinks for processor, physical disk and memory performance data to the thread scanner
 * signals.
 */
using System;
using System.Collections.Generic;

namespace ValmeRen.UserModeAgent
{
public interface IPerfDataScannerSignals : Scan.IThreadScannerSignals {
    void ProcessorList(List<PerfData> t);
    void PhysDiskList(List<PerfData> t);
    void Memory(PerfData t);
  }
}
