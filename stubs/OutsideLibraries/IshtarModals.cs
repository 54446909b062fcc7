// Stand-in for the Ishtar.Modals.Abstractions library (not served by any registry): the interface that BlazorParameter calls.
namespace Ishtar.Modals.Abstractions.Interfaces;

public interface IModalService
{
    Task ShowInfo(string title, string message, string buttonText);
}
