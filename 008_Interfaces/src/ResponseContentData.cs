namespace Interfaces
{
    /// <summary>
    /// A plain carrier of a response: mime type, status, URL and body. The constructor leaves data
    /// null.
    /// </summary>
    public sealed class ResponseContentData
    {
        public ResponseContentData() { }
        public ResponseContentData(string mime, string stat, string url)
        {
            mimeType = mime;
            status = stat;
            this.Url = url;
        }

        #region public based properties
        public string mimeType;
        public string status;
        public string Url;
        public string data;
        #endregion
    }
}
