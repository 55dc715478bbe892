/*
 * Binds a license to the machine name plus a user e-mail. GetLocalMachineCode packs both into the
 * machine code, and Load, Status and IsMachineCodeValid unpack the license's machine code into
 * HardwareID and UserEMail. The validity check compares only the machine-name half.
 */
using System;
using System.Text;
using LogicNP.CryptoLicensing;
using Fendavel.CommonUtils;

namespace LicenseManager
{
	internal sealed class UserBoundLicense : CryptoLicenseEx
	{
		public UserBoundLicense(ITrace tracer, string fullPath) : base(tracer, fullPath)
		{
		}

		public string UserEMail { get; set; }

		public string HardwareID { get; private set; }

		private string ToBase64(string text)
		{
			return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
		}

		private string FromBase64(string encoded)
		{
			return Encoding.UTF8.GetString(Convert.FromBase64String(encoded));
		}

		/// <summary>
		/// UserEMail must be set first, because a null value makes Encoding.GetBytes throw.
		/// </summary>
		private byte[] BuildMachineCode()
		{
			string code = ToBase64(Environment.MachineName) + StringTable.Get(2780) + ToBase64(UserEMail);
			return Encoding.UTF8.GetBytes(code);
		}

		/// <summary>
		/// Both properties are reset first, so malformed input leaves them null rather than stale.
		/// Base64 output never contains '#', so the text must hold exactly one '#', and only the
		/// separator can supply it.
		/// </summary>
		private void ParseMachineCode(byte[] machineCode)
		{
			HardwareID = null;
			UserEMail = null;
			if (machineCode == null)
			{
				return;
			}
			string text;
			try
			{
				text = Encoding.UTF8.GetString(machineCode);
			}
			catch (SystemException)
			{
				return;
			}
			if (string.IsNullOrEmpty(text))
			{
				return;
			}
			string[] parts = text.Split(new char[] { '#' });
			if (parts.Length != 2)
			{
				return;
			}
			try
			{
				HardwareID = FromBase64(parts[0]);
				UserEMail = FromBase64(parts[1]);
			}
			catch (Exception)
			{
				HardwareID = null;
				UserEMail = null;
			}
		}

		public override byte[] GetLocalMachineCode()
		{
			return BuildMachineCode();
		}

		public override bool IsMachineCodeValid()
		{
			ParseMachineCode(base.MachineCode);
			return string.Equals(HardwareID, Environment.MachineName);
		}

		public override bool Load()
		{
			bool loaded = base.Load();
			ParseMachineCode(base.MachineCode);
			return loaded;
		}

		/// <summary>
		/// base.Status runs its registry checks first and may throw before the machine code is
		/// parsed.
		/// </summary>
		public override LicenseStatus Status
		{
			get
			{
				LicenseStatus status = base.Status;
				ParseMachineCode(base.MachineCode);
				return status;
			}
		}
	}
}
