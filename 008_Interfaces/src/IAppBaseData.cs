/*
 * A read-only contract for application and installation metadata exposed as strings. It also
 * offers version lookups as Version, string and Decimal, and an edition name lookup by number.
 */
using System;

namespace Interfaces
{
    public interface IAppBaseData
    {
        string Version { get; }
        string Title { get; }
        string Company { get; }
        string Date { get; }
        string Time { get; }
        string SupportDir { get; }

        string UnInstallLink { get; }
        string CmdLine { get; }
        string ProductCode { get; }
        string RevisionCode { get; }
        string Language { get; }
        string EngineCache { get; }
        string Silent { get; }
        string Upgrade { get; }

        Version GetAssemblyVersion();
        string GetAssemblyVersionString();
        string GetInstallVersionString();
        /// <summary>
        /// Gives the install version as a Decimal, next to the string forms above.
        /// </summary>
        Decimal GetInstallVersionDecimal();

        string CultureInfoNameFromLanguage { get; }

        string FindEditionString(uint editionNumber);
    }
}
