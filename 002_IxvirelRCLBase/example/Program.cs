/*
 * Boots the example WebAssembly app, mounting MapPage at #app with an HttpClient rooted at the
 * host address.
 */
using Ixvirel.RCL.Base.Example;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;

var builder = WebAssemblyHostBuilder.CreateDefault(args);
builder.RootComponents.Add<MapPage>("#app");
builder.Services.AddScoped(sp => new HttpClient { BaseAddress = new Uri(builder.HostEnvironment.BaseAddress) });
await builder.Build().RunAsync();
