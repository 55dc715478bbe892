/*
 * Describes one network provider by ID, name, state and data class, with ToString printing all
 * four as bracketed label and value pairs.
 */
namespace Fendavel.MSystemHlp.Mbn
{
    public class MbnProvider
    {
        public MbnDataClass dataClass;
        public string providerID;
        public string providerName;
        public MbnProviderState providerState;

        public override string ToString()
        {
            return string.Format("dataClass:[{0}], providerID:[{1}], providerName:[{2}], providerState[{3}]", dataClass, providerID, providerName, providerState);
        }
    }
}
