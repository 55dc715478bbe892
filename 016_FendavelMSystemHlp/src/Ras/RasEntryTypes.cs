namespace Fendavel.MSystemHlp.Ras
{
    /// <summary>
    /// Type of a dial-up phonebook entry (RASET_* values).
    /// </summary>
    public enum RasEntryTypes : uint
    {
        RASET_None = 0,
        RASET_Phone = 1,
        RASET_Broadband = 5
    }
}
