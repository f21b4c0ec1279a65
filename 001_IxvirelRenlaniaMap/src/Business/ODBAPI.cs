/*
 * Fetches an entry from the ODB service by type and name and returns its JSON object as a
 * string-to-string dictionary, using the HttpClient passed in by the caller.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Ixvirel.Renlania.Map.Business
{
    public class ODBAPI
    {
        private HttpClient HttpClient { get; }

        public ODBAPI(HttpClient HttpClient)
        {
            this.HttpClient = HttpClient;
        }

        public async Task<Dictionary<string, string>> GetAsync(string type, string name)
        {
            string url = "https://app-services.example/ODB?type=" + type + "&name=" + name;
            return JsonConvert.DeserializeObject<Dictionary<string, string>>(await HttpClient.GetStringAsync(url));
        }
    }
}
