using System.Runtime.CompilerServices;

// The tests drive the user mode agent (morpher, agent wrapper, collector) the way the proxy joins it.
[assembly: InternalsVisibleTo("ValmeRen.Tests")]
[assembly: InternalsVisibleTo("HardDiskInformationSource.Tests")]
