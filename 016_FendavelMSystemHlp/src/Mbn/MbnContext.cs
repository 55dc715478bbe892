/*
 * Plain data holder for one context: its ID, access string and credentials.
 */
namespace Fendavel.MSystemHlp.Mbn
{
    public class MbnContext
    {
        public string accessString;
        public uint contextID;
        public string password;
        public string userName;
    }
}
