// Stand-in for the ErrorHandler library (not served by any registry): only the members that BlazorParameter calls.
using ErrorHandler.Abstractions;
using Ishtar.Modals.Abstractions.Interfaces;

namespace ErrorHandler.Abstractions
{
    public class ErrorData
    {
        /// <summary>
        /// L'erreur est prévue et son message peut être montré
        /// </summary>
        public bool Gere { get; set; }

        public string Message { get; set; }
    }

    public class ErrorDataException(ErrorData customErrorData) : Exception(customErrorData.Message)
    {
        public ErrorData CustomErrorData { get; } = customErrorData;
    }
}

namespace ErrorHandler.Blazor.Extents
{
    public static class ModalServiceExtent
    {
        public static Task ShowError(this IModalService modalService, ErrorData errorData, string title)
        {
            return modalService.ShowInfo(title, errorData.Message, "Ok");
        }
    }
}
