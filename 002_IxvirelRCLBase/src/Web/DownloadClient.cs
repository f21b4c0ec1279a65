/*
 * Returns the body of a GET request to url, read as a string through the given HttpClient.
 */
using System.Net.Http;

namespace Ixvirel.RCL.Base.Web
{
    public class DownloadClient
    {
        public static async Task<string> GetStringAsync(HttpClient client, string url, CacheMethode methode)
        {
            return await client.GetStringAsync(url);
        }
    }
}
