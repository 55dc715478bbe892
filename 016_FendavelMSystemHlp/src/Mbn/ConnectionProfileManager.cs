/*
 * Builds and reads mobile broadband connection profiles as XML strings through a COM connection
 * profile manager. CreateConnectionProfile first fills a ProfileData from the interface's home
 * provider and subscriber information, plus fixed access string, user name and connection
 * settings. It then serializes that data with CreateProfileSchema. The v1 layout is used on
 * Windows 7 and the v2 layout otherwise; v2 adds one extra element. The two read methods hand back
 * the profile XML the manager returns for an interface, and null when there is nothing.
 */
using System;
using System.Xml;

namespace Fendavel.MSystemHlp.Mbn
{
	internal class ConnectionProfileManager : TraceHelper
	{
		/// <summary>
		/// COM object created once in the constructor; GetConnectionProfile and
		/// GetConnectionProfiles cast it to IMbnConnectionProfileManager for each call.
		/// </summary>
		MbnApi.MbnConnectionProfileManager _connProfM;

		enum MbnProfileVersion
		{
			Version1 = 0,
			Version2 = 1
		}

		internal ConnectionProfileManager (
			TraceHelper.T_Debugout debugout,
			TraceHelper.T_ExtDebugout extdebugout)
			: base (debugout, extdebugout)
		{
			// The COM class is created from its CLSID at run time, so construction throws if the
			// class is not registered on the machine.
			this._connProfM =
				(MbnApi.MbnConnectionProfileManager)Activator.CreateInstance (System.Type.GetTypeFromCLSID (new Guid ("BDFEE05A-4418-11DD-90ED-001C257CCFF1")));
		}

		internal string CreateConnectionProfile (MbnApi.IMbnInterface iface, bool autoConnect)
		{
			string xml = null;
			Mbn.ProfileData param = CreateTMobileProfile (iface, autoConnect);
			// Windows 7 gets the schema without DisplayProviderName; every other OS gets the v2
			// form that adds it.
			if (OS.OSInfo.IsOsWin7 ())
				xml = this.CreateProfileSchemav1 (param);
			else
				xml = this.CreateProfileSchemav2 (param);

			return xml;
		}

		internal string GetConnectionProfile (
			MbnApi.IMbnInterface iface,
			string ProfileName)
		{
			string xml = null;

			MbnApi.IMbnConnectionProfile prof = ((MbnApi.IMbnConnectionProfileManager)_connProfM).GetConnectionProfile (iface, ProfileName);
			// When the manager reports no profile of that name as null, the method returns null
			// rather than an empty string.
			if (prof != null) {
				xml = prof.GetProfileXmlData ();
			}

			return xml;
		}

		internal string[] GetConnectionProfiles (
			MbnApi.IMbnInterface iface)
		{
			string[] xmlProfs = null;
			MbnApi.IMbnConnectionProfile[] profs = ((MbnApi.IMbnConnectionProfileManager)_connProfM).GetConnectionProfiles (iface);
			// Both a null array and a zero-length array give null, never an empty array, so
			// callers must check for null. For example, one profile gives a one-element array
			// holding its XML.
			if (profs != null) {
				if (profs.Length > 0) {
					xmlProfs = new string[profs.Length];
					for (int i = 0; i < profs.Length; i++) {
						xmlProfs [i] = profs [i].GetProfileXmlData ();
					}
				}
			}

			return xmlProfs;
		}

		/// <summary>
		/// Reads the home provider and subscriber information from the interface, so both calls
		/// must succeed on it first. The provider name fills Name and HomeProviderName. IsDefault,
		/// the creation type, connection mode, access string, user name, compression and
		/// authentication are constants. autoConnect only chooses "true" or "false".
		/// </summary>
		internal ProfileData CreateTMobileProfile (
			MbnApi.IMbnInterface iface, bool autoConnect)
		{
			ProfileData t_profile = new ProfileData ();
			MbnApi.MBN_PROVIDER home_provider = iface.GetHomeProvider ();
			MbnApi.IMbnSubscriberInformation subc_info = iface.GetSubscriberInformation ();

			t_profile.Name = home_provider.providerName.ToString ();
			t_profile.IsDefault = "true";
			t_profile.ProfileCreationType = "UserProvisioned";
			t_profile.SubscriberID = subc_info.SubscriberID;
			t_profile.SimIccID = subc_info.SimIccID;
			t_profile.HomeProviderName = home_provider.providerName.ToString ();
			t_profile.AutoConnectOnInternet = autoConnect ? "true" : "false";
			t_profile.ConnectionMode = "manual";
			t_profile.AccessString = "internet.t-mobile";
			t_profile.UserName = "t-mobile";
			t_profile.Compression = "DISABLE";
			t_profile.AuthProtocol = "NONE";

			return t_profile;
		}

		string CreateProfileSchemav2 (ProfileData ProfileData)
		{
			return CreateProfileSchema (ProfileData, MbnProfileVersion.Version2);
		}

		string CreateProfileSchemav1 (ProfileData ProfileData)
		{
			return CreateProfileSchema (ProfileData, MbnProfileVersion.Version1);
		}

		string CreateProfileSchema (ProfileData ProfileData, MbnProfileVersion version)
		{
			// The XML declaration is added before the root so OuterXml begins with it, with
			// encoding utf-8 and standalone yes.
			XmlDocument xdoc = new XmlDocument ();
			xdoc.AppendChild (xdoc.CreateXmlDeclaration ("1.0", "utf-8", "yes"));

			XmlElement xeMBNProfileElement =
				(XmlElement)xdoc.AppendChild (xdoc.CreateElement ("MBNProfile", "http://www.microsoft.com/networking/WWAN/profile/v1"));

			// Every child is created in the root's namespace URI. This keeps the later lookups by
			// element name matching and keeps the output in a single default namespace.
			xeMBNProfileElement
				.AppendChild (xdoc.CreateElement ("Name", xdoc ["MBNProfile"].NamespaceURI))
				.InnerText = ProfileData.Name;
			xeMBNProfileElement
				.AppendChild (xdoc.CreateElement ("IsDefault", xdoc ["MBNProfile"].NamespaceURI))
				.InnerText = ProfileData.IsDefault;
			xeMBNProfileElement
				.AppendChild (xdoc.CreateElement ("ProfileCreationType", xdoc ["MBNProfile"].NamespaceURI))
				.InnerText = ProfileData.ProfileCreationType;
			xeMBNProfileElement
				.AppendChild (xdoc.CreateElement ("SubscriberID", xdoc ["MBNProfile"].NamespaceURI))
				.InnerText = ProfileData.SubscriberID;
			xeMBNProfileElement
				.AppendChild (xdoc.CreateElement ("AutoConnectOnInternet", xdoc ["MBNProfile"].NamespaceURI))
				.InnerText = ProfileData.AutoConnectOnInternet;
			xeMBNProfileElement
				.AppendChild (xdoc.CreateElement ("ConnectionMode", xdoc ["MBNProfile"].NamespaceURI))
				.InnerText = ProfileData.ConnectionMode;

			// Context children are first appended empty, and text is set afterwards through
			// indexer lookups. For Version2, DisplayProviderName, in its own namespace, is
			// appended to the root after Context and carries ProfileData.Name.
			XmlElement xeContextElement =
				(XmlElement)xdoc ["MBNProfile"].AppendChild (xdoc.CreateElement ("Context", xdoc ["MBNProfile"].NamespaceURI));

			// AccessString element
			xeContextElement.AppendChild (xdoc.CreateElement ("AccessString", xdoc ["MBNProfile"].NamespaceURI));

			// UserLogonCred and related elements
			xeContextElement
				.AppendChild (xdoc.CreateElement ("UserLogonCred", xdoc ["MBNProfile"].NamespaceURI))
				.AppendChild (xdoc.CreateElement ("UserName", xdoc ["MBNProfile"].NamespaceURI));

			// Compression element
			xeContextElement.AppendChild (xdoc.CreateElement ("Compression", xdoc ["MBNProfile"].NamespaceURI));

			// AuthProtocol element
			xeContextElement.AppendChild (xdoc.CreateElement ("AuthProtocol", xdoc ["MBNProfile"].NamespaceURI));

			// DisplayProviderName element
			if (version == MbnProfileVersion.Version2)
				xeMBNProfileElement
					.AppendChild (xdoc.CreateElement ("DisplayProviderName", "http://www.microsoft.com/networking/WWAN/profile/v2"))
					.InnerText = ProfileData.Name;

			// Assign values to the various nodes in the XML document
			xdoc ["MBNProfile"] ["Context"] ["AccessString"].InnerText = ProfileData.AccessString;
			xdoc ["MBNProfile"] ["Context"] ["UserLogonCred"] ["UserName"].InnerText = ProfileData.UserName;
			xdoc ["MBNProfile"] ["Context"] ["Compression"].InnerText = ProfileData.Compression;
			xdoc ["MBNProfile"] ["Context"] ["AuthProtocol"].InnerText = ProfileData.AuthProtocol;

			// OuterXml returns the whole document, declaration included, as one string without
			// added indentation.
			return xdoc.OuterXml;
		}
	}
}
