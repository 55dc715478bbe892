/*
 * Plain managed holder for a country's ID, code and name.
 */
namespace Fendavel.MSystemHlp.Ras
{
    using System;

    public struct RasCountryInfo
    {
        public UInt32 dwCountryID;
        public UInt32 dwCountryCode;
        public string szCountryName;
    }
}
