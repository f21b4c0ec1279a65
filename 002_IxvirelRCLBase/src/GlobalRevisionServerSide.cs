/*
 * Holds a revision fetched over HTTP with the instance's own HttpClient, with no cookie storage.
 * InitRevisionAsync awaits one fetch, so its errors reach the caller. The first call on an
 * instance also starts a background loop that refetches every minute.
 */
namespace Ixvirel.RCL.Base
{
    public class GlobalRevisionServerSide
    {
        private HttpClient _httpClient = new HttpClient();

        private bool isTaskRunning = false;
        public string Revision { get; set; } = "";

        private async Task UpdateRevisionAsync(string apiKey, string env = "")
        {
            string url = "https://tilesservices.webservices.ixvirel.com/api/geojson/revision/{apiKey}?rnd=" + Guid.NewGuid().ToString();
            url = url.Replace("{apiKey}", apiKey);
            if (!string.IsNullOrEmpty(env))
                url += "&env=" + env;
            Revision = await _httpClient.GetStringAsync(url);
        }
        private async Task RunUpdatesAsync(string apiKey, string env = "")
        {
            while (true)
            {
                try
                {
                    await UpdateRevisionAsync(apiKey, env);
                }
                catch (Exception) { }
                await Task.Delay(60000);
            }
        }
        public async Task InitRevisionAsync(string apiKey, string env = "")
        {
            await UpdateRevisionAsync(apiKey, env);
            // The exchange returns the old flag, so only the first call on an instance starts the
            // loop; later calls only refresh Revision.
            if (!Interlocked.Exchange(ref isTaskRunning, true))
            {
#pragma warning disable CS4014
                RunUpdatesAsync(apiKey, env);
#pragma warning restore CS4014
            }
        }
    }
}
