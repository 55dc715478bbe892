/*
 * Wraps Windows spooler and printui calls so that callers get an OS.SystemErrorCodes value instead
 * of an exception; native failures and exceptions are mapped to codes and logged through Debugout.
 * Printer lookups and the default-printer query call the API once to learn the buffer size and
 * then again with a buffer of that size. The dialog methods start a background thread and return
 * at once. The install and connect dialogs report their result later through
 * PrinterInstallFinishedEvent, via RaisePrinterInstallFinishedNotification, with the printer name
 * or null. PrintText prints plain text through the WPF print dialog.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows;
using System.Diagnostics;
using System.Threading;

namespace Fendavel.MSystemHlp {
  public static class PrinterHelper
  {
    //	message triggered after the installation of a printer using the printmanagement interface UI
    //	we have to use an event, because these interface is initiated asynchronously
    public static GenericEventHandlerList<PrinterInstallFinishedEventArgs> 
      PrinterInstallFinishedEvent = new GenericEventHandlerList<PrinterInstallFinishedEventArgs>();

    /// <summary>
    /// Prints only when ShowDialog returns true; on false or null nothing is printed and false is
    /// returned. The document has two paragraphs: the caption followed by two line breaks in 16
    /// point bold, then the text in 12 point.
    /// </summary>
    public static bool PrintText(string strCaption, string strText, string strDescription) {
      PrintDialog dlg = new PrintDialog();

      // Alle Seiten zum Drucken, alternativ dlg.CurrentPage oder dlg.UserPageRange
      dlg.PageRangeSelection = PageRangeSelection.AllPages;
      dlg.UserPageRangeEnabled = true;

      bool? print = dlg.ShowDialog();
      if (print == true) {
        Run title = new Run(strCaption + Environment.NewLine + Environment.NewLine);
        title.FontSize = 16.0;
        title.FontWeight = FontWeights.Bold;

        Run content = new Run(strText);
        content.FontSize = 12.0;

        FlowDocument doc = new FlowDocument();
        doc.Blocks.Add(new Paragraph(title));
        doc.Blocks.Add(new Paragraph(content));

        // Abstand zum Seitenrand
        // In diesem Fall: Abstand = 100
        doc.PagePadding = new Thickness(100);

        // FlowDocument exposes its paginator through the explicitly implemented
        // IDocumentPaginatorSource, which is why the cast is needed; strDescription becomes the
        // job description shown in the print queue.
        dlg.PrintDocument(((IDocumentPaginatorSource)doc).DocumentPaginator,
          strDescription);
      }
      return print ?? false;
    }
    /// <summary>
    /// Raises the event with a null sender on whichever background thread ran the dialog. Any
    /// exception from a handler is caught and logged, so it cannot leave that thread as an
    /// unhandled exception, which would terminate the process.
    /// </summary>
    internal static void RaisePrinterInstallFinishedNotification(OS.SystemErrorCodes rc, 
                                                                  string name)
    {
      try
      {
        PrinterInstallFinishedEvent.RaiseGenericEvent(null,
                    new PrinterInstallFinishedEventArgs(rc, name ));
      }
      catch (Exception ex)
      {
        PrinterHelper.Debugout("RaisePrinterInstallFinishedNotification; Exception: " + ex.ToString());
      }
    }


    //	to retrieve information for all the printers currently installed on a computer
    private static OS.SystemErrorCodes EnumPrinters(PrinterEnumFlags Flags, string Name, out PRINTER_INFO_2[] PrinterList)
    {
      // Starting at ERROR_INSUFFICIENT_BUFFER makes the loop run at least once; it keeps going
      // only while the API reports a buffer that is too small, for at most three passes.
      OS.SystemErrorCodes rc = OS.SystemErrorCodes.ERROR_INSUFFICIENT_BUFFER;
      PrinterList = null;
      IntPtr pPrinterInfo = IntPtr.Zero;
      UInt32 cbBufCount = 0;
      UInt32 cbNeeded = 0;
      UInt32 cbReturned = 0;
      try 
      {
        // The first pass sends no buffer and size 0, so the API fails and stores the required byte
        // count in cbNeeded; the next pass frees any old buffer and allocates exactly that many
        // bytes. For example, cbNeeded 1200 after pass one gives a 1200-byte buffer on pass two. A
        // third pass covers a size that grew between calls; if the buffer is still too small,
        // ERROR_INSUFFICIENT_BUFFER is returned and PrinterList stays null.
        for (int i = 0; ((OS.SystemErrorCodes.ERROR_INSUFFICIENT_BUFFER == rc) && (i < 3)); i++)
        {
          if (IntPtr.Zero != pPrinterInfo)
          {
            Marshal.FreeHGlobal(pPrinterInfo);
            pPrinterInfo = IntPtr.Zero;
          }
          if (cbNeeded > 0)
          {
            // Convert.ToInt32 throws OverflowException above int.MaxValue, and that exception
            // lands in the general catch below.
            pPrinterInfo = Marshal.AllocHGlobal(Convert.ToInt32(cbNeeded));
            cbBufCount = cbNeeded;
          }
          // Level 2 asks for PRINTER_INFO_2 records; cbReturned receives how many were written.
          if (PrinterApiInterop.EnumPrinters(Flags, Name, 2, pPrinterInfo, cbBufCount, ref cbNeeded, ref cbReturned))
          {
            IntPtr pPrinterList = pPrinterInfo;
            PrinterList = new PRINTER_INFO_2[cbReturned];
            for (UInt32 i1 = 0; i1 < cbReturned; i1++)
            {
              // The records lie back to back at the start of the buffer, so the pointer moves by
              // the unmanaged size of one record. They are copied out here because the finally
              // block frees the buffer before the method returns.
              PrinterList[i1] = (PRINTER_INFO_2)Marshal.PtrToStructure(pPrinterList, typeof(PRINTER_INFO_2));
              pPrinterList = new IntPtr(pPrinterList.ToInt64() + Marshal.SizeOf(typeof(PRINTER_INFO_2)));
            }
            rc = OS.SystemErrorCodes.SUCCESS;
            break;
          }
          else
          {
            rc = OS.Win32Error.GetLastError();
          }
          // Skips logging on the sizing pass, where the failure with an empty buffer is expected.
          if (cbBufCount > 0)
          {
            PrinterHelper.Debugout(
                        String.Format("EnumPrinters: error EnumPrinters failed with rc = {0}", rc));
          }
        }
      }
      catch (DllNotFoundException ex)
      {
        rc = OS.SystemErrorCodes.ERROR_DLL_NOT_FOUND;
        PrinterHelper.Debugout("EnumPrinters; Exception :" + ex.Message.ToString());
      }
      catch (EntryPointNotFoundException ex)
      {
        rc = OS.SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
        PrinterHelper.Debugout("EnumPrinters; Exception :" + ex.Message.ToString());
      }
      catch (OutOfMemoryException ex)
      {
        rc = OS.SystemErrorCodes.ERROR_NOT_ENOUGH_MEMORY;
        PrinterHelper.Debugout("EnumPrinters; Exception :" + ex.Message.ToString());
      }
      catch (Exception ex)
      {
        // Any other exception, including that overflow, reports the last Win32 error as the code.
        rc = OS.Win32Error.GetLastError();
        PrinterHelper.Debugout("EnumPrinters; Exception :" + ex.Message.ToString());
      }
      finally
      {
        // Frees the buffer on every path: success, failure and exception.
        if (IntPtr.Zero != pPrinterInfo)
        {
          Marshal.FreeHGlobal(pPrinterInfo);
        }
      }
      return rc;
    }

    [DllImport("winspool.drv", SetLastError = true)]
    private static extern bool ClosePrinter(IntPtr hPrinter);

    //	wizard to connect to a printer to be run synchronous
    private static OS.SystemErrorCodes ConnectToPrinterDlgSync(IntPtr ParentHandle)
    {
      // Blocks the calling thread until the connect dialog closes; ConnectToPrinterDlg(IntPtr)
      // runs this method on a background thread.
      OS.SystemErrorCodes rc = OS.SystemErrorCodes.SUCCESS;
      try 
      {
        // A zero handle is treated as cancelled, though the dialog also returns zero on real
        // failure. A returned printer handle is closed once the connection exists.
        IntPtr h = PrinterApiInterop.ConnectToPrinterDlg(ParentHandle, 0);
        if (IntPtr.Zero == h)
        {
          rc = OS.SystemErrorCodes.ERROR_CANCELLED;
          PrinterHelper.Debugout(
                      String.Format("ConnectToPrinterDlgSync: error ConnectToPrinterDlg failed with rc = {0}", rc));
        }
        else
        {
          ClosePrinter(h);
        }
      }
      catch (DllNotFoundException ex)
      {
        rc = OS.SystemErrorCodes.ERROR_DLL_NOT_FOUND;
        PrinterHelper.Debugout("ConnectToPrinterDlgSync; Exception :" + ex.Message.ToString());
      }
      catch (EntryPointNotFoundException ex)
      {
        rc = OS.SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
        PrinterHelper.Debugout("ConnectToPrinterDlgSync; Exception :" + ex.Message.ToString());
      }
      catch (OutOfMemoryException ex)
      {
        rc = OS.SystemErrorCodes.ERROR_NOT_ENOUGH_MEMORY;
        PrinterHelper.Debugout("ConnectToPrinterDlgSync; Exception :" + ex.Message.ToString());
      }
      catch (Exception ex)
      {
        rc = OS.Win32Error.GetLastError();
        PrinterHelper.Debugout("ConnectToPrinterDlgSync; Exception :" + ex.Message.ToString());
  }
      return rc;
    }

    //	user interface dialogs to be run synchronous provided by the rundll32.exe library
    //	printui.dll.
    private static OS.SystemErrorCodes PrintUIEntry(IntPtr ParentHandle, string CmdLine)
    {
      // The code reads no result from the native call, so SUCCESS means only that the call
      // returned without throwing, not that the user finished the dialog.
      OS.SystemErrorCodes rc = OS.SystemErrorCodes.SUCCESS;
      try 
      {
        PrinterApiInterop.PrintUIEntry(ParentHandle, IntPtr.Zero, CmdLine, 0);
      }
      catch (DllNotFoundException ex)
      {
        rc = OS.SystemErrorCodes.ERROR_DLL_NOT_FOUND;
        PrinterHelper.Debugout("PrintUIEntry; Exception :" + ex.Message.ToString());
      }
      catch (EntryPointNotFoundException ex)
      {
        rc = OS.SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
        PrinterHelper.Debugout("PrintUIEntry; Exception :" + ex.Message.ToString());
      }
      catch (OutOfMemoryException ex)
      {
        rc = OS.SystemErrorCodes.ERROR_NOT_ENOUGH_MEMORY;
        PrinterHelper.Debugout("PrintUIEntry; Exception :" + ex.Message.ToString());
      }
      catch (Exception ex)
      {
        rc = OS.Win32Error.GetLastError();
        PrinterHelper.Debugout("PrintUIEntry; Exception :" + ex.Message.ToString());
  }
      return rc;
    }

    //	user interface dialogs to be started within a thread provided by the rundll32.exe library
    //	printui.dll.
    private static OS.SystemErrorCodes PrintUIEntryAsync(IntPtr ParentHandle, string CmdLine)
    {
      // rc reports only whether the thread was created and started; the dialog's own result is
      // discarded and no install-finished event is raised.
      OS.SystemErrorCodes rc = OS.SystemErrorCodes.SUCCESS;
      try 
      {
        Thread newThread = new Thread(new ThreadStart(delegate() 
        {
          PrintUIEntry(ParentHandle, CmdLine);
          return;
        }));
        // As a background thread it does not keep the process alive, so an open dialog's thread
        // ends when the application exits.
        newThread.IsBackground = true;
        newThread.Name = "PrinterHelper.PrintUIEntryAsync";
        newThread.Start();
      }
      catch (ArgumentException ex)
      {
        rc = OS.SystemErrorCodes.ERROR_INVALID_PARAMETER;
        PrinterHelper.Debugout("PrintUIEntryAsync; Exception :" + ex.Message.ToString());
      }
      catch (InvalidOperationException ex)
      {
        rc = OS.SystemErrorCodes.ERROR_INVALID_FUNCTION;
        PrinterHelper.Debugout("PrintUIEntryAsync; Exception :" + ex.Message.ToString());
      }
      catch (ThreadStartException ex)
      {
        rc = OS.SystemErrorCodes.ERROR_INVALID_STATE;
        PrinterHelper.Debugout("PrintUIEntryAsync; Exception :" + ex.Message.ToString());
      }
      catch (OutOfMemoryException ex)
      {
        rc = OS.SystemErrorCodes.ERROR_NOT_ENOUGH_MEMORY;
        PrinterHelper.Debugout("PrintUIEntryAsync; Exception :" + ex.Message.ToString());
      }
      catch (Exception ex)
      {
        rc = OS.Win32Error.GetLastError();
        PrinterHelper.Debugout("PrintUIEntryAsync; Exception :" + ex.Message.ToString());
  }
      return rc;
    }

    public static OS.SystemErrorCodes EnumInstalledPrinters(out PRINTER_INFO_2[] PrinterList)
    {
      // Requests local printers plus printer connections; a null name means the local machine.
      return EnumPrinters(PrinterEnumFlags.PRINTER_ENUM_LOCAL 
        | PrinterEnumFlags.PRINTER_ENUM_CONNECTIONS, null, out PrinterList);
    }

    //	checking wheter a printer is installed. An UNC printer name like \\computername\printername
    //	is expected as Name to be checked
    public static bool IsPrinterInstalled(string Name, out string PrinterName)
    {
      // Returns false with PrinterName null when Name is empty or the enumeration fails; a failed
      // enumeration leaves PrinterList null, and the SUCCESS check keeps the loop from touching
      // it.
      bool rc = false;
      string strPrinterName = null;
      if (String.IsNullOrEmpty(Name))
      {
        PrinterHelper.Debugout("IsPrinterInstalled: error invalid parameter Name");
      }
      else
      {
        PRINTER_INFO_2[] PrinterList;
        OS.SystemErrorCodes rcEnum = EnumInstalledPrinters(out PrinterList);
        if (OS.SystemErrorCodes.SUCCESS != rcEnum)
        {
          PrinterHelper.Debugout(
                      String.Format("IsPrinterInstalled: error EnumPrinters failed with rc = {0}", rcEnum));
        }
        else
        {
          foreach (PRINTER_INFO_2 pip2 in PrinterList)
          {
            // Each printer is first matched by server name and share name joined with a backslash,
            // compared case-insensitively; for example, server "\\host" and share "lab" give
            // "\\host\lab".
            if ( (!String.IsNullOrEmpty(pip2.pShareName)) && (!String.IsNullOrEmpty(pip2.pServerName)) )
            {
              rc = (pip2.pServerName + @"\" + pip2.pShareName).Equals(Name, StringComparison.OrdinalIgnoreCase);
              if (rc)
              {
                strPrinterName = pip2.pPrinterName;
                break;
              }
            }
            // If that form does not match, the printer name itself is compared. The first match
            // ends the loop, and pPrinterName is returned even when the match came through the
            // share.
            if (!String.IsNullOrEmpty(pip2.pPrinterName))
            {
              rc = pip2.pPrinterName.Equals(Name, StringComparison.OrdinalIgnoreCase);
              if (rc)
              {
                strPrinterName = pip2.pPrinterName;
                break;
              }
            }
          }
        }
      }

      PrinterName = strPrinterName;
      return rc;
    }

    public static bool IsLocalPrinter(string Name, out string PrinterName)
    {
      bool rc = false;
      string strPrinterName = null;
      if (String.IsNullOrEmpty(Name))
      {
        PrinterHelper.Debugout("IsPrinterInstalled: error invalid parameter Name");
      }
      else
      {
        PRINTER_INFO_2[] PrinterList;
        OS.SystemErrorCodes rcEnum = EnumInstalledPrinters(out PrinterList);
        if (OS.SystemErrorCodes.SUCCESS != rcEnum)
        {
          PrinterHelper.Debugout(
                      String.Format("IsLocalPrinter: error EnumPrinters failed with rc = {0}", rcEnum));
        }
        else
        {
          foreach (PRINTER_INFO_2 pip2 in PrinterList)
          {
            // Only printers with the local attribute bit are considered, and unlike
            // IsPrinterInstalled the share name is compared on its own, without a server prefix.
            if ((pip2.Attributes & PrinterAttributes.PRINTER_ATTRIBUTE_LOCAL)
                == PrinterAttributes.PRINTER_ATTRIBUTE_LOCAL)
            {
              if (!String.IsNullOrEmpty(pip2.pShareName))
              {
                rc = pip2.pShareName.Equals(Name, StringComparison.OrdinalIgnoreCase);
                if (rc)
                {
                  strPrinterName = pip2.pPrinterName;
                  break;
                }
              }
              if (!String.IsNullOrEmpty(pip2.pPrinterName))
              {
                rc = pip2.pPrinterName.Equals(Name, StringComparison.OrdinalIgnoreCase);
                if (rc)
                {
                  strPrinterName = pip2.pPrinterName;
                  break;
                }
              }
            }
          }
        }
      }

      PrinterName = strPrinterName;
      return rc;
    }

    public static OS.SystemErrorCodes GetDefaultPrinter(out string Name)
    {
      // Uses the same sizing pattern as EnumPrinters: the first call passes a null builder and
      // size 0, the API fails and sets cchBuffer to the length it needs in characters, and the
      // next pass allocates a builder of that capacity, for at most three passes.
      OS.SystemErrorCodes rc = OS.SystemErrorCodes.ERROR_INSUFFICIENT_BUFFER;
      Name = null;
      StringBuilder strb = null;
      UInt32 cchBuffer = 0;
      try
      {
        for (int i = 0; ((OS.SystemErrorCodes.ERROR_INSUFFICIENT_BUFFER == rc) && (i < 3)); ++i )
        {
          if (cchBuffer > 0)
          {
            strb = new StringBuilder(Convert.ToInt32(cchBuffer));
          }
          if (PrinterApiInterop.GetDefaultPrinter(strb, ref cchBuffer))
          {
            Name = strb.ToString();
            rc = OS.SystemErrorCodes.SUCCESS;
            break;
          }
          else
          {
            rc = OS.Win32Error.GetLastError();
          }
        }
        // Logs only when every pass failed or an error other than buffer size stopped the loop.
        if (OS.SystemErrorCodes.SUCCESS != rc)
        {
          PrinterHelper.Debugout(
                      String.Format("GetDefaultPrinter: error GetDefaultPrinter failed with rc = {0}", rc));
        }
      }
      catch (DllNotFoundException ex)
      {
        rc = OS.SystemErrorCodes.ERROR_DLL_NOT_FOUND;
        PrinterHelper.Debugout("GetDefaultPrinter; Exception :" + ex.Message.ToString());
      }
      catch (EntryPointNotFoundException ex)
      {
        rc = OS.SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
        PrinterHelper.Debugout("GetDefaultPrinter; Exception :" + ex.Message.ToString());
      }
      catch (OutOfMemoryException ex)
      {
        rc = OS.SystemErrorCodes.ERROR_NOT_ENOUGH_MEMORY;
        PrinterHelper.Debugout("GetDefaultPrinter; Exception :" + ex.Message.ToString());
      }
      catch (Exception ex)
      {
        rc = OS.Win32Error.GetLastError();
        PrinterHelper.Debugout("GetDefaultPrinter; Exception :" + ex.Message.ToString());
      }
      finally
      {
        strb = null;
      }
      return rc;
    }

    public static OS.SystemErrorCodes SetDefaultPrinter(string Name)
    {
      // Returns SUCCESS when the API accepts the name, otherwise the Win32 error; Name is passed
      // on without any check.
      OS.SystemErrorCodes rc = OS.SystemErrorCodes.SUCCESS;
      try 
      {
        if (!PrinterApiInterop.SetDefaultPrinter(Name))
        {
          rc = OS.Win32Error.GetLastError();
          PrinterHelper.Debugout(
                      String.Format("SetDefaultPrinter: error SetDefaultPrinter failed with rc = {0}", rc));
        }
      }
      catch (DllNotFoundException ex)
      {
        rc = OS.SystemErrorCodes.ERROR_DLL_NOT_FOUND;
        PrinterHelper.Debugout("SetDefaultPrinter; Exception :" + ex.Message.ToString());
      }
      catch (EntryPointNotFoundException ex)
      {
        rc = OS.SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
        PrinterHelper.Debugout("SetDefaultPrinter; Exception :" + ex.Message.ToString());
      }
      catch (OutOfMemoryException ex)
      {
        rc = OS.SystemErrorCodes.ERROR_NOT_ENOUGH_MEMORY;
        PrinterHelper.Debugout("SetDefaultPrinter; Exception :" + ex.Message.ToString());
      }
      catch (Exception ex)
      {
        rc = OS.Win32Error.GetLastError();
        PrinterHelper.Debugout("SetDefaultPrinter; Exception :" + ex.Message.ToString());
      }
      return rc;
    }

    public static OS.SystemErrorCodes
                    ConnectToPrinterDlg(IntPtr ParentHandle)
    {
      // Returns as soon as the thread starts, so rc covers only thread creation. The dialog's
      // result arrives later through PrinterInstallFinishedEvent with a null name, raised on the
      // background thread, so handlers that touch UI objects must pass the work to the UI thread.
      OS.SystemErrorCodes rc = OS.SystemErrorCodes.SUCCESS;
      try 
      {
        Thread newThread = new Thread(new ThreadStart(delegate()
        {
          RaisePrinterInstallFinishedNotification(
              ConnectToPrinterDlgSync(ParentHandle), null);
          return;
        }));
        newThread.IsBackground = true;
        newThread.Name = "PrinterHelper.ConnectToPrinterDlg";
        newThread.Start();
      }
      catch (ArgumentException ex)
      {
        rc = OS.SystemErrorCodes.ERROR_INVALID_PARAMETER;
        PrinterHelper.Debugout("ConnectToPrinterDlg; Exception :" + ex.Message.ToString());
      }
      catch (InvalidOperationException ex)
      {
        rc = OS.SystemErrorCodes.ERROR_INVALID_FUNCTION;
        PrinterHelper.Debugout("ConnectToPrinterDlg; Exception :" + ex.Message.ToString());
      }
      catch (ThreadStartException ex)
      {
        rc = OS.SystemErrorCodes.ERROR_INVALID_STATE;
        PrinterHelper.Debugout("ConnectToPrinterDlg; Exception :" + ex.Message.ToString());
      }
      catch (OutOfMemoryException ex)
      {
        rc = OS.SystemErrorCodes.ERROR_NOT_ENOUGH_MEMORY;
        PrinterHelper.Debugout("ConnectToPrinterDlg; Exception :" + ex.Message.ToString());
      }
      catch (Exception ex)
      {
        rc = OS.Win32Error.GetLastError();
        PrinterHelper.Debugout("ConnectToPrinterDlg; Exception :" + ex.Message.ToString());
      }
      return rc;
    }

    public static OS.SystemErrorCodes
                    ConnectToPrinterDlg(IntPtr ParentHandle, string Name)
    {
      OS.SystemErrorCodes rc = OS.SystemErrorCodes.SUCCESS;
      if (String.IsNullOrEmpty(Name))
      {
        rc = OS.SystemErrorCodes.ERROR_INVALID_PARAMETER;
        PrinterHelper.Debugout("ConnectToPrinterDlg: error invalid parameter Name");
      }
      else
      {
        // Builds a printui command line with the name in double quotes; quotes inside Name are
        // removed so they cannot end the quoted argument early, so ab"c becomes /in /n "abc". The
        // event still carries Name as it was passed in.
        String strParam = String.Format(@"/in /n ""{0}""", Name.Replace("\"", String.Empty));
        try 
        {
          Thread newThread = new Thread(new ThreadStart(delegate()
          {
            RaisePrinterInstallFinishedNotification(
                        PrintUIEntry(ParentHandle, strParam), 
                        Name);
            return;
          }));
          newThread.IsBackground = true;
          newThread.Name = "PrinterHelper.PrintUIEntryAsync";
          newThread.Start();
        }
        catch (ArgumentException ex)
        {
          rc = OS.SystemErrorCodes.ERROR_INVALID_PARAMETER;
          PrinterHelper.Debugout("ConnectToPrinterDlg; Exception :" + ex.Message.ToString());
        }
        catch (InvalidOperationException ex)
        {
          rc = OS.SystemErrorCodes.ERROR_INVALID_FUNCTION;
          PrinterHelper.Debugout("ConnectToPrinterDlg; Exception :" + ex.Message.ToString());
        }
        catch (ThreadStartException ex)
        {
          rc = OS.SystemErrorCodes.ERROR_INVALID_STATE;
          PrinterHelper.Debugout("ConnectToPrinterDlg; Exception :" + ex.Message.ToString());
        }
        catch (OutOfMemoryException ex)
        {
          rc = OS.SystemErrorCodes.ERROR_NOT_ENOUGH_MEMORY;
          PrinterHelper.Debugout("ConnectToPrinterDlg; Exception :" + ex.Message.ToString());
        }
        catch (Exception ex)
        {
          rc = OS.Win32Error.GetLastError();
          PrinterHelper.Debugout("ConnectToPrinterDlg; Exception :" + ex.Message.ToString());
        }
      }
      return rc;
    }

    public static OS.SystemErrorCodes
                    PrinterInstallWizardDlg(IntPtr ParentHandle)
    {
      OS.SystemErrorCodes rc = OS.SystemErrorCodes.SUCCESS;
      // Runs the printui add-printer wizard and, like the connect dialog, reports through the
      // event with a null name.
      string strParam = @"/il";
      try 
      {
        Thread newThread = new Thread(new ThreadStart(delegate()
        {
          RaisePrinterInstallFinishedNotification(
                      PrintUIEntry(ParentHandle, strParam), null);
          return;
        }));
        newThread.IsBackground = true;
        newThread.Name = "PrinterHelper.PrintUIEntryAsync";
        newThread.Start();
      }
      catch (ArgumentException ex)
      {
        rc = OS.SystemErrorCodes.ERROR_INVALID_PARAMETER;
        PrinterHelper.Debugout("PrinterInstallWizardDlg; Exception :" + ex.Message.ToString());
      }
      catch (InvalidOperationException ex)
      {
        rc = OS.SystemErrorCodes.ERROR_INVALID_FUNCTION;
        PrinterHelper.Debugout("PrinterInstallWizardDlg; Exception :" + ex.Message.ToString());
      }
      catch (ThreadStartException ex)
      {
        rc = OS.SystemErrorCodes.ERROR_INVALID_STATE;
        PrinterHelper.Debugout("PrinterInstallWizardDlg; Exception :" + ex.Message.ToString());
      }
      catch (OutOfMemoryException ex)
      {
        rc = OS.SystemErrorCodes.ERROR_NOT_ENOUGH_MEMORY;
        PrinterHelper.Debugout("PrinterInstallWizardDlg; Exception :" + ex.Message.ToString());
      }
      catch (Exception ex)
      {
        rc = OS.Win32Error.GetLastError();
        PrinterHelper.Debugout("PrinterInstallWizardDlg; Exception :" + ex.Message.ToString());
      }
      return rc;
    }

    public static OS.SystemErrorCodes PrintJobQueueDlg(IntPtr ParentHandle, 
                                              string Name)
    {
      OS.SystemErrorCodes rc = OS.SystemErrorCodes.SUCCESS;
      if (String.IsNullOrEmpty(Name))
      {
        rc = OS.SystemErrorCodes.ERROR_INVALID_PARAMETER;
        PrinterHelper.Debugout("PrintJobQueueDlg: error invalid parameter Name");
      }
      else
      {
        // The queue and properties dialogs go through PrintUIEntryAsync, so unlike the install
        // dialogs they raise no completion event, and the return code covers only starting the
        // thread.
        String strParam = String.Format(@"/n ""{0}"" /o", Name.Replace("\"", String.Empty));
        rc = PrintUIEntryAsync(ParentHandle, strParam);
      }
      return rc;
    }

    public static OS.SystemErrorCodes PrinterPropertiesDlg(IntPtr ParentHandle, 
                                                  string Name)
    {
      OS.SystemErrorCodes rc = OS.SystemErrorCodes.SUCCESS;
      if (String.IsNullOrEmpty(Name))
      {
        rc = OS.SystemErrorCodes.ERROR_INVALID_PARAMETER;
        PrinterHelper.Debugout("PrinterPropertiesDlg: error invalid parameter Name");
      }
      else
      {
        // Quotes are stripped from the name for the same reason as in ConnectToPrinterDlg(IntPtr,
        // string).
        String strParam = String.Format(@"/p /n ""{0}""", Name.Replace("\"", String.Empty));
        rc = PrintUIEntryAsync(ParentHandle, strParam);
      }
      return rc;
    }

    #region Debug Output
    //--------------------------------------------------------------------------
    //
    // Write the output via the delegate that may be defined within the
    // context this class is used
    //
    [Conditional("DEBUG_OUT")]
    private static void Debugout(string str)
    {
      // Because of the Conditional attribute, calls to this method, including the evaluation of
      // their arguments such as String.Format, are removed unless DEBUG_OUT is defined.
      OutputHelper.WriteLine("Printer: " + str);
    }
    #endregion
  }
}
