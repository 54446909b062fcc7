using BlazorParameter.Front.Services;
using BlazorParameter.Server;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.TestHost;

namespace BlazorParameter.Tests;

public static class TestApi
{
    /// <summary>
    /// The server stand-in in a TestServer, and the library's own client on it
    /// </summary>
    public static (ParameterFrontService Service, HttpClient Client) Start()
    {
        var builder = WebApplication.CreateBuilder();
        builder.WebHost.UseTestServer();
        var app = builder.Build();
        app.MapBlazorParameterApi();
        app.StartAsync().GetAwaiter().GetResult();
        var client = app.GetTestClient();
        return (new ParameterFrontService(client), client);
    }
}
