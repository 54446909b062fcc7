// Stand-in for the BlazorModals library (not served by any registry): the IModalService that an app registers,
// showing the message in the browser with window.alert.
using BlazorModals;
using Ishtar.Modals.Abstractions.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;

namespace BlazorModals
{
    public class ModalService(IJSRuntime jsRuntime) : IModalService
    {
        public async Task ShowInfo(string title, string message, string buttonText)
        {
            await jsRuntime.InvokeVoidAsync("alert", $"{title}\n\n{message}");
        }
    }
}

namespace BlazorModals.Extents
{
    public static class ServiceCollectionExtent
    {
        public static IServiceCollection AddBlazorModals(this IServiceCollection services)
        {
            return services.AddScoped<IModalService, ModalService>();
        }
    }
}
