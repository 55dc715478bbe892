using System;

namespace CarrierServiceInterface
{
    /// <summary>
    /// Base of the parts of one service interface: holds their client id and compares it with
    /// the id of another part (see IIdentifier).
    /// </summary>
    public abstract class CompareIdentifier : IIdentifier
    {
        private readonly Guid m_guid;

        protected CompareIdentifier(Guid g)
        {
            m_guid = g;
        }

        public virtual Guid guid
        {
            get { return m_guid; }
        }

        public bool HasSameIdentifier(IIdentifier id)
        {
            return id != null && id.guid == this.guid;
        }
    }
}
