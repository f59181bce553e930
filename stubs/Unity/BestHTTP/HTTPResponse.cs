// Stand-in for BestHTTP's HTTPResponse (namespace BestHTTP): the answer handed to a request's callback,
// with the members src/ServerManager.cs reads (StatusCode, Message, DataAsText).
using System.Text;

namespace BestHTTP
{
    public class HTTPResponse
    {
        private readonly byte[] data;
        private string dataAsText;

        public HTTPResponse(int statusCode, string message, byte[] data)
        {
            StatusCode = statusCode;
            Message = message;
            this.data = data ?? new byte[0];
        }

        public int StatusCode { get; private set; }

        /// <summary>The status line's reason phrase, e.g. "OK".</summary>
        public string Message { get; private set; }

        /// <summary>The body as UTF-8 text.</summary>
        public string DataAsText
        {
            get { return dataAsText ?? (dataAsText = Encoding.UTF8.GetString(data)); }
        }
    }
}
