/*
 * Visitor contracts for reading a loaded page: a visitor receives a document, which yields nodes
 * by id, and both documents and nodes offer Close.
 */
using Common;


#region implements Interface DOMVisitor
namespace Interfaces
{
    public interface IDOMVisitor
    {
        void Visit(IDOMDocument document);
    }

    public interface IDOMDocument
    {
        string GetBaseURL();
        IDOMNode GetElementById(string id);
        string GetTitle();
        void Close();
    }

    public interface IDOMNode
    {
        string GetElementAttribute(string attrName);
        string GetName();

        string GetValue();
        void Close();
    }


}
#endregion
