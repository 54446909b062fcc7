// Stand-in for the Hydra library (not served by any registry): only the members that BlazorParameter calls.
using System.ComponentModel;
using System.Net.Http.Json;
using System.Reflection;
using ErrorHandler.Abstractions;
using Hydra.Http.Body;
using Hydra.Uri.Extents;

namespace Hydra.Http
{
    public class RequestBuilder
    {
        private readonly HttpRequestMessage _request = new();

        private System.Uri _url;

        private Dictionary<string, string> _parameters = new();

        public static RequestBuilder Create() => new();

        public RequestBuilder SetUrl(System.Uri url) { _url = url; return this; }

        public RequestBuilder SetUrlParameters(Dictionary<string, string> parameters) { _parameters = parameters; return this; }

        public RequestBuilder SetMethod(HttpMethod method) { _request.Method = method; return this; }

        public RequestBuilder SetBody(JsonBody body) { _request.Content = body.Content; return this; }

        public HttpRequestMessage Build()
        {
            _request.RequestUri = _url.Combine(_parameters, false);
            return _request;
        }
    }
}

namespace Hydra.Http.Body
{
    /// <summary>
    /// Corps JSON de la valeur donnée (une chaîne part en chaîne JSON)
    /// </summary>
    public class JsonBody(object value)
    {
        public HttpContent Content { get; } = JsonContent.Create(value, value.GetType());
    }
}

namespace Hydra.Http.Extents
{
    public static class HttpResponseMessageExtent
    {
        /// <summary>
        /// Le corps de la réponse en T ; une réponse en erreur lève ErrorDataException avec l'ErrorData du corps
        /// </summary>
        public static async Task<T> ReadJsonContent<T>(this HttpResponseMessage response)
        {
            if (!response.IsSuccessStatusCode)
            {
                throw new ErrorDataException(await response.Content.ReadFromJsonAsync<ErrorData>());
            }
            return await response.Content.ReadFromJsonAsync<T>();
        }
    }
}

namespace Hydra.Uri.Extents
{
    public static class UriExtent
    {
        public static System.Uri Combine(this System.Uri uri, bool endWithSlash, params string[] segments)
        {
            return uri.Combine(new Dictionary<string, string>(), endWithSlash, segments);
        }

        /// <summary>
        /// Ajoute les segments échappés au chemin, puis les paramètres en query string
        /// </summary>
        public static System.Uri Combine(this System.Uri uri, Dictionary<string, string> parameters, bool endWithSlash, params string[] segments)
        {
            var path = string.Join("/", segments.Select(System.Uri.EscapeDataString).Prepend(uri.GetLeftPart(UriPartial.Path).TrimEnd('/')));
            var query = string.Join("&", parameters.Select(p => $"{System.Uri.EscapeDataString(p.Key)}={System.Uri.EscapeDataString(p.Value)}"));
            return new System.Uri(path + (endWithSlash ? "/" : "") + (query == "" ? "" : "?" + query));
        }
    }
}

namespace Hydra.Enum.Helpers
{
    public static class EnumHelper
    {
        public static IEnumerable<System.Enum> GetValuesOrdered(Type enumType)
        {
            return System.Enum.GetValues(enumType).Cast<System.Enum>().Order();
        }
    }
}

namespace Hydra.Enum.Extents
{
    public static class EnumExtent
    {
        /// <summary>
        /// Le texte de [Description], sinon le nom
        /// </summary>
        public static string GetDescription(this System.Enum value)
        {
            return value.GetType().GetField(value.ToString())?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? value.ToString();
        }
    }
}
