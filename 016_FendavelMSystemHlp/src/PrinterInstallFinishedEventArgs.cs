/*
 * Passes a finished printer install's result code and printer name to event handlers. The
 * constructor is internal.
 */
using System;
using Fendavel.MSystemHlp.OS;

namespace Fendavel.MSystemHlp
{
	public class PrinterInstallFinishedEventArgs: EventArgs
	{
		public readonly	SystemErrorCodes	Error;
		public readonly string				PrinterName;

		internal PrinterInstallFinishedEventArgs(SystemErrorCodes rc, string name)
		{
			Error		= rc;
			PrinterName = name;
		}
	}
}
