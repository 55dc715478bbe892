/*
 * Holds a connection ID and its interface ID as public fields; ToString prints both bracketed,
 * after a leading space.
 */
namespace Fendavel.MSystemHlp.Mbn
{
    public class MbnConnection
    {
        public string ConnectionID;

        public string InterfaceID;

        public override string ToString()
        {
            return string.Format(" ConnectionID:[{0}], InterfaceID:[{1}]", ConnectionID, InterfaceID);
        }
    }
}
