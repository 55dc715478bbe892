/*
 * Wraps Windows file system work behind static methods that return SystemErrorCodes. The work
 * covers reading and writing text and binary-serialized objects, copying, moving and deleting
 * files and folder trees, listing files, MD5 hashing, HTTP download, unzipping, and kernel32 path
 * and disk-space queries. Most methods catch exceptions and map each exception type to a code.
 * Writers, copies and moves first call CreateDirectoryForFile, which delegates to CreateDirectory,
 * and MoveDirectory recurses through MoveFile and DeleteDirectory. UnzipFile locates and binds the
 * zip library by reflection on every call, and the class keeps no mutable static state between
 * calls.
 */
#define DEBUG_OUT

using System;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Security.Cryptography;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;


//|<DoNotRemove>
//|<OsHelperFunctions>FileIOHelper</OsHelperFunctions>
//|<OsHelperHeader>FileIOHelper.h</OsHelperHeader>
//|</DoNotRemove>
namespace Fendavel.OS
{
	/* 
	   File                 : FileIOHelper.cs                  
	   Content              : OS helper library
                         
	   Description          :                                 
		  Provides a set of file i/o helper functions.
	*/


	/// <summary>
	/// class that provides methods for handling files, read, write, 
	/// create directories, delete files etc.
	/// </summary>
	public static class FileIOHelper
	{

#region Constant_Declarations

		// dynamically loaded dll in order to remove dependencis
		private const string DotNetZipDll = "zip.dll";	// dll with class ZipFile

		/// <summary>
		/// class for holding disk free space information 
		/// </summary>
		public class DiskFreeSpaceInfo
		{
			/// <summary>
			/// Bytes free to the calling user. GetDiskFreeSpaceEx reports this after any disk
			/// quota, so it can be lower than totalNumFreeBytes.
			/// </summary>
			public long freeBytesAvailable;
			/// <summary>
			/// Total size of the volume in bytes as seen by the calling user, which is also limited
			/// by any quota.
			/// </summary>
			public long totalNumBytes;
			/// <summary>
			/// All free bytes on the volume, regardless of quota.
			/// </summary>
			public long totalNumFreeBytes;

		}

		// number of retries that are made when a function indicates insufficient space
		private const int BufferToSmallRetries = 3;	

#endregion


#region Private_Functions_Declarations

		//////////////////////////////////////////////
		//// kernel functions
		[DllImport("kernel32.dll", EntryPoint = "GetDiskFreeSpaceEx", SetLastError = true,CharSet = CharSet.Auto)]
		static private extern bool GetDiskFreeSpaceEx([In][MarshalAs(UnmanagedType.LPTStr)] string drive, out long freeBytesAvailable, out long totalBytes, out long totalNumFreeBytes);

		/// <summary>
		/// Follows Win32 conventions. When lpBuffer is large enough, it returns the length written
		/// without the terminating null. When the buffer is too small, it returns the required size
		/// including the null, and it returns 0 on failure. lpFilePart points into lpBuffer, so it
		/// is valid only while that buffer is allocated. SetLastError = true keeps the error code
		/// readable after a 0 return.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint = "GetFullPathName", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
		private static extern uint GetFullPathName(
			[In]string lpFileName,
			[In] uint nBufferLength,
			[Out] IntPtr lpBuffer,
			out IntPtr lpFilePart);


		/// <summary>
		/// The result is marshalled into a StringBuilder whose capacity is passed as cchBuffer. The
		/// return value follows the same convention as GetFullPathName: the length on success, the
		/// required size with terminator when the buffer is too short, and 0 on failure.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint = "GetLongPathName", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
		private static extern uint GetLongPathName(
			[In] string lpszShortPath,
			[Out] StringBuilder lpszLongPath,
			[In] uint cchBuffer);

		/// <summary>
		/// Same marshalling and return convention as GetLongPathName, but it yields the 8.3 form of
		/// an existing path.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint = "GetShortPathName", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
		private static extern uint GetShortPathName(
			[In] string lpszLongPath,
			[Out] StringBuilder lpszShortPath,
			[In] uint cchBuffer);

		// struct to contain delay loaded functions for enabling dll usage without specifyin the dll on design time
		private struct InvokeZipLibEntryPoints
		{
			/// <summary>
			/// Static Read(string) overload, invoked with a null target to open an archive.
			/// UnzipFile casts its result to IDisposable so a using block closes the archive.
			/// </summary>
			internal MethodInfo ZipFile_Read;
			/// <summary>
			/// ExtractAll(string) instance overload, used when the caller does not ask for silent
			/// overwriting.
			/// </summary>
			internal MethodInfo ZipFile_ExctractAll;
			/// <summary>
			/// Entries property, read through its getter and walked as a plain IEnumerable because
			/// the entry type is known only through reflection.
			/// </summary>
			internal PropertyInfo ZipFile_Entries;
			/// <summary>
			/// The two-argument Extract(string, ExtractExistingFileAction) overload. Its second
			/// parameter type is the enum type loaded from the same assembly.
			/// </summary>
			internal MethodInfo ZipEntry_Extract;
			/// <summary>
			/// Boxed enum value passed as Extract's second argument. It is held as object because
			/// the enum type is not known at compile time.
			/// </summary>
			internal object fl_OverwriteSilently;
			/// <summary>
			/// The exception types from here down are kept only for comparison. UnzipFile matches
			/// them by exact type against the inner exception of a failed reflected call to choose
			/// a return code.
			/// </summary>
			internal Type BadCrcException;
			internal Type BadPasswordException;
			internal Type BadReadException;
			internal Type BadStateException;
			internal Type SfxGenerationException;
			internal Type ZipException;
		}



		/// <summary>
		/// Dynamically loads the zip dll and finds all methods, properties and classes needed for unzipping
		/// </summary>
		/// <param name="entryPoints">[out] struct with method + class info</param>
		/// <returns>SystemErrorCodes</returns>
		private static SystemErrorCodes LoadZipLib(
			out InvokeZipLibEntryPoints entryPoints
			)
		{
			// Starts as SUCCESS and is overwritten only by a failing step or a handler below.
			SystemErrorCodes returnVal = SystemErrorCodes.SUCCESS;

			// An out struct must have every field definitely assigned before any return, including
			// the early goto exits. Each field therefore starts as null here, before anything can
			// fail.
			entryPoints.ZipFile_Read = null;				// contains dynamically loaded method ZipFile::Read
			entryPoints.ZipFile_ExctractAll = null;			// contains dynamically loaded method ZipFile::ExtractAll
			entryPoints.ZipFile_Entries = null;				// contains dynamically loaded oroperty ZipFile::Entries
			entryPoints.ZipEntry_Extract = null;			// contains dynamically loaded method ZipEntry::Extract
			entryPoints.fl_OverwriteSilently = null;		// contains dynamically loaded OverwriteSilently flag
			entryPoints.BadCrcException = null;
			entryPoints.BadPasswordException = null;
			entryPoints.BadReadException = null;
			entryPoints.BadStateException = null;
			entryPoints.SfxGenerationException = null;
			entryPoints.ZipException = null;

			try
			{
				// load assembly from outer file 
				// first get location of assembly and make relativ to that
				string asmPath = System.Reflection.Assembly.GetEntryAssembly().Location;
				// The library is expected in the same folder as the entry executable, so its
				// location is the anchor for the search.
				if (asmPath == null)
				{
					Debugout("LoadZipLib; error on determining assembly path of OSdll");
					returnVal = SystemErrorCodes.ERROR_PATH_NOT_FOUND;
					goto cleanup;
				}
				// FileInfo is used only for DirectoryName. For an executable at C:\app\run.exe,
				// the library path becomes C:\app\zip.dll.
				FileInfo fi = new FileInfo(asmPath);

				// create path to ziplib dll
				string fn = Path.Combine(fi.DirectoryName, DotNetZipDll);
				if (fn == null)
				{
					Debugout(String.Format("LoadZipLib; error on determining assembly path of {0}", DotNetZipDll));
					returnVal = SystemErrorCodes.ERROR_PATH_NOT_FOUND;
					goto cleanup;
				}
				// LoadFile needs an absolute path, which the combined directory path provides. A
				// missing file surfaces as FileNotFoundException and is mapped below to
				// ERROR_DLL_NOT_FOUND.
				Assembly ziplibAsm = System.Reflection.Assembly.LoadFile(fn);
				if (ziplibAsm == null)
				{
					Debugout(String.Format("LoadZipLib; error on loading assembly info of {0}", DotNetZipDll));
					returnVal = SystemErrorCodes.ERROR_DLL_INIT_FAILED;
					goto cleanup;
				}
				// Invoke zip  method by means of reflection
				Type zipLibFileType = ziplibAsm.GetType("Ionic.Zip.ZipFile");
				Type zipLibEntryType = ziplibAsm.GetType("Ionic.Zip.ZipEntry");
				Type zipLibOverwriteType = ziplibAsm.GetType("Ionic.Zip.ExtractExistingFileAction");
				// Assembly.GetType returns null rather than throwing when a name is absent. All
				// three types are tested together, and a missing one fails with
				// ERROR_BAD_DLL_ENTRYPOINT before any member lookup.
				if (zipLibFileType == null || zipLibEntryType == null || zipLibOverwriteType == null)
				{
					Debugout(String.Format("LoadZipLib; error on loading class types from {0}", DotNetZipDll));
					returnVal = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
					goto cleanup;
				}
				// These types exist only so UnzipFile can translate the library's errors. If any
				// is missing, loading fails instead of leaving a null to compare against later.
				entryPoints.BadCrcException = ziplibAsm.GetType("Ionic.Zip.BadCrcException");
				entryPoints.BadPasswordException = ziplibAsm.GetType("Ionic.Zip.BadPasswordException");
				entryPoints.BadReadException = ziplibAsm.GetType("Ionic.Zip.BadReadException");
				entryPoints.BadStateException = ziplibAsm.GetType("Ionic.Zip.BadStateException");
				entryPoints.SfxGenerationException = ziplibAsm.GetType("Ionic.Zip.SfxGenerationException");
				entryPoints.ZipException = ziplibAsm.GetType("Ionic.Zip.ZipException");
				if (	entryPoints.BadCrcException == null ||
						entryPoints.BadPasswordException == null ||
						entryPoints.BadReadException == null ||
						entryPoints.BadStateException == null ||
						entryPoints.SfxGenerationException == null ||
						entryPoints.ZipException == null
						)
				{
					Debugout("LoadZipLib; error on loading exception class types from zip.dll");
					returnVal = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
					goto cleanup;
				}
				// Explicit parameter-type arrays select the single-string overloads of Read and
				// ExtractAll and the two-argument Extract overload. GetMethod returns null when no
				// overload matches, which the check below turns into ERROR_BAD_DLL_ENTRYPOINT.
				entryPoints.ZipFile_Read = zipLibFileType.GetMethod("Read", new Type[] { typeof(string) });
				entryPoints.ZipFile_ExctractAll = zipLibFileType.GetMethod("ExtractAll", new Type[] { typeof(string) });
				// GetProperty without types throws AmbiguousMatchException if several properties
				// share the name. That exception is mapped below to ERROR_BAD_DLL_ENTRYPOINT as
				// well.
				entryPoints.ZipFile_Entries = zipLibFileType.GetProperty("Entries");
				entryPoints.ZipEntry_Extract = zipLibEntryType.GetMethod("Extract", new Type[] { typeof(string), zipLibOverwriteType });
				if (entryPoints.ZipFile_Read == null || entryPoints.ZipFile_ExctractAll == null || entryPoints.ZipFile_Entries == null || entryPoints.ZipEntry_Extract == null)
				{
					Debugout(String.Format("LoadZipLib; error on loading methods from zip.dll"));
					returnVal = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
					goto cleanup;
				}

				// Enum.Parse throws ArgumentException for an unknown name rather than returning
				// null. That case therefore reaches the ArgumentException handler and yields
				// ERROR_INVALID_FUNCTION.
				entryPoints.fl_OverwriteSilently = Enum.Parse(zipLibOverwriteType, "OverwriteSilently");
				if (entryPoints.fl_OverwriteSilently == null)
				{
					Debugout(String.Format("LoadZipLib; error on loading enum value from zip.dll"));
					returnVal = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
					goto cleanup;
				}
			}
			catch (ArgumentException ae)
			{
				Debugout("LoadZipLib; Exception :" + ae.Message.ToString());
				returnVal = SystemErrorCodes.ERROR_INVALID_FUNCTION;
			}
			catch (FileNotFoundException fnfe)
			{
				Debugout("LoadZipLib; Exception :" + fnfe.Message.ToString());
				returnVal = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
			}
			catch (FileLoadException fle)
			{
				// FileLoadException means the file was found but could not be loaded, and it is
				// reported as a read fault.
				returnVal = SystemErrorCodes.ERROR_READ_FAULT;
				Debugout("LoadZipLib; Exception :" + fle.Message.ToString());
			}
			catch (BadImageFormatException bfe)
			{
				// BadImageFormatException is raised when the file is not a loadable managed
				// assembly for this process.
				returnVal = SystemErrorCodes.ERROR_DLL_INIT_FAILED;
				Debugout("LoadZipLib; Exception :" + bfe.Message.ToString());
			}
			catch (System.Security.SecurityException se)
			{
				returnVal = SystemErrorCodes.ERROR_ACCESS_DENIED;
				Debugout("LoadZipLib; Exception :" + se.Message.ToString());
			}
			catch (PathTooLongException ptle)
			{
				returnVal = SystemErrorCodes.ERROR_INVALID_FUNCTION;
				Debugout("LoadZipLib; Exception :" + ptle.Message.ToString());
			}
			catch (System.Reflection.AmbiguousMatchException ame)
			{
				returnVal = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
				Debugout("LoadZipLib; Exception :" + ame.Message.ToString());
			}
			catch (UnauthorizedAccessException uae)
			{
				returnVal = SystemErrorCodes.ERROR_ACCESS_DENIED;
				Debugout("LoadZipLib; Exception :" + uae.Message.ToString());
			}
			catch (DirectoryNotFoundException dnfe)
			{
				returnVal = SystemErrorCodes.ERROR_PATH_NOT_FOUND;
				Debugout("LoadZipLib; Exception :" + dnfe.Message.ToString());
			}
			catch (Exception e)
			{
				// Any exception not matched by the handlers above falls back to the code from
				// Win32Error.GetLastError, a pattern the other methods share.
				returnVal = Win32Error.GetLastError();
				Debugout("LoadZipLib; Exception :" + e.Message.ToString());
			}

			// Every early exit jumps here, so there is a single return point, and the out struct
			// is fully assigned on every route.
			cleanup:
			return returnVal;
		}

#endregion

#region Debug_Helper_Functions

		/// <summary>
		/// Calls to a Conditional method are compiled only where DEBUG_OUT is defined, as it is in
		/// this file. Without that symbol, every Debugout call disappears, including evaluation of
		/// its String.Format and concatenation arguments.
		/// </summary>
		[System.Diagnostics.Conditional("DEBUG_OUT")]
		private static void Debugout(string str)
		{
			// The fixed prefix makes these lines identifiable in the shared OutputHelper stream.
			OutputHelper.WriteLine("os: FileIOHelper: " + str);
		}

#endregion

		/// <summary>
		/// Loads uri into targetPath (its folder made when missing) through a temporary file first, so a
		/// failed load keeps the stored file. errorOut gets the reason of a failure.
		/// </summary>
		public static SystemErrorCodes DownloadFile(Uri uri, string targetPath, Action<string> errorOut)
		{
			// For example, a targetPath of data\list.xml downloads first into data\list.xml.tmp.
			// The target is replaced only after the whole transfer has finished.
			string tmpPath = targetPath + ".tmp";
			try
			{
				// Directory.CreateDirectory creates every missing parent folder and does nothing
				// when the folder already exists.
				Directory.CreateDirectory(Path.GetDirectoryName(targetPath));
				using (WebClient client = new WebClient())
				{
					// WebClient.DownloadFile blocks until the full body is written to the
					// temporary file, or throws WebException.
					client.DownloadFile(uri, tmpPath);
				}
				// Overwriting copy, then removal of the temporary file. If only the delete fails,
				// the target has already been replaced, yet an IOException still reports a write
				// failure.
				File.Copy(tmpPath, targetPath, true);
				File.Delete(tmpPath);
				return SystemErrorCodes.NoError;
			}
			catch (WebException ex)
			{
				// The message goes to errorOut before the code is chosen, so the caller gets a
				// readable reason for every download failure.
				errorOut(String.Format("Download of {0} failed: {1}", uri, ex.Message));
				// Response is null when no HTTP reply arrived, such as after a name resolution or
				// connection failure, and that maps to ERROR_HOST_UNREACHABLE. A 404 maps to
				// ERROR_FILE_NOT_FOUND, and any other HTTP status maps to ERROR_GEN_FAILURE.
				HttpWebResponse response = ex.Response as HttpWebResponse;
				if (response == null)
					return SystemErrorCodes.ERROR_HOST_UNREACHABLE;
				if (response.StatusCode == HttpStatusCode.NotFound)
					return SystemErrorCodes.ERROR_FILE_NOT_FOUND;
				return SystemErrorCodes.ERROR_GEN_FAILURE;
			}
			catch (UnauthorizedAccessException ex)
			{
				errorOut(String.Format("Writing {0} failed: {1}", targetPath, ex.Message));
				return SystemErrorCodes.ERROR_ACCESS_DENIED;
			}
			catch (IOException ex)
			{
				// IOException is reported as ERROR_ACCESS_DENIED, like
				// UnauthorizedAccessException. Exceptions of other types are not caught here and
				// reach the caller.
				errorOut(String.Format("Writing {0} failed: {1}", targetPath, ex.Message));
				return SystemErrorCodes.ERROR_ACCESS_DENIED;
			}
		}

		public static SystemErrorCodes FileToString(
			string strPath,
			out string strData
			)
		{
			// Reads with Encoding.Default, whose meaning depends on the runtime; on .NET Framework
			// it is the system ANSI code page.
			return FileToString(strPath, Encoding.Default, out strData);
		}



		/// <summary>
		/// Reads the specified file and writes the content to a string variable
		/// </summary>
		/// <param name="strPath">The full path of the file to be read</param>
		/// <param name="encoding">The encoding to use for reading the text</param>
		/// <param name="strData">[out]The string which holds the read data</param>
		/// <returns>[out]SystemErrorCodes</returns>
		public static SystemErrorCodes FileToString(
			string strPath,
			Encoding encoding,
			out string strData
			)
		{
			SystemErrorCodes returnVal = SystemErrorCodes.SUCCESS;
			// Set before the try, so callers get an empty string rather than null on every failure
			// path.
			strData = "";
			try
			{
				// A missing file is reported without an exception. The file can still vanish
				// between this check and the open, and the FileNotFoundException handler below
				// catches that case.
				if( File.Exists(strPath) )
				{

					// This StreamReader constructor also honours a byte order mark. A UTF-8 or
					// UTF-16 file with a BOM is decoded by that encoding instead of the one passed
					// in.
					using (StreamReader srtemp = new StreamReader(strPath, encoding))
					{
						strData = srtemp.ReadToEnd();
						srtemp.Close();
					}
				}
				else
				{
					returnVal = SystemErrorCodes.ERROR_FILE_NOT_FOUND;
				}
			}
			catch (System.Threading.ThreadAbortException te)
			{
				// ThreadAbortException is re-raised by the runtime when this catch block ends, so
				// only the log line runs and the return statement is not reached.
				Debugout("FileToString; Exception :" + te.Message.ToString());
			}
			catch (ArgumentNullException aue)
			{
				// ArgumentNullException and ArgumentOutOfRangeException derive from
				// ArgumentException. PathTooLongException, DirectoryNotFoundException and
				// FileNotFoundException derive from IOException. The specific handlers must stay
				// above their base types, or the compiler rejects the order.
				returnVal = SystemErrorCodes.ERROR_INVALID_PARAMETER;
				Debugout("FileToString; Exception :" + aue.Message.ToString());
			}
			catch (ArgumentOutOfRangeException aue)
			{
				returnVal = SystemErrorCodes.ERROR_INVALID_PARAMETER;
				Debugout("FileToString; Exception :" + aue.Message.ToString());
			}
			catch (ArgumentException ae)
			{
				returnVal = SystemErrorCodes.ERROR_INVALID_PARAMETER;
				Debugout("FileToString; Exception :" + ae.Message.ToString());
			}
			catch (PathTooLongException ptle)
			{
				returnVal = SystemErrorCodes.ERROR_INVALID_PARAMETER;
				Debugout("FileToString; Exception :" + ptle.Message.ToString());
			}
			catch (DirectoryNotFoundException dnfe)
			{
				returnVal = SystemErrorCodes.ERROR_FILE_NOT_FOUND;
				Debugout("FileToString; Exception :" + dnfe.Message.ToString());
			}
			catch (FileNotFoundException fnfe)
			{
				returnVal = SystemErrorCodes.ERROR_FILE_NOT_FOUND;
				Debugout("FileToString; Exception :" + fnfe.Message.ToString());
			}
			catch (IOException ioe)
			{
				// Remaining IOExceptions, such as a sharing violation while another process holds
				// the file, become ERROR_READ_FAULT.
				returnVal = SystemErrorCodes.ERROR_READ_FAULT;
				Debugout("FileToString; Exception :" + ioe.Message.ToString());
			}
			catch (UnauthorizedAccessException uae)
			{
				returnVal = SystemErrorCodes.ERROR_ACCESS_DENIED;
				Debugout("FileToString; Exception :" + uae.Message.ToString());
			}
			catch (NotSupportedException nse)
			{
				returnVal = SystemErrorCodes.ERROR_INVALID_PARAMETER;
				Debugout("FileToString; Exception :" + nse.Message.ToString());
			}
			catch (Exception e)
			{
				// Anything else, for example a decoding failure, falls back to
				// Win32Error.GetLastError.
				returnVal = Win32Error.GetLastError();
				Debugout("FileToString; Exception :" + e.Message.ToString());
			}
			return returnVal;
		}


		/// <summary>
		/// Writes string content to the specified file
		/// </summary>
		/// <param name="strPath">The filename to write to</param>
		/// <param name="strData">The string to write</param>
		/// <param name="bAppend">true if data should be appended to the file</param>
		/// <returns>SystemErrorCodes</returns>
		public static SystemErrorCodes StringToFile(
			string strPath,
			string strData,
			bool bAppend)
		{
			// Uses Encoding.Default and no folder creation. A missing folder therefore ends as
			// ERROR_FILE_NOT_FOUND through DirectoryNotFoundException.
			return StringToFile(strPath,strData,bAppend,Encoding.Default,false);
		}


		/// <summary>
		/// Writes string content to the specified file
		/// </summary>
		/// <param name="strPath">The filename to write to</param>
		/// <param name="strData">The string to write</param>
		/// <param name="bAppend">true if data should be appended to the file</param>
		/// <param name="bCreateDir">true if and non existent directory should be created</param>
		/// <returns>SystemErrorCodes</returns>
		public static SystemErrorCodes StringToFile(
			string strPath,
			string strData,
			bool bAppend,
			bool bCreateDir)
		{
			// Same as the three-argument form, but it can create the missing parent folder first.
			return StringToFile(strPath,strData,bAppend,Encoding.Default,bCreateDir);
		}


		/// <summary>
		/// Writes string content to the specified file
		/// </summary>
		/// <param name="strPath">The filename to write to</param>
		/// <param name="strData">The string to write</param>
		/// <param name="bAppend">true if data should be appended to the file</param>
		/// <param name="encoding">The encoding to used when writing the file</param>
		/// <returns>SystemErrorCodes</returns>
		public static SystemErrorCodes StringToFile(
			string strPath,
			string strData,
			bool bAppend,
			Encoding encoding)
		{
			// Explicit encoding, without folder creation.
			return StringToFile(strPath,strData,bAppend,encoding,false);
		}

		/// <summary>
		/// Writes string content to the specified file
		/// </summary>
		/// <param name="strPath">The filename to write to</param>
		/// <param name="strData">The string to write</param>
		/// <param name="bAppend">true if data should be appended to the file</param>
		/// <param name="encoding">The encoding to used when writing the file</param>
		/// <param name="bCreateDir">true if and non existent directory should be created</param>
		/// <returns>SystemErrorCodes</returns>
		public static SystemErrorCodes StringToFile(
			string strPath,
			string strData,
			bool bAppend,
			Encoding encoding,
			bool bCreateDir
			)
		{
			SystemErrorCodes returnVal = SystemErrorCodes.SUCCESS;
			try
			{
				if (bCreateDir)
				{
					// The folder is created first because StreamWriter does not create missing
					// directories. A failure code from CreateDirectoryForFile is returned
					// unchanged, and no file is opened.
					returnVal = CreateDirectoryForFile(strPath);
					if (returnVal != SystemErrorCodes.SUCCESS)
					{
						Debugout("StringToFile; Couldnt create the desired directory");
						goto cleanup;
					}
				}
				// With bAppend false, the file is created or truncated. With true, it is created
				// if absent and the text is added at its end.
				using (StreamWriter sw = new StreamWriter (strPath,bAppend,encoding))
				{
					sw.Write(strData);
					sw.Flush();
					sw.Close();
				}
			}
			catch (System.Threading.ThreadAbortException te)
			{
				Debugout("StringToFile; Exception :" + te.Message.ToString());
			}
			catch (UnauthorizedAccessException uae)
			{
				returnVal = SystemErrorCodes.ERROR_ACCESS_DENIED;
				Debugout("StringToFile; Exception :" + uae.Message.ToString());
			}
			catch (ArgumentNullException ae)
			{
				returnVal = SystemErrorCodes.ERROR_INVALID_PARAMETER;
				Debugout("StringToFile; Exception :" + ae.Message.ToString());
			}
			catch (ArgumentException are)
			{
				returnVal = SystemErrorCodes.ERROR_INVALID_PARAMETER;
				Debugout("StringToFile; Exception :" + are.Message.ToString());
			}
			catch (DirectoryNotFoundException dnfe)
			{
				returnVal = SystemErrorCodes.ERROR_FILE_NOT_FOUND;
				Debugout("StringToFile; Exception :" + dnfe.Message.ToString());
			}
			catch (PathTooLongException ptle)
			{
				returnVal = SystemErrorCodes.ERROR_INVALID_PARAMETER;
				Debugout("StringToFile; Exception :" + ptle.Message.ToString());
			}
			catch (IOException ie)
			{
				// Other IOExceptions while writing, such as a full disk or a sharing violation,
				// are also reported as ERROR_READ_FAULT.
				returnVal = SystemErrorCodes.ERROR_READ_FAULT;
				Debugout("StringToFile; Exception :" + ie.Message.ToString());
			}
			catch (System.Security.SecurityException sece)
			{
				returnVal = SystemErrorCodes.ERROR_ACCESS_DENIED;
				Debugout("StringToFile; Exception :" + sece.Message.ToString());
			}
			catch (Exception e)
			{
				returnVal = Win32Error.GetLastError();
				Debugout("StringToFile; Exception :" + e.Message.ToString());
			}
			// Only a failed folder creation jumps here; every other path falls through to the same
			// return.
			cleanup:
			return returnVal;
		}



		/// <summary>
		/// Deserializes an object from the specified file
		/// </summary>
		/// <param name="strPath">Filename to load the data from</param>
		/// <param name="objData">The object which contains the deserialized data</param>
		/// <returns>SystemErrorCodes</returns>
		public static SystemErrorCodes FileToObject(
			string strPath,
			out object objData
			)
		{
			SystemErrorCodes returnVal = SystemErrorCodes.SUCCESS;
			// objData stays null on every failure, so a non-null result means deserialization
			// completed.
			objData = null;
			try
			{
				// A missing file is reported as ERROR_FILE_NOT_FOUND without opening a stream.
				if( File.Exists(strPath) )
				{
					using (FileStream fs = new FileStream(strPath,FileMode.Open,FileAccess.Read))
					{
						System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
						// BinaryFormatter reads one object graph from the start of the stream. If
						// ObjectToFile appended several graphs to the file, only the first is
						// returned.
						objData = bf.Deserialize(fs);
						fs.Close();
					}
				}
				else
				{
					returnVal = SystemErrorCodes.ERROR_FILE_NOT_FOUND;
				}
			}
			catch (System.Threading.ThreadAbortException te)
			{
				Debugout("FileToObject; Exception :" + te.Message.ToString());
			}
			catch (ArgumentNullException ane)
			{
				returnVal = SystemErrorCodes.ERROR_INVALID_PARAMETER;
				Debugout("FileToObject; Exception :" + ane.Message.ToString());
			}
			catch (ArgumentOutOfRangeException oor)
			{
				returnVal = SystemErrorCodes.ERROR_INVALID_PARAMETER;
				Debugout("FileToObject; Exception :" + oor.Message.ToString());
			}
			catch (ArgumentException ae)
			{
				returnVal = SystemErrorCodes.ERROR_INVALID_PARAMETER;
				Debugout("FileToObject; Exception :" + ae.Message.ToString());
			}
			catch (PathTooLongException ptle)
			{
				returnVal = SystemErrorCodes.ERROR_INVALID_PARAMETER;
				Debugout("FileToObject; Exception :" + ptle.Message.ToString());
			}
			catch (DirectoryNotFoundException dnfe)
			{
				returnVal = SystemErrorCodes.ERROR_FILE_NOT_FOUND;
				Debugout("FileToObject; Exception :" + dnfe.Message.ToString());
			}
			catch (FileNotFoundException fnfe)
			{
				returnVal = SystemErrorCodes.ERROR_FILE_NOT_FOUND;
				Debugout("FileToObject; Exception :" + fnfe.Message.ToString());
			}
			catch (System.IO.IOException ioe)
			{
				returnVal = SystemErrorCodes.ERROR_READ_FAULT;
				Debugout("FileToObject; Exception :" + ioe.Message.ToString());
			}
			catch (System.UnauthorizedAccessException uae)
			{
				returnVal = SystemErrorCodes.ERROR_ACCESS_DENIED;
				Debugout("FileToObject; Exception :" + uae.Message.ToString());
			}
			catch (System.Security.SecurityException se)
			{
				returnVal = SystemErrorCodes.ERROR_ACCESS_DENIED;
				Debugout("FileToObject; Exception :" + se.Message.ToString());
			}
			catch (NotSupportedException nse)
			{
				returnVal = SystemErrorCodes.ERROR_INVALID_PARAMETER;
				Debugout("FileToObject; Exception :" + nse.Message.ToString());
			}
			catch (System.Runtime.Serialization.SerializationException se)
			{
				// Corrupt or foreign content surfaces as SerializationException and is reported as
				// ERROR_INVALID_DATA.
				returnVal = SystemErrorCodes.ERROR_INVALID_DATA;
				Debugout("FileToObject; Exception :" + se.Message.ToString());
			}
			catch (Exception e)
			{
				returnVal = Win32Error.GetLastError();
				Debugout("FileToObject; Exception :" + e.Message.ToString());
			}
			return returnVal;
		}


		/// <summary>
		/// Serializes an object to the specified file
		/// </summary>
		/// <param name="strPath">Filename to write the data to</param>
		/// <param name="objData">The object to serialize and write to the file</param>
		/// <param name="bAppend">true if data should be appended to the file</param>
		/// <param name="bCreateDir">true if and non existent directory should be created</param>
		/// <returns>SystemErrorCodes</returns>
		public static SystemErrorCodes ObjectToFile(
			string strPath,
			object objData,
			bool bAppend,
			bool bCreateDir
			)
		{
			SystemErrorCodes returnVal = SystemErrorCodes.SUCCESS;
			try
			{
				if (bCreateDir)
				{
					// Same folder-creation step as StringToFile. Its error is returned before any
					// file is touched.
					returnVal = CreateDirectoryForFile(strPath);
					if (returnVal != SystemErrorCodes.SUCCESS)
					{
						Debugout("ObjectToFile; Couldnt create the desired directory");
						goto cleanup;
					}
				}

				// FileMode.Append is accepted only with write-only access, which FileAccess.Write
				// provides. FileMode.Create replaces any existing content.
				using (FileStream fs = new FileStream(strPath, bAppend ? FileMode.Append : FileMode.Create, FileAccess.Write))
				{
					System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
					// Serialize throws SerializationException for a type not marked serializable,
					// which is reported below as ERROR_NOT_SUPPORTED. By then the file may already
					// have been created or truncated.
					bf.Serialize(fs, objData);
					fs.Close();
				}
			}
			catch (System.Threading.ThreadAbortException te)
			{
				Debugout("ObjectToFile; Exception :" + te.Message.ToString());
			}
			catch (UnauthorizedAccessException uae)
			{
				returnVal = SystemErrorCodes.ERROR_ACCESS_DENIED;
				Debugout("ObjectToFile; Exception :" + uae.Message.ToString());
			}
			catch (ArgumentNullException ane)
			{
				returnVal = SystemErrorCodes.ERROR_INVALID_PARAMETER;
				Debugout("ObjectToFile; Exception :" + ane.Message.ToString());
			}
			catch (ArgumentException ae)
			{
				returnVal = SystemErrorCodes.ERROR_INVALID_PARAMETER;
				Debugout("ObjectToFile; Exception :" + ae.Message.ToString());
			}
			catch (DirectoryNotFoundException dnfe)
			{
				returnVal = SystemErrorCodes.ERROR_FILE_NOT_FOUND;
				Debugout("ObjectToFile; Exception :" + dnfe.Message.ToString());
			}
			catch (PathTooLongException ptle)
			{
				returnVal = SystemErrorCodes.ERROR_INVALID_PARAMETER;
				Debugout("ObjectToFile; Exception :" + ptle.Message.ToString());
			}
			catch (FileNotFoundException fnfe)
			{
				returnVal = SystemErrorCodes.ERROR_FILE_NOT_FOUND;
				Debugout("ObjectToFile; Exception :" + fnfe.Message.ToString());
			}
			catch (System.IO.IOException ioe)
			{
				returnVal = SystemErrorCodes.ERROR_READ_FAULT;
				Debugout("ObjectToFile; Exception :" + ioe.Message.ToString());
			}
			catch (System.Security.SecurityException se)
			{
				returnVal = SystemErrorCodes.ERROR_ACCESS_DENIED;
				Debugout("ObjectToFile; Exception :" + se.Message.ToString());
			}
			catch (NotSupportedException nse)
			{
				returnVal = SystemErrorCodes.ERROR_NOT_SUPPORTED;
				Debugout("ObjectToFile; Exception :" + nse.Message.ToString());
			}
			catch (System.Runtime.Serialization.SerializationException se)
			{
				returnVal = SystemErrorCodes.ERROR_NOT_SUPPORTED;
				Debugout("ObjectToFile; Exception :" + se.Message.ToString());
			}
			catch (Exception e)
			{
				returnVal = Win32Error.GetLastError();
				Debugout("ObjectToFile; Exception :" + e.Message.ToString());
			}
			cleanup:
			return returnVal;
		}


		/// <summary>
		/// Removes the specified file
		/// </summary>
		/// <param name="strPath">The filename to be deleted</param>
		/// <returns>SystemErrorCodes</returns>
		public static SystemErrorCodes DeleteFile(
			string strPath
			)
		{
			SystemErrorCodes returnVal = SystemErrorCodes.SUCCESS;
			
			// The existence check runs outside the try. File.Exists returns false for a missing
			// file and for a null or malformed path, so each of these yields ERROR_FILE_NOT_FOUND
			// without an exception.
			if ( !File.Exists(strPath) )
			{
				returnVal = SystemErrorCodes.ERROR_FILE_NOT_FOUND;
			}
			else
			{
				try
				{		
					// File.Delete throws IOException while the file is in use, which is mapped
					// below to ERROR_OPEN_FILES.
					File.Delete(strPath);
				}
				catch (System.Threading.ThreadAbortException te)
				{
					Debugout("DeleteFile; Exception" + te.Message.ToString());
				}
				catch (ArgumentNullException ane)
				{
					returnVal = SystemErrorCodes.ERROR_INVALID_PARAMETER;
					Debugout("DeleteFile; Exception :" + ane.Message.ToString());
				}
				catch (ArgumentException ae)
				{
					returnVal = SystemErrorCodes.ERROR_INVALID_PARAMETER;
					Debugout("DeleteFile; Exception :" + ae.Message.ToString());
				}
				catch (DirectoryNotFoundException dnfe)
				{
					returnVal = SystemErrorCodes.ERROR_FILE_NOT_FOUND;
					Debugout("DeleteFile; Exception :" + dnfe.Message.ToString());
				}
				catch (PathTooLongException ptle)
				{
					returnVal = SystemErrorCodes.ERROR_INVALID_PARAMETER;
					Debugout("DeleteFile; Exception :" + ptle.Message.ToString());
				}
				catch (IOException ioe)
				{
					returnVal = SystemErrorCodes.ERROR_OPEN_FILES;
					Debugout("DeleteFile; Exception :" + ioe.Message.ToString());
				}
				catch (NotSupportedException nse)
				{
					returnVal = SystemErrorCodes.ERROR_INVALID_PARAMETER;
					Debugout("DeleteFile; Exception :" + nse.Message.ToString());
				}
				catch (UnauthorizedAccessException uae)
				{
					returnVal = SystemErrorCodes.ERROR_ACCESS_DENIED;
					Debugout("DeleteFile; Exception :" + uae.Message.ToString());
				}
				catch (Exception e)
				{
					returnVal = Win32Error.GetLastError();
					Debugout("DeleteFile; Exception :" + e.Message.ToString());
				}
			}
			return returnVal;
		}



		/// <summary>
		/// Copies a file from one location to another
		/// </summary>
		/// <param name="strSourcePath">The original file path</param>
		/// <param name="strDestinationPath">The new path for the file</param>
		/// <param name="bOverwrite">true if an existing destination file should be overwritten silently</param>
		/// <returns>SystemErrorCodes</returns>
		public static SystemErrorCodes CopyFile(
			string strSourcePath,
			string strDestinationPath,
			bool bOverwrite
			)
		{
			SystemErrorCodes returnVal = SystemErrorCodes.SUCCESS;

			// A missing source returns ERROR_FILE_NOT_FOUND before the destination folder is
			// touched.
			if ( !File.Exists(strSourcePath) )
			{
				returnVal = SystemErrorCodes.ERROR_FILE_NOT_FOUND;
			}
			else
			{
				// The destination folder is created first, so copying into a new tree works. Its
				// error code is returned without attempting the copy.
				returnVal = CreateDirectoryForFile(strDestinationPath);
				if (returnVal == SystemErrorCodes.SUCCESS)
				{
					try
					{
						// With bOverwrite false, an existing destination raises IOException, which
						// is why that handler returns ERROR_ALREADY_EXISTS.
						File.Copy(strSourcePath,strDestinationPath,bOverwrite);
					}
					catch (ArgumentNullException ane)
					{
						returnVal = SystemErrorCodes.ERROR_INVALID_PARAMETER;
						Debugout("CopyFile; Exception :" + ane.Message.ToString());
					}
					catch (ArgumentException ae)
					{
						returnVal = SystemErrorCodes.ERROR_INVALID_PARAMETER;
						Debugout("CopyFile; Exception :" + ae.Message.ToString());
					}
					catch (DirectoryNotFoundException dnfe)
					{
						returnVal = SystemErrorCodes.ERROR_FILE_NOT_FOUND;
						Debugout("CopyFile; Exception :" + dnfe.Message.ToString());
					}
					catch (PathTooLongException ptle)
					{
						returnVal = SystemErrorCodes.ERROR_INVALID_PARAMETER;
						Debugout("CopyFile; Exception :" + ptle.Message.ToString());
					}
					catch (FileNotFoundException fnfe)
					{
						returnVal = SystemErrorCodes.ERROR_FILE_NOT_FOUND;
						Debugout("CopyFile; Exception :" + fnfe.Message.ToString());
					}
					catch (IOException ioe)
					{
						returnVal = SystemErrorCodes.ERROR_ALREADY_EXISTS;
						Debugout("CopyFile; Exception :" + ioe.Message.ToString());
					}
					catch (NotSupportedException nse)
					{
						returnVal = SystemErrorCodes.ERROR_INVALID_PARAMETER;
						Debugout("CopyFile; Exception :" + nse.Message.ToString());
					}
					catch (UnauthorizedAccessException uae)
					{
						returnVal = SystemErrorCodes.ERROR_ACCESS_DENIED;
						Debugout("CopyFile; Exception :" + uae.Message.ToString());
					}
					catch (Exception e)
					{
						returnVal = Win32Error.GetLastError();
						Debugout("CopyFile; Exception :" + e.Message.ToString());
					}
				}
			}
			return returnVal;
		}



		/// <summary>
		/// Moves a file from one location to another
		/// </summary>
		/// <param name="strSourcePath">The original file path</param>
		/// <param name="strDestinationPath">The new path for the file</param>
		/// <returns>SystemErrorCodes</returns>
		public static SystemErrorCodes MoveFile(
			string strSourcePath,
			string strDestinationPath
			)
		{
			SystemErrorCodes returnVal = SystemErrorCodes.SUCCESS;

			if ( !File.Exists(strSourcePath) )
			{
				returnVal = SystemErrorCodes.ERROR_FILE_NOT_FOUND;
			}
			else
			{
				// As in CopyFile, the destination folder is created before the move.
				returnVal = CreateDirectoryForFile(strDestinationPath);
				if (returnVal == SystemErrorCodes.SUCCESS)
				{
					try
					{
						// File.Move never overwrites. An existing destination raises IOException,
						// which is reported as ERROR_ALREADY_EXISTS; the three-argument overload
						// handles overwriting.
						File.Move(strSourcePath,strDestinationPath);
					}
					catch (ArgumentNullException ane)
					{
						returnVal = SystemErrorCodes.ERROR_INVALID_PARAMETER;
						Debugout("MoveFile; Exception :" + ane.Message.ToString());
					}
					catch (ArgumentException ae)
					{
						returnVal = SystemErrorCodes.ERROR_INVALID_PARAMETER;
						Debugout("MoveFile; Exception :" + ae.Message.ToString());
					}
					catch (DirectoryNotFoundException dnfe)
					{
						returnVal = SystemErrorCodes.ERROR_FILE_NOT_FOUND;
						Debugout("MoveFile; Exception :" + dnfe.Message.ToString());
					}
					catch (PathTooLongException ptle)
					{
						returnVal = SystemErrorCodes.ERROR_INVALID_PARAMETER;
						Debugout("MoveFile; Exception :" + ptle.Message.ToString());
					}
					catch (FileNotFoundException fnfe)
					{
						returnVal = SystemErrorCodes.ERROR_FILE_NOT_FOUND;
						Debugout("MoveFile; Exception :" + fnfe.Message.ToString());
					}
					catch (IOException ioe)
					{
						returnVal = SystemErrorCodes.ERROR_ALREADY_EXISTS;
						Debugout("MoveFile; Exception :" + ioe.Message.ToString());
					}
					catch (NotSupportedException nse)
					{
						returnVal = SystemErrorCodes.ERROR_INVALID_PARAMETER;
						Debugout("MoveFile; Exception :" + nse.Message.ToString());
					}
					catch (UnauthorizedAccessException uae)
					{
						returnVal = SystemErrorCodes.ERROR_ACCESS_DENIED;
						Debugout("MoveFile; Exception :" + uae.Message.ToString());
					}
					catch (Exception e)
					{
						returnVal = Win32Error.GetLastError();
						Debugout("MoveFile; Exception :" + e.Message.ToString());
					}
				}
			}
			return returnVal;
		}



		/// <summary>
		/// Moves a file from one location to another
		/// </summary>
		/// <param name="strSourcePath">The original file path</param>
		/// <param name="strDestinationPath">The new path for the file</param>
		/// <param name="bOverwrite">true if an existing destination file should be overwritten silently</param>
		/// <returns>SystemErrorCodes</returns>
		public static SystemErrorCodes MoveFile(
			string strSourcePath,
			string strDestinationPath,
			bool bOverwrite
			)
		{
			SystemErrorCodes returnVal = SystemErrorCodes.SUCCESS;
			if (!bOverwrite)
			{
				// Without overwrite, this is the plain File.Move path, with its
				// ERROR_ALREADY_EXISTS result for an occupied destination.
				returnVal = MoveFile(strSourcePath,strDestinationPath);
			}
			else
			{
				// Overwrite is done as a copy followed by a delete. For a moment the file exists
				// in both places, and moving across volumes behaves the same as moving within one.
				returnVal = CopyFile(strSourcePath,strDestinationPath,true);
				if (returnVal == SystemErrorCodes.SUCCESS)
				{
					// If the source cannot be removed, the new copy is deleted so the file remains
					// only at the source. The caller receives the error code from the failed
					// source delete.
					returnVal = DeleteFile(strSourcePath);
					if (returnVal != SystemErrorCodes.SUCCESS)
					{
						Debugout(String.Format("MoveFile: error on deleting original file {0}",strSourcePath == null ? "null" : strSourcePath));
						DeleteFile(strDestinationPath);
					}
				}
			}
			return returnVal;
		}


		/// <summary>
		/// Creates a directory in the file system
		/// </summary>
		/// <param name="strPath">The dir path to create</param>
		/// <returns>SystemErrorCodes</returns>
		public static SystemErrorCodes CreateDirectory(
			string strPath
			)
		{
			SystemErrorCodes returnVal = SystemErrorCodes.SUCCESS;
			try
			{
				// Directory.CreateDirectory creates all missing parent folders. The Exists test
				// skips the call when the folder is already present, which counts as success.
				if( !Directory.Exists(strPath) )
					Directory.CreateDirectory(strPath);
			}
			catch (System.Threading.ThreadAbortException te)
			{
				Debugout("CreateDirectory; Exception" + te.Message.ToString());
			}
			catch (ArgumentNullException ane)
			{
				returnVal = SystemErrorCodes.ERROR_INVALID_PARAMETER;
				Debugout("CreateDirectory; Exception :" + ane.Message.ToString());
			}
			catch (ArgumentException ae)
			{
				returnVal = SystemErrorCodes.ERROR_INVALID_PARAMETER;
				Debugout("CreateDirectory; Exception :" + ae.Message.ToString());
			}
			catch (DirectoryNotFoundException dnfe)
			{
				returnVal = SystemErrorCodes.ERROR_FILE_NOT_FOUND;
				Debugout("CreateDirectory; Exception :" + dnfe.Message.ToString());
			}
			catch (PathTooLongException ptle)
			{
				returnVal = SystemErrorCodes.ERROR_INVALID_PARAMETER;
				Debugout("CreateDirectory; Exception :" + ptle.Message.ToString());
			}
			catch (IOException ioe)
			{
				// An IOException here, such as when a file already occupies the path, is reported
				// as ERROR_ACCESS_DENIED.
				returnVal = SystemErrorCodes.ERROR_ACCESS_DENIED;
				Debugout("CreateDirectory; Exception :" + ioe.Message.ToString());
			}
			catch (NotSupportedException nse)
			{
				returnVal = SystemErrorCodes.ERROR_INVALID_PARAMETER;
				Debugout("CreateDirectory; Exception :" + nse.Message.ToString());
			}
			catch (UnauthorizedAccessException uae)
			{
				returnVal = SystemErrorCodes.ERROR_ACCESS_DENIED;
				Debugout("CreateDirectory; Exception :" + uae.Message.ToString());
			}
			catch (Exception e)
			{
				returnVal = Win32Error.GetLastError();
				Debugout("CreateDirectory; Exception :" + e.Message.ToString());
			}
			return returnVal;
		}


		/// <summary>
		/// Creates the directory for a specified file path
		/// </summary>
		/// <param name="strPath">The file path to create</param>
		/// <returns>SystemErrorCodes</returns>
		public static SystemErrorCodes CreateDirectoryForFile(
			string strPath
			)
		{
			SystemErrorCodes returnVal = SystemErrorCodes.SUCCESS;
			try
			{
				// FileInfo resolves a relative name against the current directory and does not
				// require the file to exist. For data\a.txt with current directory C:\work, the
				// folder C:\work\data is created.
				FileInfo fi = new FileInfo(strPath);
				returnVal = CreateDirectory(fi.DirectoryName);
			}
			catch (System.Threading.ThreadAbortException te)
			{
				Debugout("CreateDirectoryForFile; Exception" + te.Message.ToString());
			}
			catch (System.Security.SecurityException se)
			{
				returnVal = SystemErrorCodes.ERROR_INVALID_PARAMETER;
				Debugout("CreateDirectoryForFile; Exception :" + se.Message.ToString());
			}
			catch (ArgumentNullException ane)
			{
				returnVal = SystemErrorCodes.ERROR_INVALID_PARAMETER;
				Debugout("CreateDirectoryForFile; Exception :" + ane.Message.ToString());
			}
			catch (ArgumentException ae)
			{
				returnVal = SystemErrorCodes.ERROR_INVALID_PARAMETER;
				Debugout("CreateDirectoryForFile; Exception :" + ae.Message.ToString());
			}
			catch (PathTooLongException ptle)
			{
				returnVal = SystemErrorCodes.ERROR_INVALID_PARAMETER;
				Debugout("CreateDirectoryForFile; Exception :" + ptle.Message.ToString());
			}
			catch (IOException ioe)
			{
				returnVal = SystemErrorCodes.ERROR_READ_FAULT;
				Debugout("CreateDirectoryForFile; Exception :" + ioe.Message.ToString());
			}
			catch (NotSupportedException nse)
			{
				returnVal = SystemErrorCodes.ERROR_INVALID_PARAMETER;
				Debugout("CreateDirectoryForFile; Exception :" + nse.Message.ToString());
			}
			catch (UnauthorizedAccessException uae)
			{
				returnVal = SystemErrorCodes.ERROR_ACCESS_DENIED;
				Debugout("CreateDirectoryForFile; Exception :" + uae.Message.ToString());
			}
			catch (Exception e)
			{
				returnVal = Win32Error.GetLastError();
				Debugout("CreateDirectoryForFile; Exception :" + e.Message.ToString());
			}
			return returnVal;
		}


		/// <summary>
		/// Moves the specified directory to a new address. All contained files will be moved to the new directory
		/// </summary>
		/// <param name="strSourcePath">The directory to be moved</param>
		/// <param name="strDestinationPath">The new directory</param>
		/// <param name="bOverwrite">true if an existing file should be overwritten silently</param>
		/// <returns>SystemErrorCodes</returns>
		public static SystemErrorCodes MoveDirectory(
			string strSourcePath,
			string strDestinationPath,
			bool bOverwrite
			)
		{
			SystemErrorCodes returnVal = SystemErrorCodes.SUCCESS;
			// A missing source returns ERROR_FILE_NOT_FOUND before any DirectoryInfo is built.
			if ( !Directory.Exists(strSourcePath) )
			{
				returnVal = SystemErrorCodes.ERROR_FILE_NOT_FOUND;
				goto cleanup;
			}
			
			try
			{
				// FullName yields absolute paths, so the checks below compare like with like even
				// when relative paths are passed.
				DirectoryInfo diSource = new DirectoryInfo(strSourcePath);
				DirectoryInfo diDestination = new DirectoryInfo(strDestinationPath);

				// Case-insensitive comparison: moving a folder onto itself is rejected as
				// ERROR_INVALID_PARAMETER.
				if (string.Compare(diDestination.FullName,diSource.FullName,true) == 0)
				{
					returnVal = SystemErrorCodes.ERROR_INVALID_PARAMETER;
					goto cleanup;
				}
				// Moving a folder into its own subtree is also rejected. The appended backslash
				// keeps similarly named siblings apart: with source C:\a, the destination C:\a\b
				// is refused, while C:\ab is accepted because it does not start with C:\a\.
				if (diDestination.FullName.StartsWith(diSource.FullName + @"\", StringComparison.OrdinalIgnoreCase))
				{
					returnVal = SystemErrorCodes.ERROR_INVALID_PARAMETER;
					goto cleanup;
				}

				// CreateDirectory succeeds on an existing destination, so the move merges into a
				// folder that is already there.
				returnVal = CreateDirectory(diDestination.FullName);
				if (returnVal != SystemErrorCodes.SUCCESS)
					goto cleanup;
	
				// we should copy all child objects - first the files
				FileInfo[] fi = diSource.GetFiles();
				// Each file is moved with the caller's overwrite choice. returnVal keeps the first
				// failure, but the loop goes on moving the remaining files.
				foreach (FileInfo ifi in fi)
				{
					string newStrPath = System.IO.Path.Combine(diDestination.FullName,ifi.Name);
					SystemErrorCodes sece = MoveFile(ifi.FullName,newStrPath,bOverwrite);
					returnVal = returnVal == SystemErrorCodes.SUCCESS ? sece : returnVal;
				}

				// now copy all child directories
				DirectoryInfo[] di = diSource.GetDirectories();
				// Subfolders recurse into MoveDirectory, which removes each emptied source
				// subfolder once its own contents moved without error.
				foreach (DirectoryInfo dii in di)
				{
					string newDirPath = System.IO.Path.Combine(diDestination.FullName,dii.Name);
					SystemErrorCodes sece = MoveDirectory(dii.FullName,newDirPath,bOverwrite);
					returnVal = returnVal == SystemErrorCodes.SUCCESS ? sece : returnVal;
				}

				// The source tree is deleted only when every file and subfolder moved. After any
				// failure, the partly moved source is left in place and the first error is
				// returned.
				if (returnVal == SystemErrorCodes.SUCCESS)
				{
					returnVal = DeleteDirectory(strSourcePath);
				}
			}
			catch (ArgumentException ae)
			{
				returnVal = SystemErrorCodes.ERROR_INVALID_PARAMETER;
				Debugout("MoveDirectory; Exception :" + ae.Message.ToString());
			}
			catch (System.Security.SecurityException se)
			{
				returnVal = SystemErrorCodes.ERROR_ACCESS_DENIED;
				Debugout("MoveDirectory; Exception :" + se.Message.ToString());
			}
			catch (PathTooLongException ptle)
			{
				returnVal = SystemErrorCodes.ERROR_INVALID_PARAMETER;
				Debugout("MoveDirectory; Exception :" + ptle.Message.ToString());
			}
			catch (DirectoryNotFoundException dnfe)
			{
				returnVal = SystemErrorCodes.ERROR_FILE_NOT_FOUND;
				Debugout("MoveDirectory; Exception :" + dnfe.Message.ToString());
			}
			catch (Exception e)
			{
				returnVal = Win32Error.GetLastError();
				Debugout("MoveDirectory; Exception :" + e.Message.ToString());
			}

			cleanup:
			return returnVal;
		}


		/// <summary>
		/// Removes the specified directory including all contained files
		/// </summary>
		/// <param name="strPath">The path of the directory to be deleted</param>
		/// <returns>SystemErrorCodes</returns>
		public static SystemErrorCodes DeleteDirectory(
			string strPath
			)
		{
			SystemErrorCodes returnVal = SystemErrorCodes.SUCCESS;
			try
			{
				// Refuses to delete a drive root by comparing the path's root with the path
				// itself, ignoring case. C:\ or C: gives root C:\, which starts with the path, so
				// ERROR_ACCESS_DENIED is returned; C:\temp gives root C:\, which does not, so the
				// delete goes ahead.
				string root = Directory.GetDirectoryRoot(strPath);
				if (root.ToLower().StartsWith(strPath.ToLower()))
				{
					returnVal = SystemErrorCodes.ERROR_ACCESS_DENIED;
				}
				else
				{
					// Recursive delete of all files and subfolders. A file held open raises
					// IOException, which is reported below as ERROR_OPEN_FILES.
					Directory.Delete(strPath,true);
				}
			}
			catch (ArgumentNullException ane)
			{
				returnVal = SystemErrorCodes.ERROR_INVALID_PARAMETER;
				Debugout("DeleteDirectory; Exception :" + ane.Message.ToString());
			}
			catch (UnauthorizedAccessException uae)
			{
				returnVal = SystemErrorCodes.ERROR_ACCESS_DENIED;
				Debugout("DeleteDirectory; Exception :" + uae.Message.ToString());
			}
			catch (ArgumentException ae)
			{
				returnVal = SystemErrorCodes.ERROR_INVALID_PARAMETER;
				Debugout("DeleteDirectory; Exception :" + ae.Message.ToString());
			}
			catch (PathTooLongException ptle)
			{
				returnVal = SystemErrorCodes.ERROR_INVALID_PARAMETER;
				Debugout("DeleteDirectory; Exception :" + ptle.Message.ToString());
			}
			catch (DirectoryNotFoundException dnfe)
			{
				returnVal = SystemErrorCodes.ERROR_FILE_NOT_FOUND;
				Debugout("DeleteDirectory; Exception :" + dnfe.Message.ToString());
			}
			catch (IOException ioe)
			{
				returnVal = SystemErrorCodes.ERROR_OPEN_FILES;
				Debugout("DeleteDirectory; Exception :" + ioe.Message.ToString());
			}
			catch (Exception e)
			{
				returnVal = Win32Error.GetLastError();
				Debugout("DeleteDirectory; Exception :" + e.Message.ToString());
			}
			return returnVal;
		}


		/// <summary>
		/// Gets the file information for all files in the specified directory
		/// </summary>
		/// <param name="strPath">Path for which the files should be returned</param>
		/// <param name="files">[out]Array of FileInfo objects</param>
		/// <returns>SystemErrorCodes</returns>
		public static SystemErrorCodes GetFilesInDirectory(
			string strPath,
			out FileInfo[] files
			)
		{
			SystemErrorCodes returnVal = SystemErrorCodes.SUCCESS;
			files = null;
			try
			{
				// A missing directory is reported as ERROR_FILE_NOT_FOUND, with files left null.
				if ( !Directory.Exists(strPath) )
				{
					returnVal = SystemErrorCodes.ERROR_FILE_NOT_FOUND;
					goto cleanup;
				}
				DirectoryInfo di = new DirectoryInfo(strPath);
				// GetFiles lists only the top level of the directory, not the contents of
				// subfolders.
				files = di.GetFiles();
			}
			catch (ArgumentException ae)
			{
				returnVal = SystemErrorCodes.ERROR_INVALID_PARAMETER;
				Debugout("GetFilesInDirectory; Exception :" + ae.Message.ToString());
			}
			catch (System.Security.SecurityException se)
			{
				returnVal = SystemErrorCodes.ERROR_ACCESS_DENIED;
				Debugout("GetFilesInDirectory; Exception :" + se.Message.ToString());
			}
			catch (PathTooLongException ptle)
			{
				returnVal = SystemErrorCodes.ERROR_INVALID_PARAMETER;
				Debugout("GetFilesInDirectory; Exception :" + ptle.Message.ToString());
			}
			catch (DirectoryNotFoundException dnfe)
			{
				returnVal = SystemErrorCodes.ERROR_FILE_NOT_FOUND;
				Debugout("GetFilesInDirectory; Exception :" + dnfe.Message.ToString());
			}
			catch (Exception e)
			{
				returnVal = Win32Error.GetLastError();
				Debugout("GetFilesInDirectory; Exception :" + e.Message.ToString());
			}
			
			cleanup:
			return returnVal;
		}

		/// <summary>
		/// Gets the file information for all files with specified extension in the specified directory
		/// </summary>
		/// <param name="strPath">Path for which the files should be returned</param>
		/// <param name="extension">Extension of the returned files</param>
		/// <param name="files">[out]Array of FileInfo objects</param>
		/// <returns>SystemErrorCodes</returns>
		public static SystemErrorCodes GetFilesInDirectory(
			string strPath,
			string extension,
			out FileInfo[] files
			)
		{
			SystemErrorCodes returnVal = SystemErrorCodes.SUCCESS;
			files = null;
			// A null or empty extension is refused before any disk access, and files stays null.
			if(string.IsNullOrEmpty(extension))
			{
				returnVal =  SystemErrorCodes.ERROR_INVALID_PARAMETER;
				goto cleanup;
			}
			FileInfo [] files1=null;
			// Reuses the unfiltered listing, so its error codes pass through unchanged.
			returnVal=GetFilesInDirectory(strPath,out files1);
			if(returnVal!=SystemErrorCodes.SUCCESS)
				goto cleanup;
			List<FileInfo> list=new List<FileInfo>();
			if(files1!=null)
			{
				foreach(FileInfo fileinfo in files1)
				{
					if(fileinfo!=null)
					{
						// FileInfo.Extension includes the leading dot, so extension must be given
						// with it. For a file Report.TXT, the case-insensitive compare matches
						// .txt but not txt.
						if(String.Compare(fileinfo.Extension,extension,true)==0)
						{
							list.Add(fileinfo);
						}
					}
				}
			}
			// On success, files is never null; a directory with no matches yields an empty array.
			files=list.ToArray();

			cleanup:
			return returnVal;
		}



		/// <summary>
		/// Retrieves the number of free bytes available on disk, and number of free bytes available
		/// </summary>
		/// <param name="directoryName">A directory or volume ID.</param>
		/// <param name="info">Struct object that receives information.</param>
		/// <returns>SystemErrorCodes</returns>
		public static SystemErrorCodes GetDiskFreeSpace(
			string directoryName,
			out DiskFreeSpaceInfo info
			)
		{
			SystemErrorCodes returnVal = SystemErrorCodes.SUCCESS;
			// info is created first, so the caller always receives an object even when the query
			// fails.
			info = new DiskFreeSpaceInfo();
			try
			{
				// directoryName may name any directory on the volume, not only its root. The out
				// arguments write straight into info's fields.
				bool returlValWin = GetDiskFreeSpaceEx(directoryName, out info.freeBytesAvailable, out info.totalNumBytes, out info.totalNumFreeBytes );
				if (!returlValWin)
				{
					// A false result carries its reason in the thread's last Win32 error, which
					// the import keeps with SetLastError. The code is taken from
					// Win32Error.GetLastError.
					returnVal = Win32Error.GetLastError();
					goto cleanup;
				}
			}
			catch (DllNotFoundException dnfe)
			{
				returnVal = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
				Debugout("GetDiskFreeSpace; Exception :" + dnfe.Message.ToString());
			}
			catch (EntryPointNotFoundException epnfe)
			{
				returnVal = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
				Debugout("GetDiskFreeSpace; Exception :" + epnfe.Message.ToString());
			}
			catch (OutOfMemoryException oome)
			{
				returnVal = SystemErrorCodes.ERROR_NOT_ENOUGH_MEMORY;
				Debugout("GetDiskFreeSpace; Exception :" + oome.Message.ToString());
			}
			catch (Exception e)
			{
				returnVal = Win32Error.GetLastError();
				Debugout("GetDiskFreeSpace; Exception :" + e.Message.ToString());
			}

			cleanup:
			return returnVal;
		}


		/// <summary>
		/// Computes the MD5 hash of the specified file
		/// </summary>
		/// <param name="strPath">Full path of the desired file</param>
		/// <param name="strHash">The file's MD5 hash in a string representation</param>
		/// <returns>SystemErrorCodes</returns>
		public static SystemErrorCodes ComputeMd5Hash(
			string strPath,
			out string strHash
			)
		{
			SystemErrorCodes returnVal = SystemErrorCodes.SUCCESS;
			strHash = "";
			try
			{
				MD5 md5 = new MD5CryptoServiceProvider();
				// A 65536-byte stream buffer; ComputeHash reads the whole file through it in
				// sequential chunks.
				const int bufferSize = 65536;
				byte[] hash;
				// FileShare.Read lets other readers keep the file open, but the open fails with
				// IOException if another process already has it open for writing.
				using (FileStream fs = new FileStream(strPath, FileMode.Open, FileAccess.Read, FileShare.Read, bufferSize))
				{
					hash = md5.ComputeHash(fs);
					fs.Close();
				}
				// BitConverter produces dash-separated upper-case byte pairs such as AB-01-FF.
				// Removing the dashes leaves 32 hexadecimal characters for the 16-byte digest.
				strHash = BitConverter.ToString(hash).Replace("-", "");
			}
			catch (InvalidOperationException ioe)
			{
				// InvalidOperationException from the hash object is reported as
				// ERROR_INVALID_STATE.
				returnVal = SystemErrorCodes.ERROR_INVALID_STATE;
				Debugout("ComputeMd5Hash; Exception :" + ioe.Message.ToString());
			}
			catch (ArgumentNullException ane)
			{
				returnVal = SystemErrorCodes.ERROR_INVALID_PARAMETER;
				Debugout("ComputeMd5Hash; Exception :" + ane.Message.ToString());
			}
			catch (ArgumentOutOfRangeException aore)
			{
				returnVal = SystemErrorCodes.ERROR_INVALID_PARAMETER;
				Debugout("ComputeMd5Hash; Exception :" + aore.Message.ToString());
			}
			catch (ArgumentException ae)
			{
				returnVal = SystemErrorCodes.ERROR_INVALID_PARAMETER;
				Debugout("ComputeMd5Hash; Exception :" + ae.Message.ToString());
			}
			catch (PathTooLongException ptle)
			{
				returnVal = SystemErrorCodes.ERROR_INVALID_PARAMETER;
				Debugout("ComputeMd5Hash; Exception :" + ptle.Message.ToString());
			}
			catch (FileNotFoundException fnfe)
			{
				returnVal = SystemErrorCodes.ERROR_FILE_NOT_FOUND;
				Debugout("ComputeMd5Hash; Exception :" + fnfe.Message.ToString());
			}
			catch (DirectoryNotFoundException dnfe)
			{
				returnVal = SystemErrorCodes.ERROR_FILE_NOT_FOUND;
				Debugout("ComputeMd5Hash; Exception :" + dnfe.Message.ToString());
			}
			catch (IOException ioe)
			{
				returnVal = SystemErrorCodes.ERROR_READ_FAULT;
				Debugout("ComputeMd5Hash; Exception :" + ioe.Message.ToString());
			}
			catch (NotSupportedException nse)
			{
				returnVal = SystemErrorCodes.ERROR_INVALID_PARAMETER;
				Debugout("ComputeMd5Hash; Exception :" + nse.Message.ToString());
			}
			catch (UnauthorizedAccessException uae)
			{
				returnVal = SystemErrorCodes.ERROR_ACCESS_DENIED;
				Debugout("ComputeMd5Hash; Exception :" + uae.Message.ToString());
			}
			catch (System.Security.SecurityException se)
			{
				returnVal = SystemErrorCodes.ERROR_ACCESS_DENIED;
				Debugout("ComputeMd5Hash; Exception :" + se.Message.ToString());
			}
			catch (Exception e)
			{
				returnVal = Win32Error.GetLastError();
				Debugout("ComputeMd5Hash; Exception :" + e.Message.ToString());
			}
			return returnVal;
		}


		/// <summary>
		/// Extracts the content of a zip file 
		/// </summary>
		/// <param name="strSourceFile">The ziped file</param>
		/// <param name="strDestFolder">The destination folder for the unzipped content</param>
		/// <param name="bSilentOverwrite">Silently overwrites existing files</param>
		/// <returns>SystemErrorCodes</returns>
		public static SystemErrorCodes UnzipFile(
			string strSourceFile,
			string strDestFolder,
			bool bSilentOverwrite
			)
		{
			SystemErrorCodes returnVal = SystemErrorCodes.SUCCESS;
			
			// Null or empty paths are refused before the library is loaded.
			if( string.IsNullOrEmpty(strSourceFile) || string.IsNullOrEmpty(strDestFolder) )
			{
				returnVal = SystemErrorCodes.ERROR_INVALID_PARAMETER;
				goto cleanup;
			}
			if( !File.Exists( strSourceFile ) )
			{
				returnVal = SystemErrorCodes.ERROR_FILE_NOT_FOUND;
				goto cleanup;
			}
			
			// The destination folder is created first, so a failure there returns without opening
			// the archive.
			returnVal = CreateDirectory(strDestFolder);
			if (returnVal != SystemErrorCodes.SUCCESS)
				goto cleanup;

			// dynamically load zip dll and get the method structs
			InvokeZipLibEntryPoints entryPoints;
			// The library is loaded and bound on every call, and its failure code is returned
			// unchanged.
			returnVal = LoadZipLib( out entryPoints );
			if (returnVal != SystemErrorCodes.SUCCESS)
			{
				Debugout("UnzipFile; Error on loading ZipLib :" + returnVal.ToString());
				goto cleanup;
			}
			try
			{
				// Silent overwrite extracts entry by entry so the OverwriteSilently value can be
				// passed. The other branch calls ExtractAll(string), which keeps the library's
				// default handling of files that already exist.
				if (bSilentOverwrite)
				{
					// use methods + property loaded on the fly
					using (IDisposable zipLibFileObj = (IDisposable)entryPoints.ZipFile_Read.Invoke(null, new object[] { strSourceFile}))
					{
						// Entries is read through the property getter and walked as a non-generic
						// IEnumerable, because the entry type is known only through reflection.
						IEnumerable zipLibFileEntries = (IEnumerable)entryPoints. ZipFile_Entries.GetValue (zipLibFileObj, null);
						foreach (Object zipEntry in zipLibFileEntries)
						{
							// Each Extract call writes one entry below strDestFolder, replacing an
							// existing file. An error on one entry ends the loop, with earlier
							// entries already written.
							entryPoints.ZipEntry_Extract.Invoke(zipEntry, new object[] { strDestFolder, entryPoints.fl_OverwriteSilently });
						}
					}
				}
				else
				{
					// use methods loaded on the fly
					using (IDisposable objZipFile = (IDisposable)entryPoints.ZipFile_Read.Invoke(null, new object[] { strSourceFile}))
					{
						// ExtractAll writes every entry below strDestFolder in one call; the using
						// block closes the archive afterwards.
						entryPoints.ZipFile_ExctractAll.Invoke( objZipFile, new object[] { strDestFolder} );
					}
				}
			}
			catch (Exception e)
			{
				Debugout("UnzipFile; Exception :" + e.Message.ToString());
				// Exceptions thrown inside a reflected method arrive wrapped in
				// TargetInvocationException, so the library's own exception is the inner one. Its
				// exact type is compared with the types from LoadZipLib, and a subclass of one of
				// them does not match and falls through to the GetLastError fallback.
				if (e.InnerException != null)
				{
					if ( e.InnerException.GetType().Equals(entryPoints.BadCrcException) )
					{
						returnVal = SystemErrorCodes.ERROR_INVALID_DATA;
					}
					else if	( e.InnerException.GetType().Equals(entryPoints.BadPasswordException) )
					{
						returnVal = SystemErrorCodes.ERROR_ACCESS_DENIED;
					}
					else if	( e.InnerException.GetType().Equals(entryPoints.BadReadException) )
					{
						returnVal = SystemErrorCodes.ERROR_READ_FAULT;
					}
					else if	( e.InnerException.GetType().Equals(entryPoints.BadStateException) )
					{
						returnVal = SystemErrorCodes.ERROR_INVALID_STATE;
					}
					else if	( e.InnerException.GetType().Equals(entryPoints.SfxGenerationException) )
					{
						// A self-extractor generation error is reported as ERROR_CAN_NOT_COMPLETE.
						returnVal = SystemErrorCodes.ERROR_CAN_NOT_COMPLETE;
					}
					else if	( e.InnerException.GetType().Equals(entryPoints.ZipException) )
					{
						returnVal = Win32Error.GetLastError();
					}
					else
					{
						returnVal = Win32Error.GetLastError();
					}
				}
				else
				{
					// No inner exception means the failure did not come from inside an invoked
					// method, for example a failed cast to IDisposable or IEnumerable.
					returnVal = Win32Error.GetLastError();
				}
			}
			cleanup:
			return returnVal;
		}	



		/// <summary>
		/// returns the full path of the specified file.
		/// </summary>
		/// <param name="fileName">The file name of which the full path should be retrieved.</param>
		/// <param name="fullPath">The full path of the specified file.</param>
		/// <param name="filePart">The file name & extension of the file.</param>
		/// <returns>SystemErrorCodes</returns>
		public static SystemErrorCodes GetFullPathName(
			string fileName,
			out string fullPath,
			out string filePart
			)
		{
			SystemErrorCodes returnVal = SystemErrorCodes.SUCCESS;
			fullPath = null;
			filePart = null;
			uint cchRequired = 0;
			// Initial size in characters; the loop below grows the buffer to the size the API
			// reports.
			uint cchBuffer = 255; // initial buffer size in characters
			IntPtr lpBuffer	= IntPtr.Zero;
			IntPtr lppFilePart = IntPtr.Zero;
			try
			{
				// Loop trace: cchRequired starts at 0, so the first pass always runs with 255. A
				// 40-character result returns 40, and since 255 is not below 40 the loop stops. A
				// 299-character result first returns 300 (size with terminator), so the second
				// pass allocates 300, gets 299 back and stops. At most BufferToSmallRetries (3)
				// calls are made.
				for (int retry = 0; cchRequired < cchBuffer && retry < BufferToSmallRetries; retry++)
				{

					cchRequired = cchBuffer; // Required buffer size

					// The previous, too-small native buffer is released before the larger one is
					// allocated.
					if (IntPtr.Zero != lpBuffer)
					{
						Marshal.FreeHGlobal(lpBuffer);
					}
					// The size in bytes is characters times SystemDefaultCharSize, the same
					// character width that CharSet.Auto selects for the call.
					lpBuffer = Marshal.AllocHGlobal((int)(cchRequired * Marshal.SystemDefaultCharSize));

					cchBuffer = GetFullPathName(fileName, cchRequired, lpBuffer, out lppFilePart);
					// 0 means the API failed. goto leaves the try, and the finally block still
					// runs and frees the buffer.
					if (cchBuffer == 0)
					{
						returnVal = Win32Error.GetLastError();
						goto cleanup;
					}
				}
		
				// save the results

				if (IntPtr.Zero != lpBuffer)			// Return string.
				{
					// PtrToStringAuto reads up to the terminating null the API wrote.
					fullPath = Marshal.PtrToStringAuto(lpBuffer);
				}

				// The file-part pointer points inside lpBuffer, so it must be read here, before
				// the finally block frees that buffer. It stays zero when the path names a
				// directory rather than a file.
				if (IntPtr.Zero != lppFilePart)		// Return file part.
				{
					filePart = Marshal.PtrToStringAuto(lppFilePart);
				}
			}
			catch (DllNotFoundException dnfe)
			{
				returnVal = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
				Debugout("GetFullPathName; Exception :" + dnfe.Message.ToString());
			}
			catch (EntryPointNotFoundException epnfe)
			{
				returnVal = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
				Debugout("GetFullPathName; Exception :" + epnfe.Message.ToString());
			}
			catch (OutOfMemoryException oome)
			{
				returnVal = SystemErrorCodes.ERROR_NOT_ENOUGH_MEMORY;
				Debugout("GetFullPathName; Exception :" + oome.Message.ToString());
			}
			catch (Exception e)
			{
				returnVal = Win32Error.GetLastError();
				Debugout("GetFullPathName; Exception :" + e.Message.ToString());
			}
			finally
			{
				// Free the native buffer
				if (IntPtr.Zero != lpBuffer)
				{
					Marshal.FreeHGlobal(lpBuffer);
				}
			}
			cleanup:
			return returnVal;
		}



		/// <summary>
		/// Converts a specified path to its long path form.
		/// </summary>
		/// <param name="shortPath">An short path form that should be converted to the long path form</param>
		/// <param name="longPath">[out] The long path form of the specified path</param>
		/// <returns>SystemErrorCodes</returns>
		public static SystemErrorCodes GetLongPathName(
			string shortPath,
			out string longPath
			)
		{
			SystemErrorCodes returnVal = SystemErrorCodes.SUCCESS;
			longPath = null;
			uint cchRequired = 0;
			uint cchBuffer = 255; // initial buffer size in characters
			StringBuilder pathBuilder = null;
			try
			{
				for (int retry = 0; cchRequired < cchBuffer && retry < BufferToSmallRetries; retry++)
				{ 
					// Same resizing scheme as GetFullPathName, but each pass creates a new
					// StringBuilder with the requested capacity instead of a native buffer, so
					// nothing has to be freed.
					cchRequired = cchBuffer; // Required buffer size

					pathBuilder = new StringBuilder((int)cchRequired);

					// The path must exist on disk. Otherwise the API returns 0, and the last Win32
					// error becomes the result.
					cchBuffer = GetLongPathName(shortPath, pathBuilder, cchRequired);
					if(cchBuffer == 0)
					{
						returnVal = Win32Error.GetLastError();
						goto cleanup;
					}
				}
				// pathBuilder is set on the first pass, which always runs, so this holds whenever
				// the loop completed without an early exit.
				if (pathBuilder != null)
				{
					longPath = pathBuilder.ToString();
				}
			}
			catch(ArgumentException ae)
			{
				// ArgumentException here can come from the StringBuilder capacity or from
				// marshalling the path string.
				returnVal = SystemErrorCodes.ERROR_INVALID_PARAMETER;
				Debugout("GetLongPathName; Exception :" + ae.Message.ToString());
			}
			catch (DllNotFoundException dnfe)
			{
				returnVal = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
				Debugout("GetLongPathName; Exception :" + dnfe.Message.ToString());
			}
			catch (EntryPointNotFoundException epnfe)
			{
				returnVal = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
				Debugout("GetLongPathName; Exception :" + epnfe.Message.ToString());
			}
			catch (OutOfMemoryException oome)
			{
				returnVal = SystemErrorCodes.ERROR_NOT_ENOUGH_MEMORY;
				Debugout("GetLongPathName; Exception :" + oome.Message.ToString());
			}
			catch (Exception e)
			{
				returnVal = Win32Error.GetLastError();
				Debugout("GetLongPathName; Exception :" + e.Message.ToString());
			}

			cleanup:
			return returnVal;
		}


		/// <summary>
		/// Converts a long path to its short path form.
		/// </summary>
		/// <param name="longPath">An long path form that should be converted to the short path form</param>
		/// <param name="shortPath">[out] The short path form of the specified path</param>
		/// <returns>SystemErrorCodes</returns>
		public static SystemErrorCodes GetShortPathName(
			string longPath,
			out string shortPath
			)
		{
			SystemErrorCodes returnVal = SystemErrorCodes.SUCCESS;
			shortPath = null;
			uint cchRequired = 0;
			uint cchBuffer = 255; // initial buffer size in characters
			StringBuilder pathBuilder = null;
			try
			{
				for (int retry = 0; cchRequired < cchBuffer && retry < BufferToSmallRetries; retry++)
				{ 
					// Same resizing loop as GetLongPathName, with the same limit of
					// BufferToSmallRetries calls.
					cchRequired = cchBuffer; // Required buffer size

					pathBuilder = new StringBuilder((int)cchRequired);

					// Short names exist only where the volume keeps 8.3 names. Where it does not,
					// the API returns the long form unchanged, and that long form becomes the
					// result.
					cchBuffer = GetShortPathName(longPath, pathBuilder, cchRequired);
					if(cchBuffer == 0)
					{
						returnVal = Win32Error.GetLastError();
						goto cleanup;
					}
				}
				if (pathBuilder != null)
				{
					// The builder's text is the path the last successful call wrote.
					shortPath = pathBuilder.ToString();
				}
			}
			catch(ArgumentException ae)
			{
				returnVal = SystemErrorCodes.ERROR_INVALID_PARAMETER;
				Debugout("GetShortPathName; Exception :" + ae.Message.ToString());
			}
			catch (DllNotFoundException dnfe)
			{
				returnVal = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
				Debugout("GetShortPathName; Exception :" + dnfe.Message.ToString());
			}
			catch (EntryPointNotFoundException epnfe)
			{
				returnVal = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
				Debugout("GetShortPathName; Exception :" + epnfe.Message.ToString());
			}
			catch (OutOfMemoryException oome)
			{
				returnVal = SystemErrorCodes.ERROR_NOT_ENOUGH_MEMORY;
				Debugout("GetShortPathName; Exception :" + oome.Message.ToString());
			}
			catch (Exception e)
			{
				returnVal = Win32Error.GetLastError();
				Debugout("GetShortPathName; Exception :" + e.Message.ToString());
			}
			cleanup:
			return returnVal;
		}
	}
}
