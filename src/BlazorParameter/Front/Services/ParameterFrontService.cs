/*
 * Acts as a client-side proxy for a server API rooted at api/BlazorParameter under the
 * HttpClient's base address. Each generic method identifies the entity type T by sending its full
 * type name and its assembly's full name as query parameters. It then builds a request with
 * RequestBuilder and sends it through the shared HttpClient. Reads deserialize the JSON response,
 * while writes and deletes turn a non-success status into ErrorDataException. The document helpers
 * for downloading and adding return URIs instead of sending requests, so the caller performs the
 * transfer.
 */
using System.Net.Http.Json;
using BlazorParameter.Commons.DataObjects;
using BlazorParameter.Commons.Interfaces;
using ErrorHandler.Abstractions;
using Hydra.Http;
using Hydra.Http.Body;
using Hydra.Http.Extents;
using Hydra.Uri.Extents;

namespace BlazorParameter.Front.Services;

public class ParameterFrontService
{
    /// <summary>
    /// The injected client is the only state; its BaseAddress is the root from which every URI in
    /// this class is built.
    /// </summary>
    HttpClient httpClient;

    public ParameterFrontService(HttpClient httpClient)
    {
        this.httpClient = httpClient;
    }

    public async Task<ParameterHeaderData> GetParameterHeaderData<T>() where T : class, IParametrable, new()
    {
        // EntityName plus AssemblyName let the server resolve T by name; the assembly's full name
        // carries its version, culture and public key token, not just its simple name.
        var parameters = new Dictionary<string, string>
        {
            { "EntityName", typeof(T).FullName!},
            { "AssemblyName", typeof(T).Assembly.FullName!}
        };

        var uri = GetBaseBlazorParameterUri().Combine(false, "GetParameterHeaderData");


        var request = RequestBuilder.Create()
            .SetUrl(uri)
            .SetUrlParameters(parameters)
            .SetMethod(HttpMethod.Get);
        

        var response = await httpClient.SendAsync(request.Build());
        // The status code is not checked here, unlike in AddOrUpdate and Delete; the body is read
        // directly as ParameterHeaderData.
        return  await response.ReadJsonContent<ParameterHeaderData>();
    }
    
    public async Task<ParameterEntitiesData<T>?> GetParameterEntitiesData<T>() where T : class, IParametrable, new()
    {
        var parameters = new Dictionary<string, string>
        {
            { "EntityName", typeof(T).FullName!},
            { "AssemblyName", typeof(T).Assembly.FullName!}
        };

        var uri = GetBaseBlazorParameterUri().Combine(false, "GetParameterEntitiesData");


        var request = RequestBuilder.Create()
            .SetUrl(uri)
            .SetUrlParameters(parameters)
            .SetMethod(HttpMethod.Get);


        var response = await httpClient.SendAsync(request.Build());
        return  await response.ReadJsonContent<ParameterEntitiesData<T>>();
    }
    
    /// <summary>
    /// Adds displayName to the usual type-identifying parameters and expects a string-to-string map
    /// back, which may be null.
    /// </summary>
    public async Task<Dictionary<string,string>?> GetSelectValues<T>(string displayName) where T : class, IParametrable, new()
    {
        var parameters = new Dictionary<string, string>
        {
            { "EntityName", typeof(T).FullName!},
            { "AssemblyName", typeof(T).Assembly.FullName!},
            {"displayName",displayName}
        };

        var uri = GetBaseBlazorParameterUri().Combine(false, "GetSelectValues");


        var request = RequestBuilder.Create()
            .SetUrl(uri)
            .SetUrlParameters(parameters)
            .SetMethod(HttpMethod.Get);


        var response = await httpClient.SendAsync(request.Build());
        return  await response.ReadJsonContent<Dictionary<string,string>>();
    }
    
    
    public async Task AddOrUpdate<T>(ParametersFormData<T> data) where T : class, IParametrable, new()
    {
        var parameters = new Dictionary<string, string>
        {
            { "EntityName", typeof(T).FullName!},
            { "AssemblyName", typeof(T).Assembly.FullName!},
        };

        var uri = GetBaseBlazorParameterUri().Combine(false, "AddOrUpdate");

        // The payload is the already serialized object held by the form data, sent as-is rather
        // than serialized again here.
        var body = new JsonBody(data.SerializedObject);


        var request = RequestBuilder.Create()
            .SetUrl(uri)
            .SetUrlParameters(parameters)
            .SetBody(body)
            .SetMethod(HttpMethod.Post);


        var response = await httpClient.SendAsync(request.Build());
        // A failed save surfaces to the caller as ErrorDataException carrying the server's
        // ErrorData.
        await ThrowIfError(response);
    }
    
    /// <summary>
    /// The entity to delete is named only by its string id, sent as a query parameter on an HTTP
    /// DELETE.
    /// </summary>
    public async Task Delete<T>(string entityId) where T : class, IParametrable, new()
    {
        var parameters = new Dictionary<string, string>
        {
            { "EntityName", typeof(T).FullName!},
            { "AssemblyName", typeof(T).Assembly.FullName!},
            { "entityId", entityId},
        };

        var uri = GetBaseBlazorParameterUri().Combine(false, "Delete");


        var request = RequestBuilder.Create()
            .SetUrl(uri)
            .SetUrlParameters(parameters)
            .SetMethod(HttpMethod.Delete);


        var response = await httpClient.SendAsync(request.Build());
        await ThrowIfError(response);
    }
    
    /// <summary>
    /// This method is not generic, so documents are addressed only by their id, with no entity or
    /// assembly name.
    /// </summary>
    public async Task DeleteDocument(string idDocument)
    {
        var parameters = new Dictionary<string, string>
        {
            { "idDocument", idDocument},
        };

        var uri = GetBaseBlazorParameterUri().Combine(false, "DeleteDocument");


        var request = RequestBuilder.Create()
            .SetUrl(uri)
            .SetUrlParameters(parameters)
            .SetMethod(HttpMethod.Delete);


        var response = await httpClient.SendAsync(request.Build());
        await ThrowIfError(response);
    }
    
    public Uri GetDownloadUri(string idDocument)
    {
        var parameters = new Dictionary<string, string>
        {
            { "idDocument", idDocument},
        };

        // The id is built into the URI itself, not sent with a request, because the caller uses
        // this URI directly to fetch the document.
        return GetBaseBlazorParameterUri().Combine(parameters, false, "GetDocument");
    }
    
    public Uri GetAddDocumentUrl()
    {
        // This URI carries no parameters, and no request is sent from here; the caller posts the
        // document to it.
        return GetBaseBlazorParameterUri().Combine(false, "AddDocument");
    }
    
    /// <summary>
    /// Une réponse en erreur lève ErrorDataException avec l'ErrorData du corps
    /// </summary>
    private static async Task ThrowIfError(HttpResponseMessage response)
    {
        if (!response.IsSuccessStatusCode)
            throw new ErrorDataException(await response.Content.ReadFromJsonAsync<ErrorData>());
    }

    private Uri GetBaseBlazorParameterUri()
    {
        // BaseAddress must be set before any call; the null-forgiving operator only silences the
        // compiler warning.
        return httpClient.BaseAddress!.Combine(false, "api", "BlazorParameter");
    }

}
