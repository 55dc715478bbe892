/*
 * Extends the CryptoLicensing license with file storage at a given path, a 20-second web request
 * timeout, and per-record flags kept in the local-machine registry. Deactivation and disable
 * records share one registry value per record ID. OpenKey finds or creates the subkey, and
 * SetFlags, ClearFlags and GetFlags set, clear and read bits in that value. The Status getter
 * checks registry access and the disable flag before it defers to the base status, so either check
 * can throw first. Evaluation data lives as the default binary value of a second subkey under the
 * same parent.
 */
#define DEBUGOUT
using System;
using LogicNP.CryptoLicensing;
using Interfaces;
using Fendavel.CommonUtils;
using System.Diagnostics;
using Microsoft.Win32;
using Fendavel.OS;
using System.Resources;
using System.Net;
using System.Security;

namespace LicenseManager
{
	/// <summary>
	/// Thrown by CryptoLicenseEx.Status when the current record carries the Disabled bit.
	/// </summary>
	public sealed class LicenseDisabledException : ApplicationException
	{
		public LicenseDisabledException() : base()
		{
		}
	}

	public class CryptoLicenseEx : LogicNP.CryptoLicensing.CryptoLicense
	{
		/// <summary>
		/// The license is kept in the file at fullPath, and service parameters are sent without
		/// encryption.
		/// </summary>
		public CryptoLicenseEx(ITrace tracer, string fullPath) : base(LicenseStorageMode.ToFile, fullPath, StringTable.Get(2525))
		{
			this.tracer = tracer;
			base.LicenseServiceURL = StringTable.Get(2687);
			base.ServiceParamEncryptionMode = ServiceParamEncryptionMode.None;
		}

		public override void InitWebRequest(HttpWebRequest req)
		{
			base.InitWebRequest(req);
			// 20000 ms, that is 20 seconds, for each license service request.
			req.Timeout = 20000;
		}

		/// <summary>
		/// Order matters here. An access failure throws LicenseRegAccessException before the
		/// disable check runs, and base.Status is reached only when access is granted and no
		/// Disabled bit is set for RecordID.
		/// </summary>
		public override LicenseStatus Status
		{
			get
			{
				if (!IsLicenseRecordAccessGranted())
				{
					throw new LicenseRegAccessException();
				}
				if (IsDisabledLicenseRecordPresent(RecordID))
				{
					throw new LicenseDisabledException();
				}
				return base.Status;
			}
		}

		/// <summary>
		/// Opens parentPath under HKEY_LOCAL_MACHINE with write access whatever writable says, then
		/// opens subKeyName. A missing subkey is created, so read-only callers such as
		/// IsDisabledLicenseRecordPresent can also create it. Returns null, after tracing, when the
		/// parent is absent.
		/// </summary>
		private RegistryKey OpenKey(string parentPath, string subKeyName, bool writable)
		{
			RegistryKey key = null;
			RegistryKey parent = Registry.LocalMachine.OpenSubKey(parentPath, true);
			if (parent == null)
			{
				Trace(StringTable.Get(1), parentPath);
			}
			else
			{
				key = parent.OpenSubKey(subKeyName, writable);
				if (key == null)
				{
					key = parent.CreateSubKey(subKeyName, RegistryKeyPermissionCheck.Default);
				}
			}
			if (key == null)
			{
				Trace(StringTable.Get(263), parentPath, subKeyName);
			}
			return key;
		}

		/// <summary>
		/// Removes the given bits from a decimal-string value and deletes the value once no bits
		/// remain. Example: stored "3" with Disabled (2) cleared writes "1"; stored "2" leaves 0,
		/// so the value is removed. A missing value stays missing, and zero flags throw.
		/// </summary>
		private void ClearFlags(RegistryKey key, string name, uint flags)
		{
			if (flags == 0u)
			{
				throw new ArgumentException(StringTable.Get(567));
			}
			uint value = 0u;
			object raw = key.GetValue(name, null);
			if (raw != null)
			{
				value = Convert.ToUInt32(raw) & ~flags;
			}
			if (value == 0u)
			{
				if (raw != null)
				{
					key.DeleteValue(name);
				}
			}
			else
			{
				key.SetValue(name, value.ToString(), RegistryValueKind.String);
			}
		}

		/// <summary>
		/// ORs the bits into the stored value, starting from 0 when it is absent, and writes the
		/// result back as a decimal string. Example: nothing plus Deactivated gives "1", then
		/// adding Disabled gives "3".
		/// </summary>
		private void SetFlags(RegistryKey key, string name, uint flags)
		{
			if (flags == 0u)
			{
				throw new ArgumentException(StringTable.Get(567));
			}
			uint value = flags;
			object raw = key.GetValue(name, null);
			if (raw != null)
			{
				value |= Convert.ToUInt32(raw);
			}
			key.SetValue(name, value.ToString(), RegistryValueKind.String);
		}

		/// <summary>
		/// Returns only the requested bits of the stored value, or 0 when the value is missing.
		/// </summary>
		private uint GetFlags(RegistryKey key, string name, uint flags)
		{
			uint result = 0u;
			object value = key.GetValue(name, null);
			if (value != null)
			{
				result = flags & Convert.ToUInt32(value);
			}
			return result;
		}

		/// <summary>
		/// Yields null instead of throwing when the base record GUID lookup fails.
		/// </summary>
		public string RecordID
		{
			get
			{
				try
				{
					return base.GetRecordGUID(StringTable.Get(614));
				}
				catch (Exception e)
				{
					Trace(StringTable.Get(635), e.Message);
				}
				return null;
			}
		}

		/// <summary>
		/// Returns false when the key cannot be opened or any registry call throws. Otherwise it
		/// adds the Disabled bit and leaves the Deactivated bit as it was.
		/// </summary>
		public bool CreateDisabledLicenseRecord(string recordID)
		{
			Trace(StringTable.Get(684), recordID);
			try
			{
				RegistryKey key = OpenKey(StringTable.Get(749), StringTable.Get(872), true);
				if (key != null)
				{
					SetFlags(key, recordID, (uint)RecordFlags.Disabled);
					return true;
				}
			}
			catch (Exception e)
			{
				Trace(StringTable.Get(891), e.Message);
			}
			return false;
		}

		/// <summary>
		/// Any failure is traced and reported as not present.
		/// </summary>
		public bool IsDisabledLicenseRecordPresent(string recordID)
		{
			bool present = false;
			try
			{
				RegistryKey key = OpenKey(StringTable.Get(749), StringTable.Get(872), false);
				if (key != null)
				{
					present = GetFlags(key, recordID, (uint)RecordFlags.Disabled) != 0u;
				}
			}
			catch (Exception e)
			{
				Trace(StringTable.Get(978), e.Message);
			}
			Trace(StringTable.Get(1071), recordID, present);
			return present;
		}

		public bool DeleteDisabledLicenseRecord(string recordID)
		{
			Trace(StringTable.Get(1160), recordID);
			try
			{
				RegistryKey key = OpenKey(StringTable.Get(749), StringTable.Get(872), true);
				if (key != null)
				{
					ClearFlags(key, recordID, (uint)RecordFlags.Disabled);
					return true;
				}
			}
			catch (Exception e)
			{
				Trace(StringTable.Get(1225), e.Message);
			}
			return false;
		}

		/// <summary>
		/// These three overrides mirror the disable-record methods but work on the Deactivated bit
		/// of the same registry value.
		/// </summary>
		public override bool CreateDeactivationRecord(string recordID)
		{
			Trace(StringTable.Get(1312), recordID);
			try
			{
				RegistryKey key = OpenKey(StringTable.Get(749), StringTable.Get(872), true);
				if (key != null)
				{
					SetFlags(key, recordID, (uint)RecordFlags.Deactivated);
					return true;
				}
			}
			catch (Exception e)
			{
				Trace(StringTable.Get(1371), e.Message);
			}
			return false;
		}

		public override bool IsDeactivationRecordPresent(string recordID)
		{
			bool present = false;
			try
			{
				RegistryKey key = OpenKey(StringTable.Get(749), StringTable.Get(872), false);
				if (key != null)
				{
					present = GetFlags(key, recordID, (uint)RecordFlags.Deactivated) != 0u;
				}
			}
			catch (Exception e)
			{
				Trace(StringTable.Get(1452), e.Message);
			}
			Trace(StringTable.Get(1539), recordID, present);
			return present;
		}

		public override bool DeleteDeactivationRecord(string recordID)
		{
			Trace(StringTable.Get(1622), recordID);
			try
			{
				RegistryKey key = OpenKey(StringTable.Get(749), StringTable.Get(872), true);
				if (key != null)
				{
					ClearFlags(key, recordID, (uint)RecordFlags.Deactivated);
					return true;
				}
			}
			catch (Exception e)
			{
				Trace(StringTable.Get(1681), e.Message);
			}
			return false;
		}

		/// <summary>
		/// Probes write access by opening both subkeys and reading from each. It returns false only
		/// when a key cannot be opened. Any exception is wrapped in LicenseRegAccessException, with
		/// one message for security errors and another for the rest.
		/// </summary>
		public bool IsLicenseRecordAccessGranted()
		{
			bool granted = false;
			try
			{
				RegistryKey key = OpenKey(StringTable.Get(749), StringTable.Get(1762), true);
				if (key != null)
				{
					key.GetValue(null, null);
					key = OpenKey(StringTable.Get(749), StringTable.Get(872), true);
					if (key != null)
					{
						key.GetValue(RecordID, null);
						granted = true;
					}
				}
			}
			catch (SecurityException e)
			{
				Trace(StringTable.Get(1791), e.Message);
				throw new LicenseRegAccessException(StringTable.Get(1880), e);
			}
			catch (Exception e)
			{
				Trace(StringTable.Get(1791), e.Message);
				throw new LicenseRegAccessException(StringTable.Get(1921), e);
			}
			Trace(StringTable.Get(1956), granted);
			return granted;
		}

		/// <summary>
		/// A null payload is replaced by the machine name encrypted with AESEncryptionHelper, so
		/// LoadEvaluationInfo can recognise it later and hand back null. Errors are traced and
		/// swallowed.
		/// </summary>
		protected override void SaveEvaluationInfo(byte[] info)
		{
			try
			{
				RegistryKey key = OpenKey(StringTable.Get(749), StringTable.Get(1762), true);
				if (key != null)
				{
					if (info == null)
					{
						Trace(StringTable.Get(2035));
						info = AESEncryptionHelper.EncryptStringToBytearray(Environment.MachineName);
					}
					key.SetValue(null, info, RegistryValueKind.Binary);
				}
			}
			catch (SecurityException e)
			{
				Trace(StringTable.Get(2160), e.Message);
			}
			catch (Exception e)
			{
				Trace(StringTable.Get(2160), e.Message);
			}
		}

		/// <summary>
		/// Returns a one-byte zero array when the default value is absent or not binary. It returns
		/// null for the machine-name marker, when the key can't be opened, or when a call throws
		/// before a value is read. Otherwise it returns the stored bytes.
		/// </summary>
		protected override byte[] LoadEvaluationInfo()
		{
			byte[] info = null;
			try
			{
				RegistryKey key = OpenKey(StringTable.Get(749), StringTable.Get(1762), false);
				if (key != null)
				{
					info = key.GetValue(null, null) as byte[];
					if (info == null)
					{
						info = new byte[1];
					}
					else if (IsMachineMarker(info))
					{
						info = null;
					}
				}
			}
			catch (SecurityException e)
			{
				Trace(StringTable.Get(2229), e.Message);
			}
			catch (Exception e)
			{
				Trace(StringTable.Get(2229), e.Message);
			}
			return info;
		}

		/// <summary>
		/// A value that fails to decrypt is treated as not being the marker.
		/// </summary>
		private bool IsMachineMarker(byte[] info)
		{
			bool isMarker = false;
			try
			{
				string decrypted = AESEncryptionHelper.DecryptStringFromBytearray(info);
				isMarker = string.Equals(decrypted, Environment.MachineName);
			}
			catch (Exception)
			{
				Trace(StringTable.Get(2298));
			}
			return isMarker;
		}

		/// <summary>
		/// Hides the base bool method rather than overriding it, so only calls through a
		/// CryptoLicenseEx reference get the three-way result. When the base reports an exception
		/// for LicenseStatus.NotValidated, the answer becomes Unknown.
		/// </summary>
		public new LicenseServerResponseTristate IsLicenseDisabledInService()
		{
			LicenseServerResponseTristate result = base.IsLicenseDisabledInService() ? LicenseServerResponseTristate.True : LicenseServerResponseTristate.False;
			Exception error = base.GetStatusException(LicenseStatus.NotValidated);
			if (error != null)
			{
				Trace(StringTable.Get(2389), error.Message);
				result = LicenseServerResponseTristate.Unknown;
			}
			return result;
		}

		/// <summary>
		/// Uses the same Unknown rule as IsLicenseDisabledInService.
		/// </summary>
		public new LicenseServerResponseTristate IsCurrentMachineActivated()
		{
			LicenseServerResponseTristate result = base.IsCurrentMachineActivated() ? LicenseServerResponseTristate.True : LicenseServerResponseTristate.False;
			Exception error = base.GetStatusException(LicenseStatus.NotValidated);
			if (error != null)
			{
				Trace(StringTable.Get(2389), error.Message);
				result = LicenseServerResponseTristate.Unknown;
			}
			return result;
		}

		/// <summary>
		/// Calls are compiled in only because DEBUGOUT is defined at the top of this file. Removing
		/// that define drops every Trace call, including the evaluation of its arguments.
		/// </summary>
		[Conditional("DEBUGOUT")]
		private void Trace(string format, params object[] args)
		{
			this.tracer.Writeline(StringTable.Get(2502) + format, args);
		}
		private ITrace tracer;

		/// <summary>
		/// Bits within the one registry value per record ID; both can be set at once, giving a
		/// value of 3.
		/// </summary>
		[Flags]
		private enum RecordFlags : uint
		{
			Deactivated = 1u,
			Disabled = 2u
		}
	}
}
