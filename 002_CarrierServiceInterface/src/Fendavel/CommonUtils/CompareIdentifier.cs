using System;
using CarrierServiceInterface;

namespace Fendavel.CommonUtils
{
    /// <summary>
    /// Base of the parts of one service interface: holds the client id they share and compares it.
    /// </summary>
    public abstract class CompareIdentifier : IIdentifier
    {
        private Guid m_guid;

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
