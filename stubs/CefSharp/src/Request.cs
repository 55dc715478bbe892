// Stand-in for the browser engine library CefSharp (assembly CefSharp): a request as the
// handlers see it, and the page's DOM as a DOM visitor reads it (title, base address, elements
// by id, read from the page's markup).
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;

namespace CefSharp
{
    internal sealed class Request : IRequest
    {
        internal Request(string url, string method)
        {
            Url = url;
            Method = method;
            Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }

        public string Url { get; private set; }
        public string Method { get; private set; }
        internal Dictionary<string, string> Headers { get; private set; }

        /// <summary>
        /// A copy: changes count only once they are handed to SetHeaders.
        /// </summary>
        public IDictionary<string, string> GetHeaders()
        {
            return new Dictionary<string, string>(Headers, StringComparer.OrdinalIgnoreCase);
        }

        public void SetHeaders(IDictionary<string, string> headers)
        {
            Headers = new Dictionary<string, string>(headers, StringComparer.OrdinalIgnoreCase);
        }
    }

    internal sealed class RequestResponse : IRequestResponse
    {
        internal RequestResponse(IRequest request)
        {
            Request = request;
        }

        public IRequest Request { get; private set; }
    }

    internal sealed class HtmlDocument : IDOMDocument
    {
        private readonly string m_url;
        private readonly string m_html;

        internal HtmlDocument(string url, string html)
        {
            m_url = url;
            m_html = html ?? String.Empty;
        }

        public string GetTitle()
        {
            Match m = Regex.Match(m_html, @"<title[^>]*>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value).Trim() : String.Empty;
        }

        public string GetBaseURL()
        {
            Match m = Regex.Match(m_html, @"<base\s[^>]*href\s*=\s*[""']([^""']*)[""']", RegexOptions.IgnoreCase);
            return m.Success ? m.Groups[1].Value : m_url;
        }

        public IDOMNode GetElementById(string id)
        {
            Match m = Regex.Match(m_html, @"<([A-Za-z][\w-]*)(\s[^>]*\bid\s*=\s*[""']" + Regex.Escape(id) + @"[""'][^>]*)>", RegexOptions.IgnoreCase);
            if (m.Success == false) { return null; }
            string name = m.Groups[1].Value;
            int start = m.Index + m.Length;
            int end = m_html.IndexOf("</" + name, start, StringComparison.OrdinalIgnoreCase);
            string inner = end < 0 ? String.Empty : m_html.Substring(start, end - start);
            return new HtmlNode(name, m.Groups[2].Value, inner);
        }
    }

    internal sealed class HtmlNode : IDOMNode
    {
        private readonly string m_name;
        private readonly string m_attributes;
        private readonly string m_inner;

        internal HtmlNode(string name, string attributes, string inner)
        {
            m_name = name;
            m_attributes = attributes;
            m_inner = inner;
        }

        public string GetElementAttribute(string name)
        {
            Match m = Regex.Match(m_attributes, @"\b" + Regex.Escape(name) + @"\s*=\s*(""([^""]*)""|'([^']*)')", RegexOptions.IgnoreCase);
            if (m.Success == false) { return String.Empty; }
            return WebUtility.HtmlDecode(m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value);
        }

        public string GetName()
        {
            return m_name.ToUpperInvariant();
        }

        /// <summary>
        /// The element's text, without its markup.
        /// </summary>
        public string GetValue()
        {
            return WebUtility.HtmlDecode(Regex.Replace(m_inner, "<[^>]*>", String.Empty)).Trim();
        }
    }
}
