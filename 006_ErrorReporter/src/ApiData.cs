using System.Net.Http;

namespace ErrorReporter
{
    /// <summary>
    /// ApiData class provides the api data to send requests to the api
    /// </summary>
    public static class ApiData
    {
        /// <summary>
        /// Web api path; a caller may point it at another licence service (keep the trailing slash)
        /// </summary>
        public static string Url { get { return url; } set { url = value; } }
        /// <summary>
        /// get the http client to use for api messages
        /// </summary>
        public static HttpClient GetHttpClient()
        {
            // A new client is created on every call, with the ApiKey header added to each request.
            HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.Add("ApiKey", "YOUR_API_KEY");
            return client;
        }
        /// <summary>
        /// address to the api
        /// </summary>
        private static string url = "https://register.licensing.example/api/";
    }
}
