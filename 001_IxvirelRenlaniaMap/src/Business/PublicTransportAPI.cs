/*
 * Fetches the departures for one station and track from the public transport service and turns the
 * returned JSON array into Departure objects, using the HttpClient passed in by the caller.
 */
using Ixvirel.Renlania.Map.Data;
using Ixvirel.Renlania.Map.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Ixvirel.Renlania.Map.Business
{
    public class PublicTransportAPI
    {
        private HttpClient HttpClient { get; }

        public PublicTransportAPI(HttpClient HttpClient)
        {
            this.HttpClient = HttpClient;
        }

        public async Task<List<Departure>> GetAsync(string stationID, string track)
        {
            string url = "https://app-services.example/PublicTransport?stationID=" + stationID + "&track=" + track;
            return JsonConvert.DeserializeObject<List<Departure>>(await HttpClient.GetStringAsync(url));
        }
    }
}
