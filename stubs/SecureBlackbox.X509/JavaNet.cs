// Stands in for the Android Java.Net classes CertValidation downloads through (URL, HttpURLConnection): no Android
// runtime here. The same GET with the connect/read timeouts, over HttpClient.
namespace Java.Net
{
    public class URL
    {
        private readonly string _spec;
        public URL(string spec) { _spec = spec; }
        public URLConnection OpenConnection() => new HttpURLConnection(_spec);
    }

    public class URLConnection { }

    public class HttpURLConnection : URLConnection
    {
        private readonly string _url;
        private HttpResponseMessage _response;
        internal HttpURLConnection(string url) { _url = url; }

        public int ConnectTimeout { get; set; }
        public int ReadTimeout { get; set; }
        public string RequestMethod { get; set; } = "GET";

        public void Connect()
        {
            var http = new HttpClient { Timeout = TimeSpan.FromMilliseconds(ConnectTimeout + ReadTimeout) };
            _response = http.Send(new HttpRequestMessage(new HttpMethod(RequestMethod), _url));
        }

        public int ResponseCode => (int)_response.StatusCode;

        /// <summary>The body; like the platform's, it throws on an error status.</summary>
        public Stream InputStream => _response.EnsureSuccessStatusCode().Content.ReadAsStream();
    }
}
