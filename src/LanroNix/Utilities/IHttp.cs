using System.Collections.Generic;

namespace LanroNix.Utilities
{
    /// <summary>
    /// Answers a request once: (200, body) on success, (-1, "") on failure or timeout.
    /// </summary>
    public delegate void HttpResponseDelegate(int status, string responseBody);

    /// <summary>
    /// Asynchronous string requests; each answers once through its delegate.
    /// </summary>
    public interface IHttp
    {
        void Get(string url, HttpResponseDelegate responseDelegate);

        void Post(string url, string body, HttpResponseDelegate responseDelegate);

        void Post(string url, string body, HttpResponseDelegate responseDelegate, Dictionary<string, string> headers);

        void Post(string url, string body, ITimer timer, HttpResponseDelegate responseDelegate);

        void Post(string url, string body, ITimer timer, HttpResponseDelegate responseDelegate, Dictionary<string, string> headers);
    }
}
