// Stand-in for the outside licence library LogicNP.CryptoLicensing, which can't be had here.
// A plain stand-in written from the calls 011_LicenseManager makes; it is not that library.
// It validates nothing and makes no key: it can't read or verify licence codes, so every code
// reads as not valid. Every code counts as an evaluation that was never activated: its status is
// NotActivated while usage days remain and UsageDaysExceeded after. The usage days come from the
// evaluation info it stores through LoadEvaluationInfo/SaveEvaluationInfo. The licence service
// always refuses: no request is sent and every service call reports an error.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace LogicNP.CryptoLicensing
{
	public enum LicenseStorageMode
	{
		ToFile
	}

	public enum ServiceParamEncryptionMode
	{
		None
	}

	[Flags]
	public enum LicenseStatus
	{
		Valid = 0,
		NotValidated = 0x1,
		UsageDaysExceeded = 0x80,
		NotActivated = 0x1000
	}

	public class CryptoLicense : IDisposable
	{
		/// <summary>
		/// Usage days given to a new evaluation. The program's evaluation code is a placeholder the
		/// stand-in can't read, so it takes the 30 days the program's own developer doubles use.
		/// </summary>
		private const int m_evaluationUsageDays = 30;
		private const int m_evaluationInfoMagic = 0x4C415645;

		private readonly LicenseStorageMode m_storageMode;
		private readonly string m_storagePath;
		private readonly string m_validationKey;
		private readonly HashSet<string> m_deactivationRecords = new HashSet<string>();
		private LicenseStatus? m_status;
		private Exception m_serviceException;
		private DateTime m_firstUse;
		private int m_maxUsageDays;
		private List<int> m_usedDays = new List<int>();

		public CryptoLicense(LicenseStorageMode storageMode, string storagePath, string validationKey)
		{
			m_storageMode = storageMode;
			m_storagePath = storagePath;
			m_validationKey = validationKey;
		}

		public string LicenseServiceURL { get; set; }

		public ServiceParamEncryptionMode ServiceParamEncryptionMode { get; set; }

		/// <summary>
		/// Setting another code drops the cached status.
		/// </summary>
		public string LicenseCode
		{
			get { return m_licenseCode; }
			set
			{
				m_licenseCode = value;
				m_status = null;
			}
		}
		private string m_licenseCode;

		/// <summary>
		/// The machine code a licence carries. No code can be read here, so there is none.
		/// </summary>
		public byte[] MachineCode
		{
			get { return null; }
		}

		/// <summary>
		/// Worked out once and kept until ResetStatus or a new LicenseCode. Each evaluation records
		/// today as a usage day in the stored evaluation info.
		/// </summary>
		public virtual LicenseStatus Status
		{
			get
			{
				if (m_status == null)
				{
					m_status = EvaluateStatus();
				}
				return m_status.Value;
			}
		}

		private LicenseStatus EvaluateStatus()
		{
			if (string.IsNullOrEmpty(m_licenseCode))
			{
				return LicenseStatus.NotValidated;
			}
			ReadEvaluationInfo();
			int today = (DateTime.Today - m_firstUse).Days;
			if (!m_usedDays.Contains(today))
			{
				m_usedDays.Add(today);
				WriteEvaluationInfo();
			}
			return CurrentUsageDays >= m_maxUsageDays ? LicenseStatus.UsageDaysExceeded : LicenseStatus.NotActivated;
		}

		public void ResetStatus()
		{
			m_status = null;
		}

		public bool IsEvaluationLicense()
		{
			return !string.IsNullOrEmpty(m_licenseCode);
		}

		public bool HasMaxActivations
		{
			get { return false; }
		}

		public bool HasMaxUsageDays
		{
			get { return IsEvaluationLicense(); }
		}

		public int MaxUsageDays
		{
			get
			{
				ReadEvaluationInfo();
				return m_maxUsageDays;
			}
		}

		/// <summary>
		/// Whole days since the first use, 0 on the first day.
		/// </summary>
		public int CurrentUsageDays
		{
			get
			{
				ReadEvaluationInfo();
				return (DateTime.Today - m_firstUse).Days;
			}
		}

		public bool HasMaxUniqueUsageDays
		{
			get { return false; }
		}

		public int MaxUniqueUsageDays
		{
			get { return 0; }
		}

		/// <summary>
		/// The number of different days on which the status was read.
		/// </summary>
		public int CurrentUniqueUsageDays
		{
			get
			{
				ReadEvaluationInfo();
				return m_usedDays.Count;
			}
		}

		/// <summary>
		/// Layout: marker, first-use date, usage-day limit, count, then the used days counted from
		/// the first use. Anything shorter or unreadable starts a new evaluation today.
		/// </summary>
		private void ReadEvaluationInfo()
		{
			byte[] info = LoadEvaluationInfo();
			m_usedDays = new List<int>();
			try
			{
				if (info != null && info.Length > 4)
				{
					using (BinaryReader reader = new BinaryReader(new MemoryStream(info)))
					{
						if (reader.ReadInt32() == m_evaluationInfoMagic)
						{
							m_firstUse = new DateTime(reader.ReadInt64());
							m_maxUsageDays = reader.ReadInt32();
							int count = reader.ReadInt32();
							for (int i = 0; i < count; i++)
							{
								m_usedDays.Add(reader.ReadInt32());
							}
							return;
						}
					}
				}
			}
			catch (EndOfStreamException)
			{
				m_usedDays = new List<int>();
			}
			m_firstUse = DateTime.Today;
			m_maxUsageDays = m_evaluationUsageDays;
			WriteEvaluationInfo();
		}

		private void WriteEvaluationInfo()
		{
			MemoryStream stream = new MemoryStream();
			using (BinaryWriter writer = new BinaryWriter(stream))
			{
				writer.Write(m_evaluationInfoMagic);
				writer.Write(m_firstUse.Ticks);
				writer.Write(m_maxUsageDays);
				writer.Write(m_usedDays.Count);
				foreach (int day in m_usedDays)
				{
					writer.Write(day);
				}
			}
			SaveEvaluationInfo(stream.ToArray());
		}

		/// <summary>
		/// Kept in a file beside the licence file unless a derived class stores it elsewhere.
		/// </summary>
		protected virtual void SaveEvaluationInfo(byte[] info)
		{
			File.WriteAllBytes(m_storagePath + ".eval", info ?? new byte[0]);
		}

		protected virtual byte[] LoadEvaluationInfo()
		{
			string path = m_storagePath + ".eval";
			return File.Exists(path) ? File.ReadAllBytes(path) : null;
		}

		/// <summary>
		/// Reads the licence code from the storage file; false when there is none.
		/// </summary>
		public virtual bool Load()
		{
			if (m_storageMode != LicenseStorageMode.ToFile || !File.Exists(m_storagePath))
			{
				return false;
			}
			LicenseCode = File.ReadAllText(m_storagePath);
			return !string.IsNullOrEmpty(LicenseCode);
		}

		public bool Save()
		{
			try
			{
				File.WriteAllText(m_storagePath, m_licenseCode ?? string.Empty);
				return true;
			}
			catch (IOException)
			{
				return false;
			}
		}

		public bool Remove()
		{
			if (!File.Exists(m_storagePath))
			{
				return false;
			}
			File.Delete(m_storagePath);
			return true;
		}

		public virtual byte[] GetLocalMachineCode()
		{
			return Encoding.UTF8.GetBytes(Environment.MachineName);
		}

		public virtual bool IsMachineCodeValid()
		{
			byte[] code = MachineCode;
			return code != null && Convert.ToBase64String(code) == Convert.ToBase64String(GetLocalMachineCode());
		}

		/// <summary>
		/// A GUID that stays the same for the same name and storage file.
		/// </summary>
		public string GetRecordGUID(string name)
		{
			using (MD5 md5 = MD5.Create())
			{
				byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(name + "|" + m_storagePath + "|" + m_validationKey));
				return new Guid(hash).ToString("B");
			}
		}

		public virtual bool CreateDeactivationRecord(string recordID)
		{
			return m_deactivationRecords.Add(recordID);
		}

		public virtual bool IsDeactivationRecordPresent(string recordID)
		{
			return m_deactivationRecords.Contains(recordID);
		}

		public virtual bool DeleteDeactivationRecord(string recordID)
		{
			return m_deactivationRecords.Remove(recordID);
		}

		/// <summary>
		/// The last service error for NotValidated; null for other flags or when no call failed.
		/// </summary>
		public Exception GetStatusException(LicenseStatus status)
		{
			return status == LicenseStatus.NotValidated ? m_serviceException : null;
		}

		/// <summary>
		/// Called before each service request. No request is sent here.
		/// </summary>
		public virtual void InitWebRequest(HttpWebRequest req)
		{
		}

		private Exception Refuse()
		{
			m_serviceException = new WebException("The licence service refused the request (" + LicenseServiceURL + ").", WebExceptionStatus.ConnectFailure);
			return m_serviceException;
		}

		public Exception PingLicenseService()
		{
			return Refuse();
		}

		public bool IsLicenseDisabledInService()
		{
			Refuse();
			return false;
		}

		public bool IsCurrentMachineActivated()
		{
			Refuse();
			return false;
		}

		/// <summary>
		/// The service refuses, so no deactivation code comes back.
		/// </summary>
		public string Deactivate()
		{
			Refuse();
			return null;
		}

		public void Dispose()
		{
			m_status = null;
		}
	}
}
