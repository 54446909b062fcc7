using BlazorModals.Extents;
using BlazorParameter.Example;
using BlazorParameter.Front.Services;
using BlazorParameter.Server;
using Radzen;

var builder = WebApplication.CreateBuilder(args);

// Les fichiers de Radzen et de Blazor servis depuis la sortie de build, quel que soit l'environnement
builder.WebHost.UseStaticWebAssets();

builder.Services.AddRazorComponents().AddInteractiveServerComponents();
builder.Services.AddRadzenComponents();
builder.Services.AddBlazorModals();
// Le client appelle l'API servie par cette même application
builder.Services.AddHttpClient<ParameterFrontService>(client => client.BaseAddress = new Uri(builder.Configuration["Urls"]!));

var app = builder.Build();

app.UseAntiforgery();
app.MapStaticAssets();
app.MapBlazorParameterApi();
app.MapRazorComponents<App>().AddInteractiveServerRenderMode();

app.Run();
