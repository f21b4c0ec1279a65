/*
 * Keeps a revision string for one API key and environment. InitRevisionAsync first reads it from a
 * browser cookie through JavaScript interop and fetches it over HTTP only when the cookie is
 * empty. It then starts RunUpdatesAsync without awaiting it. That loop refetches once a minute,
 * stores the value in Revision and writes it back to the same cookie.
 */
using Microsoft.JSInterop;

namespace Ixvirel.RCL.Base
{
    public class GlobalRevision
    {
        public string Revision { get; set; } = "1";
        private async Task<bool> WriteCookieAsync(IJSRuntime runtime, string name, string value)
        {
            try
            {
                return await runtime.InvokeAsync<bool>("JsRuntime_WriteCookie", name, value);
            }
            catch (Exception)
            {
                return false;
            }
        }

        private async Task<string> GetCookieAsync(IJSRuntime runtime, string name)
        {
            try
            {
                return await runtime.InvokeAsync<string>("JsRuntime_GetCookie", name);
            }
            catch (Exception)
            {
                return "";
            }
        }

        private async Task UpdateRevisionAsync(IJSRuntime runtime, HttpClient httpClient, string apiKey, string env = "")
        {
            // Key example: apiKey "abc" with env "test" gives "ABC_REV_test", and with no env it
            // gives "ABC_REV_".
            string storageKey = apiKey.ToUpper() + "_REV_" + env;
            // The random rnd value gives each request a distinct URL, so an HTTP cache cannot
            // answer with an earlier revision.
            string url = "https://tilesservices.webservices.ixvirel.com/api/geojson/revision/{apiKey}?rnd=" + Guid.NewGuid().ToString();
            url = url.Replace("{apiKey}", apiKey);
            if (!string.IsNullOrEmpty(env))
                url += "&env=" + env;
            Revision = await httpClient.GetStringAsync(url);
            await WriteCookieAsync(runtime, storageKey, Revision);
        }
        private async Task RunUpdatesAsync(IJSRuntime runtime, HttpClient httpClient, string apiKey, string env = "")
        {
            while (true)
            {
                try
                {
                    await UpdateRevisionAsync(runtime, httpClient, apiKey, env);
                }
                catch (Exception) { }
                await Task.Delay(60000);
            }
        }
        public async Task InitRevisionAsync(IJSRuntime runtime, HttpClient httpClient, string apiKey, string env = "")
        {
            string storageKey = apiKey.ToUpper() + "_REV_" + env;
            // A failed cookie read yields an empty string, which forces a fetch; an error in that
            // fetch reaches the caller before the loop is started.
            Revision = await GetCookieAsync(runtime, storageKey);
            if (string.IsNullOrEmpty(Revision))
            {
                await UpdateRevisionAsync(runtime, httpClient, apiKey, env);
            }
#pragma warning disable CS4014
            RunUpdatesAsync(runtime, httpClient, apiKey, env);
#pragma warning restore CS4014
        }
    }
}
