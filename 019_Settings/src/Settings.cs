using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Windows.Media;
using System.Globalization;
using System.Text;
using Fendavel.CommonUtils;
using Interfaces;
using LogicNP.CryptoLicensing;
using A;

namespace Settings
{
	/// <summary>
	/// Holds user preferences in one key/value dictionary. It is loaded from the settings file when
	/// an instance is built and written back only in Dispose.
	/// </summary>
	public sealed class Settings : ISettings, 
		INotifyPropertyChanged,
		IDisposable
	{
		#region FilePath
		private const string settingsFilePath = "settings.bin";
		#endregion

		#region data storage
		/// <summary>
		/// This is static, so all instances share it. Building another Settings reloads it and
		/// replaces what every instance sees.
		/// </summary>
		private static Dictionary<string, object> data;
		// we have to use PropertyChanged because we can't do stuff lik e
		// onChanged
		private readonly ITraceFactory m_tFactory;
		private readonly ITrace m_tDbgTracer;
		private readonly IPersistence m_Persistence;
		private readonly IUtilities m_utils;
		private readonly AppBaseData m_appBaseData;
		private PropertyChangedEventHandler _propertyChanged;

		/// <summary>
		/// Add and remove swap the handler without a lock. Delegate.Combine and Remove build a new
		/// delegate, and CompareExchange stores it only if no other thread changed the field since
		/// it was read. Otherwise the loop retries with the newer handler.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				PropertyChangedEventHandler handler = _propertyChanged;
				PropertyChangedEventHandler newHandler, oldHandler;
				do
				{
					oldHandler = handler;
					newHandler = (PropertyChangedEventHandler)Delegate.Combine(oldHandler, value);
					handler = Interlocked.CompareExchange(ref _propertyChanged, newHandler, oldHandler);
				} while (!object.ReferenceEquals(handler, oldHandler));
			}
			remove
			{
				PropertyChangedEventHandler handler = _propertyChanged;
				PropertyChangedEventHandler newHandler, oldHandler;
				do
				{
					oldHandler = handler;
					newHandler = (PropertyChangedEventHandler)Delegate.Remove(oldHandler, value);
					handler = Interlocked.CompareExchange(ref _propertyChanged, newHandler, oldHandler);
				} while (!object.ReferenceEquals(handler, oldHandler));
			}
		}

		/// <summary>
		/// Listeners receive the storage key as the property name. SetValue passes the key string,
		/// not the C# property name.
		/// </summary>
		private void RaisePropertyChanged(String propertyName)
		{
			PropertyChangedEventHandler handler = _propertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}
		#endregion

		// context
		private bool _isDebugModeEnabled;
		private bool _AllowManipulateLicense;
		private bool _WasProgrammAutostarted;
		private bool _PowermodeRestarted;
		private bool _ExceptRestarted;
		private const string powermodeRestartArgument = "-doublestart";
		private readonly RedirectWebUri m_redirectWebUri = new RedirectWebUri();
		private TimeSpan _TR64ExtendedInfoRefreshInterval = TimeSpan.FromMinutes(5);

		public Settings( ITraceFactory tFactory,
                        IPersistence persistence,
                        IUtilities utils)
		{
            m_utils = utils;
			m_tFactory = tFactory;
			m_tDbgTracer = tFactory.GetDebugTracer();
			m_Persistence = persistence;
			// storage loading
			LoadToStorage();
			m_appBaseData = new AppBaseData(m_tDbgTracer, m_utils);
		}

		/// <summary>
		/// Any failure to read the file, such as a missing or unreadable file, is traced and
		/// replaced by an empty dictionary. Every getter then returns its default.
		/// </summary>
		private void LoadToStorage()
		{
			try
			{
				data = m_Persistence.DeSerialize<Dictionary<string, object>>(settingsFilePath);
			}
			catch (Exception ex)
			{
				m_tDbgTracer.TraceException(ex);
				data = new Dictionary<string, object>();
			}
			// here we check some first-start configuration stuff
			AppInitStateModel startupConfigurationHandler = new 
				AppInitStateModel(m_tDbgTracer, m_utils);

			// If the installer's state file marks a first start, the signal is reset so that only
			// this start counts as the first. This check runs after the dictionary is filled.
			if (startupConfigurationHandler.IsInitialSignalSet())
			{
				IsFirstStart = true;
				startupConfigurationHandler.ResetInitialSignal();
				return;
			}
		}
		
		/// <summary>
		/// This is the only place settings are persisted. A failed write is only traced, and
		/// changes made since loading are then lost.
		/// </summary>
		public void Dispose()
		{
			try
			{
				m_Persistence.Serialize(settingsFilePath, data);
			}
			catch (Exception ex)
			{
				m_tDbgTracer.TraceException(ex);
			}
		}


		/// <summary>
		/// The stored object is unboxed as T, which needs the exact stored type. A key that once
		/// held another type throws InvalidCastException. Changing a property's type therefore
		/// breaks files written before the change.
		/// </summary>
		public T GetValue<T>(string name, T initValue)
		{
			if (data.ContainsKey(name))
			{
				return (T)data[name];
			}
			return initValue;
		}
		
		/// <summary>
		/// Adds or overwrites, then always raises PropertyChanged, even when the value is
		/// unchanged.
		/// </summary>
		public void SetValue<T>(string name, T newValue)
		{
			if (data.ContainsKey(name))
			{
				data[name] = newValue;
			}
			else
			{
				data.Add(name, newValue);
			}
			RaisePropertyChanged(name);
		}
        public Boolean ShowOnlyDetectedNWDinNWDList	
        {
			get
			{
				return GetValue<Boolean>(
					MM.A(1826), 
					true);
			}
			set
			{
				SetValue<Boolean> (
					MM.A(1826), 
					value);
            }
        }

        public Boolean ShowPinnedItemsWhenDetectedOnly
		{
			get
			{
				return GetValue<Boolean>(
					MM.A(1883),
					false);
			}
			set
			{
				SetValue<Boolean> (
					MM.A(1883),
					value);
            }
        }

        public Boolean AutoHideToolbar
		{
			get
			{
				return GetValue<Boolean>(
					MM.A(1946),
					false);
			}
			set
			{
				SetValue<Boolean> (
					MM.A(1946),
					value);
            }
        }

        public ToolBarPosition ToolbarDockingPosition
		{
			get
			{
				return GetValue<ToolBarPosition>(
					MM.A(1977),
					ToolBarPosition.Right);
			}
			set
			{
				SetValue<ToolBarPosition> (
					MM.A(1977),
					value);
				// A second notification goes out under another key, so bindings that depend on the
				// docking side also refresh.
				RaisePropertyChanged(MM.A(2022));
            }
        }

		/// <summary>
		/// Each scale change moves by 0.1. A change is allowed only while the current value lies
		/// strictly inside the bound in that direction. The bounds gate the step; the new value
		/// itself is not clamped.
		/// </summary>
		private const double m_scaleFactorMin = 1.05;
		private const double m_scaleFactorMax = 1.45;
		private const double m_scaleStep 	  = 0.1;
		public double ScaleFactor
		{
			get
			{
				return GetValue<double>(
					MM.A(2053),
					1.10f);
			}
			set
			{
				SetValue<double> (
					MM.A(2053),
					value);
			}
		}

		public Boolean CanScaleBeIncreased()
		{
			return (ScaleFactor < m_scaleFactorMax);
		}

		public Boolean CanScaleBeDecreased()
		{
			return (ScaleFactor > m_scaleFactorMin);
		}

		public void DescreaseScaleFactor ()
		{
			if (CanScaleBeDecreased ())
				ScaleFactor = ScaleFactor - m_scaleStep;
		}

		public void IncreaseScaleFactor ()
		{
			if (CanScaleBeIncreased ())
				ScaleFactor = ScaleFactor + m_scaleStep;
		}

		public Byte DebugBackgroundAlpha
		{
			get
			{
				return GetValue<Byte>(
					MM.A(2076),
					0);
			}
			set
			{
				SetValue<Byte> (
					MM.A(2076),
					value);
            }
        }

		public Boolean IsMouseOverDisabled
		{
			get
			{
				return GetValue<Boolean>(
					MM.A(2117),
					false);
			}
			set
			{
				SetValue<Boolean> (
					MM.A(2117),
					value);
			}
		}

		/// <summary>
		/// The colour is stored as the string from Color.ToString, read back as "#AARRGGBB".
		/// Characters 1–2, 3–4, 5–6 and 7–8 are the alpha, red, green and blue hex bytes. For
		/// example, "#66000000" gives A=0x66 and R=G=B=0. A stored value shorter than 9 characters
		/// makes Substring throw, and a non-hex pair makes Byte.Parse throw.
		/// </summary>
		public Color DropShadowEffectColor
		{
			get
			{
				string dataCache = GetValue<string>(
					MM.A(2156),
					MM.A(2199));
				Byte A = Byte.Parse(dataCache.Substring(1, 2), NumberStyles.HexNumber);
				Byte R = Byte.Parse(dataCache.Substring(3, 2), NumberStyles.HexNumber);
				Byte G = Byte.Parse(dataCache.Substring(5, 2), NumberStyles.HexNumber);
				Byte B = Byte.Parse(dataCache.Substring(7, 2), NumberStyles.HexNumber);
				return Color.FromArgb(A, R, G, B);
			}
			set
			{
				SetValue<string> (
					MM.A(2156),
					value.ToString());
            }
        }

        public Double DropShadowEffectColorOpacity
		{
			get
			{
				return GetValue<Double>(
					MM.A(2218),
					0.4);
			}
			set
			{
				SetValue<Double> (
					MM.A(2218),
					value);
            }
        }
        
		public Double DropShadowEffectColorRadius
		{
			get
			{
				return GetValue<Double>(
					MM.A(2275),
					10.0);
			}
			set
			{
				SetValue<Double> (
					MM.A(2275),
					value);
            }
        }

        public Boolean IsAutoStartEnabled
		{
			get
			{
				return GetValue<Boolean>(
					MM.A(2330),
					true);
			}
			set
			{
				SetValue<Boolean> (
					MM.A(2330),
					value);
			}
        }

		public Boolean ToggleCloseWindows
		{
			get
			{
				return GetValue<Boolean>(
					MM.A(2367),
					false);
			}
			set
			{
				SetValue<Boolean> (
					MM.A(2367),
					value);
			}
		}

        /// <summary>
        /// These minimum list sizes are fixed values. They are not stored and have no setter.
        /// </summary>
        public Int32 DefaultMinVisibleItemsInList
		{
			get
			{
				return 5;
			}
        }

        public Int32 NMCommandsMinVisibleItemsInList
		{
			get
			{
				return 10;
			}
        }
        
        public Int32 HardDriveMinVisibleItemsInList
		{
			get
			{
				return 2;
			}
        }

        public Int32 DriveMinVisibleItemsInList
		{
			get
			{
				return 3;
			}
        }

        public Int32 NWDMinVisibleItemsInList
		{
			get
			{
				return 8;
			}
        }

        public Int32 NWDShareMinVisibleItemsInList
		{
			get
			{
				return 5;
			}
        }

		/// <summary>
		/// True only for Left. Assigning false always docks Right, whatever the previous side was.
		/// Together with the ToolbarDockingPosition setter, the docking notification is raised
		/// twice.
		/// </summary>
		public Boolean ToolbarDockLeft 
		{
			get
			{
				if (ToolbarDockingPosition == ToolBarPosition.Left)
					return true;
				return false;
			}
			set
			{
				if (value == true)
					ToolbarDockingPosition = ToolBarPosition.Left;
				else
					ToolbarDockingPosition = ToolBarPosition.Right;
				RaisePropertyChanged(MM.A(2022));
			}
		}

		/// <summary>
		/// This and the next two flags are per-run state only. They are never saved and raise no
		/// PropertyChanged.
		/// </summary>
		public Boolean IsDebugModeEnabled
		{
			get
			{
				return _isDebugModeEnabled;
			}
			set
			{
				_isDebugModeEnabled = value;
			}
		}
		
		public Boolean AllowManipulateLicense
		{
			get
			{
				return _AllowManipulateLicense;
			}
			set
			{
				_AllowManipulateLicense = value;
			}
		}

		public Boolean WasProgrammAutostarted
		{
			get
			{
				return _WasProgrammAutostarted;
			}
			set
			{
				_WasProgrammAutostarted = value;
			}
		}
		
		/// <summary>
		/// when true some startup configuring is done
		/// the reason for this is the possibility
		/// to initialise the config with argument strings
		/// when installing the program by installshield
		/// setup creator don't want any file in his
		/// files-to-setup-list rather than the *.exe and dll files
		/// </summary>
		public Boolean IsFirstStart
		{
			// Set only while loading, when the first-start arguments are found.
			get;
			private set;
		}

		public IAppBaseData AppBaseData
		{
			get
			{
				return m_appBaseData;
			}
		}

		/// <summary>
		/// Per-run value with a 5-minute default. It is not stored and raises no notification.
		/// </summary>
		public TimeSpan TR64ExtendedInfoRefreshInterval
		{
			get
			{
				return _TR64ExtendedInfoRefreshInterval;
			}
			set
			{
				_TR64ExtendedInfoRefreshInterval = value;
			}
		}

		/// <summary>
		/// DateTime.MinValue is returned while no check has been stored.
		/// </summary>
		public DateTime LastOnlineUpdateCheck
		{
			get
			{
				return GetValue<DateTime>(
					MM.A(2404),
					DateTime.MinValue);
			}
			set
			{
				SetValue<DateTime> (
					MM.A(2404),
					value);
			}
		}

		public UInt32 UpdateNextLoadInterval
		{
			get
			{
				return GetValue<UInt32>(
					MM.A(2447),
					7);
			}
			set
			{
				SetValue<UInt32> (
					MM.A(2447),
					value);
			}
		}

		/// <summary>
		/// Null until a value has been stored.
		/// </summary>
		public String LastHandledPushInfoID
		{
			get
			{
				return GetValue<String>(
					MM.A(2492),
					null);
			}
			set
			{
				SetValue<String> (
					MM.A(2492),
					value);
			}
		}
		
		public DateTime NMLastOnlineUpdateCheck
		{
			get
			{
				return GetValue<DateTime>(
					MM.A(2535),
					DateTime.MinValue);
			}
			set
			{
				SetValue<DateTime> (
					MM.A(2535),
					value);
			}
		}

		public UInt32 NMUpdateNextLoadInterval
		{
			get
			{
				return GetValue<UInt32>(
					MM.A(2582),
					7);
			}
			set
			{
				SetValue<UInt32> (
					MM.A(2582),
					value);
			}
		}

		public Boolean EnableExceptionReporting
		{
			get
			{
				return GetValue<Boolean>(
					MM.A(2631),
					false);
			}
			set
			{
				SetValue<Boolean> (
					MM.A(2631),
					value);
			}
		}

		public IRedirectWebUri RedirectWebUri
		{
			get
			{
				return m_redirectWebUri;
			}
		}

		/// <summary>
		/// Per-run flags set from the program arguments; not stored.
		/// </summary>
		public Boolean PowermodeRestarted
		{
			get
			{
				return _PowermodeRestarted;
			}
			set
			{
				_PowermodeRestarted = value;
			}
		}

		public Boolean ExceptRestarted
		{
			get
			{
				return _ExceptRestarted;
			}
			set
			{
				_ExceptRestarted = value;
			}
		}

		/// <summary>
		/// The argument that marks the new process as a power-mode restart.
		/// </summary>
		public String PowermodeRestartCommandLine
		{
			get
			{
				return powermodeRestartArgument;
			}
		}
    }

	/// <summary>
	/// A usage bitmap of days counted from _baseTime, split into eight 32-bit flag fields.
	/// </summary>
	[Serializable]
	public sealed class DayVect
	{
		/// <summary>
		/// Only the date is kept, so _baseTime is midnight of the current local day.
		/// </summary>
		public DayVect ()
		{
			/// strip time from DateTime objext
			_baseTime = DateTime.Now.Date;
		}

		/// <summary>
		/// Each of the four 64-bit words is split, low half into the lower field and high half into
		/// the next one. For example, _days[0] = 0x0000000500000003 gives _days1 = today|plus1 and
		/// _days2 = p_32|p_34. source._days needs at least four elements. _days5 is typed DayFlags
		/// again, so its bit names repeat those of _days1 although it holds the third word.
		/// </summary>
		public DayVect (Interfaces.DayVector source)
		{
			_baseTime = source._baseTime;
			_days1 = (DayFlags)(source._days[0] & 0x00000000FFFFFFFF);
			_days2 = (DayFlags32)((source._days[0] & 0xFFFFFFFF00000000) >> 32);
			_days3 = (DayFlags64)(source._days[1] & 0x00000000FFFFFFFF);
			_days4 = (DayFlags96)((source._days[1] & 0xFFFFFFFF00000000) >> 32);
			_days5 = (DayFlags)(source._days[2] & 0x00000000FFFFFFFF);
			_days6 = (DayFlags32)((source._days[2] & 0xFFFFFFFF00000000) >> 32);
			_days7 = (DayFlags64)(source._days[3] & 0x00000000FFFFFFFF);
			_days8 = (DayFlags96)((source._days[3] & 0xFFFFFFFF00000000) >> 32);
		}

		public DateTime _baseTime { get; set; }
		public DayFlags		_days1 { get; set; }
		public DayFlags32	_days2 { get; set; }
		public DayFlags64	_days3 { get; set; }
		public DayFlags96	_days4 { get; set; }
		public DayFlags		_days5 { get; set; }
		public DayFlags32	_days6 { get; set; }
		public DayFlags64	_days7 { get; set; }
		public DayFlags96	_days8 { get; set; }

		/// <summary>
		/// Prints the base date, then the non-zero blocks from the highest down. Empty blocks are
		/// left out, and each block appears as its enum flag names.
		/// </summary>
		public override String ToString ()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat(MM.A(2680), _baseTime.Date.ToString(MM.A(867)) );
			if (_days8 != 0) sb.AppendFormat(MM.A(2689), _days8);
			if (_days7 != 0) sb.AppendFormat(MM.A(2689), _days7);
			if (_days6 != 0) sb.AppendFormat(MM.A(2689), _days6);
			if (_days5 != 0) sb.AppendFormat(MM.A(2689), _days5);
			if (_days4 != 0) sb.AppendFormat(MM.A(2689), _days4);
			if (_days3 != 0) sb.AppendFormat(MM.A(2689), _days3);
			if (_days2 != 0) sb.AppendFormat(MM.A(2689), _days2);
			if (_days1 != 0) sb.AppendFormat(MM.A(2689), _days1);
			return sb.ToString();
		}
	}

	/// <summary>
	/// Calendar-week bitmap for one year. The low 32 bits become _cw1 (weeks 0–31) and the high 32
	/// bits become _cw2 (weeks 32–63).
	/// </summary>
	public sealed class CalendarWeekVect
	{
		public CalendarWeekVect ()
		{
		}

		public CalendarWeekVect (int year)
		{
			Year = year;
		}

		public CalendarWeekVect (Interfaces.CalendarWeekVector source)
		{
			Year = source.Year;
			// For example, _cw = 0x0000000100000002 gives _cw1 = cw1 and _cw2 = cw32.
			_cw1 = (CWFlags)((UInt64)(source._cw & 0x00000000FFFFFFFF));
			_cw2 = (CWFlags32)((UInt64)((source._cw & 0xFFFFFFFF00000000) >> 32));
		}

		public Int32 Year {get;set;}
		public CWFlags _cw1 {get;set;}
		public CWFlags32 _cw2 {get;set;}

		public override String ToString ()
		{
			// An empty high half is printed as an empty string rather than as None.
			return string.Format(MM.A(2696)
			                       , Year, ((UInt32)_cw2 != 0) ? _cw2.ToString() : "", _cw1);
		}
	}

#if USAGE_REPORT
	/// <summary>
	/// Flattens a UsageReport and a StatisticsDataSet into one serializable record. The 64-bit
	/// bitmaps are split into 32-bit flag types so they print as flag names.
	/// </summary>
	[Serializable]
	public sealed class ReportingDataSet
	{
		public ReportingDataSet ()
		{
		}

		public ReportingDataSet (UsageReport report, StatisticsDataSet set)
		{
			AppName = report.AppName;
            AppVersion = report.AppVersion;
            CLRVersion = report.CLRVersion;
            EndTime = report.EndTime;
            OS = report.OS;
            ReportID = report.ReportID;
            ScreenResolution = report.ScreenResolution;
            StartTime = report.StartTime;
			SystemMemory = report.SystemMemory;
			UserID = report.UserID;
			// helper:
			Starting = set.Starting;
			CoCPitFirstStart = set.CoCPitFirstStart;
			UsageDaysSinceReportStartTime = new DayVect(set.UsageDaysSinceReportStartTime);
			UsageCalenderWeek = new CalendarWeekVect(set.UsageCalenderWeek);
			UsageCalenderWeekOtherYear = new CalendarWeekVect(set.UsageCalenderWeekOtherYear);
			// Split the same way as the day vectors: low 32 bits first, high 32 bits shifted down.
			LicenseEvalRemainingDays = (DayFlags)(set.LicenseEvalRemainingDays.val & 0x00000000FFFFFFFF);
			LicenseEvalRemainingDays_high = (DayFlags32)((set.LicenseEvalRemainingDays.val & 0xFFFFFFFF00000000) >> 32);
			LicenseEvalRemainingDaysOnActivate = set.LicenseEvalRemainingDaysOnActivate;
			NMCommandsClicked = set.NMCommandsClicked;
			NMSTSLoginCommandsClicked = set.NMSTSLoginCommandsClicked;
			NWDeviceTypes = set.NWDeviceTypes;
			NWDRouterTypes = set.NWDRouterTypes;
			NWDRouterTypes_high = set.NWDRouterTypes_high;
			NWDeviceSeenSameTime = set.NWDeviceSeenSameTime;
			AutostartedSinceReportStartTime = new DayVect(set.AutostartedSinceReportStartTime);
			SettingsFlags = set.SettingsFlags;
			PinnedItemTypes = set.PinnedItemTypes;
		}

		public String 	AppName {get;set;}
        public Single 	AppVersion {get;set;}
        public Single 	CLRVersion {get;set;}
        public DateTime EndTime {get;set;}
        public String 	OS {get;set;}
        public String 	ReportID {get;set;}
        public String 	ScreenResolution {get;set;}
        public DateTime StartTime {get;set;}
        public Int32 	SystemMemory {get;set;}
        public String 	UserID {get;set;}
		public DateTime Starting {get;set;}
		public DateTime CoCPitFirstStart {get;set;}
		public DayVect	UsageDaysSinceReportStartTime {get;set;}
		public CalendarWeekVect	UsageCalenderWeek {get;set;}
		public CalendarWeekVect	UsageCalenderWeekOtherYear {get;set;}
		public DayFlags		LicenseEvalRemainingDays {get;set;}
		public DayFlags32 	LicenseEvalRemainingDays_high {get;set;}
		public Int32	LicenseEvalRemainingDaysOnActivate {get;set;}
		public UInt32	NMCommandsClicked {get;set;}
		public UInt32	NMSTSLoginCommandsClicked {get;set;}
		public NWDeviceType NWDeviceTypes {get;set;}
		public NWDRouterType NWDRouterTypes {get;set;}
		public NWDRouterType_high NWDRouterTypes_high {get;set;}
		public UInt32	NWDeviceSeenSameTime {get;set;}
		public DayVect	AutostartedSinceReportStartTime {get;set;}
		public SettingsFlags SettingsFlags {get;set;}
		public PinnedItemType PinnedItemTypes {get;set;}

		public override String ToString ()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat(MM.A(888)
				, AppName, AppVersion, UserID, OS);
			sb.AppendFormat(MM.A(2719)
				, StartTime, EndTime, SystemMemory, ScreenResolution, CLRVersion);
			sb.AppendFormat(MM.A(2758)
				, CoCPitFirstStart, UsageDaysSinceReportStartTime, UsageCalenderWeek, UsageCalenderWeekOtherYear);
			// The high half is printed only when non-zero.
			sb.AppendFormat(MM.A(2845)
				, (LicenseEvalRemainingDays_high !=0) ? LicenseEvalRemainingDays_high.ToString() : ""
				, LicenseEvalRemainingDays
				, LicenseEvalRemainingDaysOnActivate
				, NMCommandsClicked
				, NMSTSLoginCommandsClicked);
			sb.AppendFormat(MM.A(2918)
				, NWDeviceTypes, NWDRouterTypes, NWDRouterTypes_high);
			sb.AppendFormat(MM.A(2971)
				, NWDeviceSeenSameTime, AutostartedSinceReportStartTime, SettingsFlags);
			sb.AppendFormat(MM.A(3034)
				, PinnedItemTypes);
			return sb.ToString();
		}
	}

	/// <summary>
	/// Report record for one exception. Only the first inner exception is captured; deeper ones are
	/// dropped.
	/// </summary>
	[Serializable]
	public sealed class ReportingExceptionSet
	{
		public ReportingExceptionSet ()
		{
		}

		public ReportingExceptionSet (UsageReport report
		                              , Exception ex)
		{
			AppName = report.AppName;
            AppVersion = report.AppVersion;
            CLRVersion = report.CLRVersion;
            EndTime = report.EndTime;
            OS = report.OS;
            ReportID = report.ReportID;
            ScreenResolution = report.ScreenResolution;
            StartTime = report.StartTime;
			SystemMemory = report.SystemMemory;
			UserID = report.UserID;

			Message = ex.Message;
			Source = ex.Source;
			Type = ex.GetType().ToString();
			TargetSite = ex.TargetSite.ToString();
			StackTrace = ex.StackTrace;

			if (ex.InnerException != null)
			{
				innerMessage = ex.InnerException.Message;
				innerSource = ex.InnerException.Source;
				innerType = ex.InnerException.GetType().ToString();
				innerTargetSite = ex.InnerException.TargetSite.ToString();
				innerStackTrace = ex.InnerException.StackTrace;
			}
		}

		public String 	AppName {get;set;}
        public Single 	AppVersion {get;set;}
        public Single 	CLRVersion {get;set;}
        public DateTime EndTime {get;set;}
        public String 	OS {get;set;}
        public String 	ReportID {get;set;}
        public String 	ScreenResolution {get;set;}
        public DateTime StartTime {get;set;}
        public Int32 	SystemMemory {get;set;}
        public String 	UserID {get;set;}

		public String Message {get;set;}
		public String Source {get;set;}
		public String Type {get;set;}
		public String TargetSite {get;set;}
		public String StackTrace {get;set;}

		public String innerMessage {get;set;}
		public String innerSource {get;set;}
		public String innerType {get;set;}
		public String innerTargetSite {get;set;}
		public String innerStackTrace {get;set;}

		public override String ToString ()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat(MM.A(888)
				, AppName, AppVersion, UserID, OS);
			sb.AppendFormat(MM.A(2719)
				, StartTime, EndTime, SystemMemory, ScreenResolution, CLRVersion);
			sb.AppendFormat(MM.A(3049)
				,Message ,Source );
			sb.AppendFormat(MM.A(3074)
				,Type.ToString() ,TargetSite.ToString() );
			sb.AppendFormat(MM.A(3103)
				,StackTrace );
			// The inner-exception lines are written only when an inner message was captured.
			if (!String.IsNullOrEmpty(innerMessage))
			{
			sb.AppendFormat(MM.A(3120)
				,innerMessage ,innerSource );
			sb.AppendFormat(MM.A(3151)
				,innerType.ToString() ,innerTargetSite.ToString() );
			sb.AppendFormat(MM.A(3182)
				,innerStackTrace );
			}
			return sb.ToString();
		}
	}
#endif
}
