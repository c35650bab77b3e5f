// Stand-in for the Silverlight runtime: the browser page and the client HTTP stack.
using System.Net;

namespace System.Windows.Browser
{
    public static class HtmlPage
    {
        public static readonly HtmlDocument Document = new();

        public static readonly HtmlWindow Window = new();
    }

    public class HtmlDocument
    {
        public Uri DocumentUri { get; set; }
    }

    public class HtmlWindow
    {
        // Standard error stands in for the browser's script error.
        public void Eval(string code) => Console.Error.WriteLine(code);
    }
}

namespace System.Net.Browser
{
    // WebClient copies its headers only into an HttpWebRequest.
    public class WebRequestCreator : IWebRequestCreate
    {
        public static readonly IWebRequestCreate ClientHttp = new WebRequestCreator();

        public WebRequest Create(Uri uri) => WebRequest.CreateHttp(uri);
    }
}
