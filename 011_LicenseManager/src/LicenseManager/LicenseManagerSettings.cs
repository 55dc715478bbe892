/*
 * Keeps licence-manager settings in a string-keyed dictionary that is read from an encrypted file
 * when an instance is built and written back when it is disposed. Typed properties read through
 * Get with a per-key default and write through Set. Each key equals its property name, so
 * PropertyChanged reports the property that changed. The dictionary field is static, so all
 * instances share one table, and each new instance replaces it with a fresh load.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Fendavel.CommonUtils;

namespace LicenseManager
{
	internal sealed class LicenseManagerSettings : ILicenseManagerSettings, INotifyPropertyChanged, IDisposable
	{
		private ITraceFactory m_traceFactory;
		private ITrace m_trace;

		private const string defaultPersistenceFilename = "lmsettings.bin";
		/// <summary>
		/// The same key array goes to both DeSerialize and Serialize, so a load decodes what an
		/// earlier Dispose wrote.
		/// </summary>
		private readonly byte[] persistenceXorKey = { 0, 0, 0, 0, 0, 0, 0, 0 };
		private static Dictionary<string, object> m_upValues;
		private Interfaces.IEncryptedPersistence m_persistence;

		private const EvaluationBuyHintThresholdMode defaultEvaluationBuyHintThreshold = EvaluationBuyHintThresholdMode.half;
		private const uint defaultRecheckLocalDate = 1;
		private const uint defaultRecheckServerDate = 7;
		private const uint defaultEvaluationKeepAliveIntervalInMinutes = 2;
		private const uint defaultValidationKeepAliveIntervalInMinutes = 2;
		private const uint defaultReleaseYear = 29;
		private const uint defaultReleaseMonth = 6;
		private const uint defaultReleaseDay = 60;
		private const uint defaultEvaluationKeepAliveIntervalMinimumInMinutes = 2;
		private const uint defaultEvaluationKeepAliveIntervalMaximumInMinutes = 10;

		public LicenseManagerSettings(ITraceFactory traceFactory, Interfaces.IEncryptedPersistence m_encryptedPersistence)
		{
			m_traceFactory = traceFactory;
			m_trace = traceFactory.GetDebugTracer();
			m_persistence = m_encryptedPersistence;
			InitReadValues();
		}

		/// <summary>
		/// Any failure to load is traced and leaves an empty dictionary, for example when the file
		/// is missing or unreadable. Every getter then returns its default.
		/// </summary>
		private void InitReadValues()
		{
			try
			{
				m_upValues = m_persistence.DeSerialize<Dictionary<string, object>>(defaultPersistenceFilename, persistenceXorKey);
			}
			catch (Exception ex)
			{
				m_trace.TraceException(ex);
				m_upValues = new Dictionary<string, object>();
			}
		}

		/// <summary>
		/// Values set since construction reach the file only here. A write failure is traced rather
		/// than thrown.
		/// </summary>
		public void Dispose()
		{
			try
			{
				m_persistence.Serialize(defaultPersistenceFilename, m_upValues, persistenceXorKey);
			}
			catch (Exception ex)
			{
				m_trace.TraceException(ex);
			}
		}

		/// <summary>
		/// Unboxes the stored object with a direct cast, so T must match the stored type exactly.
		/// EvaluationBuyHintThreshold is kept as uint and read as uint before the enum cast;
		/// reading it as int would throw InvalidCastException.
		/// </summary>
		public T Get<T>(string key, T defaultValue)
		{
			if (m_upValues.ContainsKey(key))
				return (T)m_upValues[key];

			return defaultValue;
		}
		/// <summary>
		/// Raises PropertyChanged only for a new key or for a value that differs by Equals; an
		/// equal value is still written back. The TimeSpan and DateTime setters bind to this
		/// overload.
		/// </summary>
		public void Set<T>(string key, T newValue) where T : IEquatable<T>
		{
			bool upDatedValue = false;

			if (m_upValues.ContainsKey(key))
			{
				if (!((T)m_upValues[key]).Equals(newValue))
					upDatedValue = true;
				m_upValues[key] = newValue;
			}
			else
			{
				upDatedValue = true;
				m_upValues.Add(key, newValue);
			}

			if (upDatedValue)
				RaisePropertyChanged(key);
		}

		/// <summary>
		/// uint arguments bind here rather than to the generic overload, because C# prefers the
		/// non-generic exact match. The stored object is unboxed as uint, so a key first stored as
		/// another type throws on comparison.
		/// </summary>
		public void Set(string key, uint newValue)
		{
			bool upDatedValue = false;

			if (m_upValues.ContainsKey(key))
			{
				if ((uint)m_upValues[key] != newValue)
					upDatedValue = true;
				m_upValues[key] = newValue;
			}
			else
			{
				upDatedValue = true;
				m_upValues.Add(key, newValue);
			}

			if (upDatedValue)
				RaisePropertyChanged(key);
		}

		public EvaluationBuyHintThresholdMode EvaluationBuyHintThreshold
		{
			// The enum is stored as its uint value, so it goes through the uint Set overload. The
			// default half is converted the same way before lookup.
			get { return (EvaluationBuyHintThresholdMode)Get("EvaluationBuyHintThreshold", (uint)defaultEvaluationBuyHintThreshold); }
			set { Set("EvaluationBuyHintThreshold", (uint)value); }
		}

		public TimeSpan EvaluationKeepAliveInterval
		{
			get { return Get("EvaluationKeepAliveInterval", TimeSpan.FromMinutes(defaultEvaluationKeepAliveIntervalInMinutes)); }
			set { Set("EvaluationKeepAliveInterval", value); }
		}

		public TimeSpan ValidationKeepAliveInterval
		{
			get { return Get("ValidationKeepAliveInterval", TimeSpan.FromMinutes(defaultValidationKeepAliveIntervalInMinutes)); }
			set { Set("ValidationKeepAliveInterval", value); }
		}

		/// <summary>
		/// The read-only values below have no setter here and come only from the persisted file.
		/// Otherwise they fall back to their defaults, most of which are 0.
		/// </summary>
		public uint ActivationMinTimeSec
		{
			get { return Get("ActivationMinTimeSec", 0u); }
		}

		public uint DeactivationMinTimeSec
		{
			get { return Get("DeactivationMinTimeSec", 0u); }
		}

		public DateTime RecheckServerDate
		{
			// A key never stored reads as DateTime.MinValue.
			get { return Get("RecheckServerDate", DateTime.MinValue); }
			set { Set("RecheckServerDate", value); }
		}

		public DateTime RecheckLocalDate
		{
			get { return Get("RecheckLocalDate", DateTime.MinValue); }
			set { Set("RecheckLocalDate", value); }
		}

		public uint RecheckServerDays
		{
			get { return Get("RecheckServerDays", defaultRecheckServerDate); }
		}

		public uint RecheckLocalDays
		{
			get { return Get("RecheckLocalDays", defaultRecheckLocalDate); }
		}

		public uint LicenseNeedsRecheckDays
		{
			get { return Get("LicenseNeedsRecheckDays", 0u); }
		}

		public uint ServerValidateExcRetryTimeMin
		{
			get { return Get("ServerValidateExcRetryTimeMin", 0u); }
		}

		public uint MaxServerValidateExcRetries
		{
			get { return Get("MaxServerValidateExcRetries", 0u); }
		}

		public event PropertyChangedEventHandler PropertyChanged;
		void RaisePropertyChanged(string key)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(key));
		}
	}
}
