using BlazorModals.Extents;
using BlazorParameter.Front.Services;
using BlazorParameter.Server;
using Bunit;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Radzen;

namespace BlazorParameter.Tests;

/// <summary>
/// The server stand-in in a TestServer, the library's own client on it, and the services that an app registers
/// </summary>
public abstract class ApiContext : BunitContext
{
    protected readonly HttpClient Client;

    protected readonly ParameterFrontService Service;

    /// <summary>
    /// Each test context maps the API on its own app, and MapBlazorParameterApi creates a new
    /// Storage there, so tests don't share entities.
    /// </summary>
    protected ApiContext()
    {
        var builder = WebApplication.CreateBuilder();
        builder.WebHost.UseTestServer();
        var app = builder.Build();
        app.MapBlazorParameterApi();
        // Blocking because a constructor cannot await. The server must be started before
        // GetTestClient.
        app.StartAsync().GetAwaiter().GetResult();
        Client = app.GetTestClient();
        // Built on the test client directly instead of through AddHttpClient, so its requests
        // reach the TestServer.
        Service = new ParameterFrontService(Client);

        // The server answers on other threads: on a loaded machine the default second is short
        DefaultWaitTimeout = TimeSpan.FromSeconds(10);
        // Loose mode lets the modal service's alert call succeed without a prior setup, instead of
        // throwing.
        JSInterop.Mode = JSRuntimeMode.Loose;
        Services.AddRadzenComponents();
        Services.AddBlazorModals();
        // Singleton, so the component and the test use the same client.
        Services.AddSingleton(Service);
    }

    /// <summary>
    /// The message that the modal service showed through window.alert
    /// </summary>
    protected string AlertMessage() => (string)JSInterop.VerifyInvoke("alert").Arguments[0]!;
}
