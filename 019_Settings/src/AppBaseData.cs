/*
 * Serves the application's install metadata through IAppBaseData, reading it lazily from a
 * settings file into the static InstallInfo cache. Each install property first calls EnsureLoaded,
 * which resolves the settings path and asks InstallInfo.Load to fill the static fields, then
 * returns the cached field. The version helpers fall back from the install Version to the
 * executing assembly's version and can turn the result into a decimal. The language lookup maps
 * InstallInfo.Language to a culture name through a static table. Because InstallInfo is static, a
 * load done through any instance is seen by all of them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Security.Cryptography;

using Fendavel.CommonUtils;
using Interfaces;
using Fendavel.OS;

namespace Settings
{
	internal sealed class AppBaseData : IAppBaseData
	{
		readonly ITrace trace;
		readonly IUtilities utilities;
		/// <summary>
		/// Resolved by EnsureLoaded and reused by FindEditionString. EnsureLoaded returns before
		/// resolving it once InstallInfo.Loaded is true, so it is only set on an instance that
		/// performs the load itself.
		/// </summary>
		string settingsFile;

		internal AppBaseData(ITrace traceService, IUtilities utilitiesService)
		{
			utilities = utilitiesService;
			trace = traceService;
		}

		/// <summary>
		/// Built once per process. Each pair maps a language value as stored in the settings file
		/// to a culture name. The first pair's value is the same resource
		/// CultureInfoNameFromLanguage falls back to.
		/// </summary>
		static readonly LanguageCultureTable languageCultures = new LanguageCultureTable() ///  [sic] empty string because default is english.US
		{
			{ResourceStrings.Get(640),ResourceStrings.Get(635) } /// default
			,{ResourceStrings.Get(653),ResourceStrings.Get(668) }
			,{ResourceStrings.Get(673),ResourceStrings.Get(686) }
			,{ResourceStrings.Get(691),ResourceStrings.Get(708) }
			,{ResourceStrings.Get(713),ResourceStrings.Get(728) }
			,{ResourceStrings.Get(733),ResourceStrings.Get(750) }
			,{ResourceStrings.Get(755),ResourceStrings.Get(772) }
			,{ResourceStrings.Get(777),ResourceStrings.Get(792) }
			,{ResourceStrings.Get(797),ResourceStrings.Get(818) }
			,{ResourceStrings.Get(823),ResourceStrings.Get(840) }
			,{ResourceStrings.Get(845),ResourceStrings.Get(864) }
			,{ResourceStrings.Get(869),ResourceStrings.Get(882) }
			,{ResourceStrings.Get(887),ResourceStrings.Get(902) }
			,{ResourceStrings.Get(907),ResourceStrings.Get(920) }
			,{ResourceStrings.Get(925),ResourceStrings.Get(944) }
			,{ResourceStrings.Get(949),ResourceStrings.Get(966) }
			,{ResourceStrings.Get(971),ResourceStrings.Get(988) }
			,{ResourceStrings.Get(993),ResourceStrings.Get(1012)}
			,{ResourceStrings.Get(1017),ResourceStrings.Get(1036)}
			,{ResourceStrings.Get(1041),ResourceStrings.Get(1054)}
			,{ResourceStrings.Get(1059),ResourceStrings.Get(1074)}
			,{ResourceStrings.Get(1079),ResourceStrings.Get(1100)}
			,{ResourceStrings.Get(1105),ResourceStrings.Get(1126)}
			,{ResourceStrings.Get(1131),ResourceStrings.Get(1148)}
			,{ResourceStrings.Get(1153),ResourceStrings.Get(1176)}
			,{ResourceStrings.Get(1181),ResourceStrings.Get(1204)}
			,{ResourceStrings.Get(1209),ResourceStrings.Get(1230)}
			,{ResourceStrings.Get(1235),ResourceStrings.Get(1258)}
			,{ResourceStrings.Get(1263),ResourceStrings.Get(1282)}
			,{ResourceStrings.Get(1287),ResourceStrings.Get(1304)}
			,{ResourceStrings.Get(1309),ResourceStrings.Get(1324)}
			,{ResourceStrings.Get(1329),ResourceStrings.Get(1350)}
			,{ResourceStrings.Get(1355),ResourceStrings.Get(1372)}
			,{ResourceStrings.Get(1377),ResourceStrings.Get(1394)}
		};

		/// <summary>
		/// Each property reads the shared static field after EnsureLoaded. A field stays null while
		/// the settings file is missing or before its key has been read.
		/// </summary>
		string IAppBaseData.Version { get { EnsureLoaded(); return InstallInfo.Version; } }
		string IAppBaseData.Title { get { EnsureLoaded(); return InstallInfo.Title; } }
		string IAppBaseData.Company { get { EnsureLoaded(); return InstallInfo.Company; } }
		string IAppBaseData.Date { get { EnsureLoaded(); return InstallInfo.Date; } }
		string IAppBaseData.Time { get { EnsureLoaded(); return InstallInfo.Time; } }
		string IAppBaseData.SupportDir { get { EnsureLoaded(); return InstallInfo.SupportDir; } }
		string IAppBaseData.UnInstallLink { get { EnsureLoaded(); return InstallInfo.UnInstallLink; } }
		string IAppBaseData.CmdLine { get { EnsureLoaded(); return InstallInfo.CmdLine; } }
		string IAppBaseData.ProductCode { get { EnsureLoaded(); return InstallInfo.ProductCode; } }
		string IAppBaseData.RevisionCode { get { EnsureLoaded(); return InstallInfo.RevisionCode; } }
		string IAppBaseData.Language { get { EnsureLoaded(); return InstallInfo.Language; } }
		string IAppBaseData.EngineCache { get { EnsureLoaded(); return InstallInfo.EngineCache; } }
		string IAppBaseData.Silent { get { EnsureLoaded(); return InstallInfo.Silent; } }
		string IAppBaseData.Upgrade { get { EnsureLoaded(); return InstallInfo.Upgrade; } }

		/// <summary>
		/// Load returns early without setting Loaded when the path is empty or the file is missing,
		/// so loading is attempted again on every access until one attempt gets past those checks.
		/// </summary>
		void EnsureLoaded()
		{
			if (InstallInfo.Loaded)
			{
				return;
			}

			if (string.IsNullOrEmpty(settingsFile))
			{
				settingsFile = utilities.GetFullProgrammExecutionPath(ResourceStrings.Get(589));
			}

			SystemErrorCodes error = InstallInfo.Load(settingsFile);
		}

		/// <summary>
		/// Returns the version of the assembly containing this code, which is not necessarily the
		/// entry application's.
		/// </summary>
		Version IAppBaseData.GetAssemblyVersion()
		{
			Assembly assembly = Assembly.GetExecutingAssembly();

			Version version = assembly.GetName().Version;

			return version;
		}

		/// <summary>
		/// Joins the formatted major and minor numbers with resource 609. ADecimalPart uses that
		/// same resource as its decimal separator.
		/// </summary>
		string IAppBaseData.GetAssemblyVersionString()
		{
			Version version = ((IAppBaseData)this).GetAssemblyVersion();
			int major = version.Major;

			return major.ToString(ResourceStrings.Get(606)) + ResourceStrings.Get(609) + version.Minor.ToString(ResourceStrings.Get(612));
		}

		/// <summary>
		/// The settings file's Version wins, and the assembly version is used only when it is null
		/// or empty, for example when the file was not found.
		/// </summary>
		string IAppBaseData.GetInstallVersionString()
		{
			if (string.IsNullOrEmpty ((((IAppBaseData)this).Version)))
			{
				return ((IAppBaseData)this).GetAssemblyVersionString();
			}

			return ((IAppBaseData)this).Version;
		}

		/// <summary>
		/// new decimal(0, 0, 0, false, 1) is zero with scale 1, that is 0.0, and it is the result
		/// for empty or unparsable input. One or two dot-separated parts are parsed as the whole
		/// string. For "4.10.2", the three parts mean only "4" and "10" reach format resource 617,
		/// so later parts never affect the value.
		/// </summary>
		decimal IAppBaseData.GetInstallVersionDecimal()
		{
			decimal result = new decimal(0, 0, 0, false, 1);
			string version = ((IAppBaseData)this).GetInstallVersionString();

			if( string.IsNullOrEmpty( version ) )
			{
				result = new decimal(0, 0, 0, false, 1);

				return result;
			}

			var parts = version.Split(new char[] { '.' });

			switch( parts.Length )
			{
				case 0:
					result = new decimal(0, 0, 0, false, 1);
					break;

				case 1:
				case 2:
					result = ADecimalPart(version);
					break;

				default:
					result = ADecimalPart(string.Format(ResourceStrings.Get(617), parts[0], parts[1])); /// first 2 strings
					break;
			}

			return result;
		}

		/// <summary>
		/// Parses with a NumberFormatInfo whose decimal and group separators come from resources
		/// 609 and 632, independent of the current culture. A FormatException or OverflowException
		/// yields 0.0 instead of propagating.
		/// </summary>
		decimal ADecimalPart(string text)
		{
			decimal result = new decimal(0, 0, 0, false, 1);

			try
			{
				NumberFormatInfo format = new NumberFormatInfo();
				format.NumberDecimalSeparator = ResourceStrings.Get(609);
				format.NumberGroupSeparator = ResourceStrings.Get(632);

				result = Convert.ToDecimal(text, format);
			}
			catch(FormatException)
			{
				result = new decimal(0, 0, 0, false, 1);
			}
			catch(OverflowException) { result = new decimal(0, 0, 0, false, 1); }
			return result;
		}

		/// <summary>
		/// Scans the table linearly with an invariant, case-insensitive comparison and takes the
		/// value of the first key that matches. An empty language, or no match, keeps the default
		/// from resource 635.
		/// </summary>
		string IAppBaseData.CultureInfoNameFromLanguage
		{
			get
			{
				EnsureLoaded();
				string cultureName = ResourceStrings.Get(635);
				string language = InstallInfo.Language;

				if (!string.IsNullOrEmpty(language))
				{
					foreach (KeyValuePair<string, string> entry in languageCultures)
					{
						if (!entry.Key.Equals(language, StringComparison.InvariantCultureIgnoreCase)) { continue; }

						cultureName = entry.Value;

						break;
					}
				}

				return cultureName;
			}
		}

		/// <summary>
		/// Reads the edition key from the settings file on every call rather than from the cache,
		/// so its result follows InstallInfo.ReadValue's rules for null and empty strings.
		/// </summary>
		public string FindEditionString(uint editionNumber)
		{
			EnsureLoaded();
			return InstallInfo.ReadValue(settingsFile, InstallInfo.EditionKey(editionNumber));
		}
	}
}
