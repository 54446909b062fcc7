/*
 * Calls ParameterFrontService directly against the server provided by ApiContext. The tests cover
 * the add, read, update and delete cycle, header and select data, the document endpoints, and the
 * error for an entity type the server cannot resolve. Document tests mix service calls with raw
 * HttpClient requests built from the service's URLs. The last test builds a type at run time so
 * the server receives a type name it cannot load, and expects one server message from reading,
 * saving and deleting.
 */
using System.Reflection;
using System.Reflection.Emit;
using BlazorParameter.Commons.DataObjects;
using BlazorParameter.Commons.Enums;
using BlazorParameter.Example;
using BlazorParameter.Front.Services;
using ErrorHandler.Abstractions;
using Hydra.Uri.Extents;
using Newtonsoft.Json;

namespace BlazorParameter.Tests;

public class ServiceTests : ApiContext
{
    [Fact]
    public async Task EntitiesAreAddedReadUpdatedAndDeleted()
    {
        await Service.AddOrUpdate(new ParametersFormData<Country>(new Country { Name = "France" }));
        await Service.AddOrUpdate(new ParametersFormData<Country>(new Country { Name = "Italie" }));

        // The read order is not relied on, so names are sorted before they are compared.
        var countries = (await Service.GetParameterEntitiesData<Country>())!.EntitiesData.Select(d => d.Entity).ToList();
        Assert.Equal(["France", "Italie"], countries.Select(c => c.Name).Order());

        var france = countries.Single(c => c.Name == "France");
        // The update reuses the Id read back from the server. The single remaining entity, with
        // France's Id and the new colour, shows that AddOrUpdate modified it rather than adding
        // another.
        france.Color = "rgb(0,0,255)";
        await Service.AddOrUpdate(new ParametersFormData<Country>(france));
        await Service.Delete<Country>(countries.Single(c => c.Name == "Italie").Id);

        var left = Assert.Single((await Service.GetParameterEntitiesData<Country>())!.EntitiesData);
        Assert.Equal((france.Id, "rgb(0,0,255)"), (left.Entity.Id, left.Entity.Color));
    }

    [Fact]
    public async Task HeaderAndSelectValuesReachTheCaller()
    {
        await Service.AddOrUpdate(new ParametersFormData<Country>(new Country { Name = "Espagne" }));

        var header = await Service.GetParameterHeaderData<City>();
        var countryColumn = header.Columns.Single(c => c.PropertyName == nameof(City.CountryId));
        // Name is the display name, and it is the same key GetSelectValues takes below. ChildsData
        // is keyed by the child type's full name and yields the linking property.
        Assert.Equal(("Pays", EParameterType.Entity), (countryColumn.Name, countryColumn.EParameterType));
        Assert.Equal(nameof(City.CountryId), (await Service.GetParameterHeaderData<Country>()).ChildsData[typeof(City).FullName!]);

        var values = await Service.GetSelectValues<City>("Pays");
        Assert.Equal("Espagne", Assert.Single(values!).Value);
    }

    [Fact]
    public async Task DocumentIsUploadedDownloadedAndDeleted()
    {
        // The upload URL is the service's document address extended with the Country type's full
        // name and its assembly's full name.
        var url = Service.GetAddDocumentUrl().Combine(false, typeof(Country).FullName!, typeof(Country).Assembly.FullName!).ToString();
        // The bytes "drapeau" are sent under the field name file with the name drapeau.txt. Both
        // the content and the name are checked again on download.
        var form = new MultipartFormDataContent { { new ByteArrayContent("drapeau"u8.ToArray()), "file", "drapeau.txt" } };

        var upload = await Client.PostAsync(url, form);
        // The response body is a JSON string, so it is deserialized to get the bare document id.
        var id = JsonConvert.DeserializeObject<string>(await upload.Content.ReadAsStringAsync())!;

        var download = await Client.GetAsync(Service.GetDownloadUri(id));
        Assert.Equal(("drapeau", "drapeau.txt"), (await download.Content.ReadAsStringAsync(), download.Content.Headers.ContentDisposition!.FileName));

        await Service.DeleteDocument(id);
        // Once the document is deleted, the same download URI must answer 404.
        Assert.Equal(System.Net.HttpStatusCode.NotFound, (await Client.GetAsync(Service.GetDownloadUri(id))).StatusCode);
    }

    [Fact]
    public async Task UnknownEntityTypeThrowsTheServerMessage()
    {
        // Un type que le serveur ne peut pas charger : une sous-classe de Country dans une assembly dynamique
        var module = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("Unknown"), AssemblyBuilderAccess.Run).DefineDynamicModule("Unknown");
        // Country as base and a public parameterless constructor let the type satisfy the
        // service's generic constraints and be created by Activator.
        var unknown = module.DefineType("Unknown.Entity", TypeAttributes.Public, typeof(Country));
        unknown.DefineDefaultConstructor(MethodAttributes.Public);
        var type = unknown.CreateType();
        // The type exists only at run time, so each service method is closed over it by reflection
        // and its returned Task is awaited.
        Task Call(string name, params object[] args) => (Task)typeof(ParameterFrontService).GetMethod(name)!.MakeGenericMethod(type).Invoke(Service, args)!;

        // Lecture, enregistrement et suppression lèvent chacun l'erreur du serveur
        foreach (var call in new Func<Task>[]
                 {
                     () => Call(nameof(ParameterFrontService.GetParameterHeaderData)),
                     () => Call(nameof(ParameterFrontService.AddOrUpdate), Activator.CreateInstance(typeof(ParametersFormData<>).MakeGenericType(type), Activator.CreateInstance(type))!),
                     () => Call(nameof(ParameterFrontService.Delete), "1")
                 })
        {
            // Each call must throw ErrorDataException carrying the server message, which names the
            // type by its full name, Unknown.Entity.
            var exception = await Assert.ThrowsAsync<ErrorDataException>(call);
            Assert.Equal("L'entité Unknown.Entity est inconnue", exception.CustomErrorData.Message);
        }
    }
}
