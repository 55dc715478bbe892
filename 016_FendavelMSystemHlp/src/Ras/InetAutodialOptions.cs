/*
 * Three autodial choices stored as unsigned values 0, 1 and 2.
 */
namespace Fendavel.MSystemHlp.Ras
{
    public enum InetAutodialOptions : uint
    {
        NoAutodial = 0u,
        NoNetAutodial = 1u,
        AlwaysDial = 2u
    }
}
