/*
 * Fetches a page's body as a string, either through the shared client from Globals or through a
 * short-lived client that can route over a proxy with credentials. Both overloads catch every
 * exception, write its message to the console and return null, so callers must check for null.
 */
using System.Net.Http;

namespace ElvaLix.Classes
{
    static public class Functions
    {
        /// <summary>
        /// Takes the client from Globals when the class is first used, so it shares that client's
        /// settings and connection pool.
        /// </summary>
        static private HttpClient _client = Globals.Client;

        static public async Task<string> GetWebPageData(string url)
        {
            try
            {
                return await _client.GetStringAsync(url);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error in GetWebPageData: " + ex.Message);
                return null; // Or return an appropriate error value
            }
        }

        /// <summary>
        /// Builds a new handler and client per call so the proxy setting applies only to this
        /// request. With a null proxy the handler keeps its default proxy behaviour.
        /// </summary>
        static public async Task<string> GetWebPageData(string url, Proxy proxy)
        {
            using (var handler = new HttpClientHandler())
            {
                if (proxy != null)
                {
                    handler.UseProxy = true;
                    handler.Proxy = proxy.GetProxy();
                }
                try
                {
                    // Passing false leaves the handler's disposal to the outer using block.
                    using (var proxyClient = new HttpClient(handler, false))
                    {
                        return await proxyClient.GetStringAsync(url);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error in GetWebPageData: " + ex.Message);
                    return null; // Or return an appropriate error value
                }
            }
        }

        public class Proxy
        {
            public string Host { get; set; }
            public int Port { get; set; }
            public string Login { get; set; }
            public string Password { get; set; }
            /// <summary>
            /// Returns a new WebProxy on each call, with credentials built from Login and Password.
            /// </summary>
            public System.Net.WebProxy GetProxy()
            {
                var proxy = new System.Net.WebProxy(Host, Port);
                proxy.Credentials = new System.Net.NetworkCredential(Login, Password);
                return proxy;
            } 
        }
    }
}
