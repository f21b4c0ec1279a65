/*
 * Starts the Blazor WebAssembly app by mounting App on #app and HeadOutlet after head, registering
 * user settings and revision state as singletons, registering HTTP and API helpers per scope, then
 * running the host.
 */
using Ixvirel.Renlania.Map.Business;
using Ixvirel.Renlania.Map.Data;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;

namespace Ixvirel.Renlania.Map
{
    public class Program
    {
        public static async Task Main(string[] args)
        {
            var builder = WebAssemblyHostBuilder.CreateDefault(args);
            builder.RootComponents.Add<App>("#app");
            builder.RootComponents.Add<HeadOutlet>("head::after");


            builder.Services.AddScoped<HttpClient>();

            builder.Services.AddSingleton<UserSettings>();
            builder.Services.AddSingleton<Ixvirel.RCL.Base.GlobalRevisionServerSide>();


            // Registered after the parameterless HttpClient, so a single injected HttpClient
            // resolves to this one, which carries the app's base address.
            builder.Services.AddScoped(sp => new HttpClient { BaseAddress = new Uri(builder.HostEnvironment.BaseAddress) });
            builder.Services.AddScoped<ODBAPI>();
            builder.Services.AddScoped<PublicTransportAPI>();
            builder.Services.AddScoped<Ixvirel.Renlania.Map.Pages.Map.Data.MapUtils>();

            await builder.Build().RunAsync();
        }
    }
}
