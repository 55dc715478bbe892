namespace Fendavel.MSystemHlp
{
    /// <summary>
    /// Handler of the typed events raised through GenericEventHandlerList.
    /// </summary>
    public delegate void GenericEventHandler<T>(T t);
}
