/*
 * Receives the content of a response, or its error, each as ResponseContentData.
 */
namespace Interfaces
{
    public interface IContentFilter
    {
        void NotifyResponseContent(ResponseContentData data);
        void NotifyResponseError(ResponseContentData data);
    }
}
