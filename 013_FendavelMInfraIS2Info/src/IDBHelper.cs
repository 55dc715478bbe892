using System.Net.NetworkInformation;


namespace Fendavel.MInfraIS2.Info
{
    #region interface for DB connect
    /// <summary>
    /// Contract used to sync an info object with its stored record.
    /// </summary>
    public interface IDBHelper<T>
    {
        /// <summary>
        /// Returns true when source matches this object in the compared fields.
        /// </summary>
        bool DBEqual(T source);
        /// <returns>0 - kein einziges Feld aktualisiert, 1 - mind. 1 aktualisiert</returns>
        int Merge(T source);
    }
    #endregion
}
