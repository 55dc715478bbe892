/*
 * Pairs a connection profile name with its MBN connection state and formats both into one
 * bracketed text line.
 */
namespace Fendavel.MSystemHlp.Mbn
{
    public class ConnectionStateInfo
    {
        public MbnConnectionState ConnectionState { get; set; }
        public string ProfileName { get; set; }

        public override string ToString()
        {
            return string.Format("ProfileName:[{0}], AvtivationState:[{1}]", ProfileName, ConnectionState);
        }
    }
}
