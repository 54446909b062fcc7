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

public class ServiceTests
{
    private readonly (ParameterFrontService Service, HttpClient Client) _api = TestApi.Start();

    [Fact]
    public async Task EntitiesAreAddedReadUpdatedAndDeleted()
    {
        var service = _api.Service;
        await service.AddOrUpdate(new ParametersFormData<Country>(new Country { Name = "France" }));
        await service.AddOrUpdate(new ParametersFormData<Country>(new Country { Name = "Italie" }));

        var countries = (await service.GetParameterEntitiesData<Country>())!.EntitiesData.Select(d => d.Entity).ToList();
        Assert.Equal(["France", "Italie"], countries.Select(c => c.Name).Order());

        var france = countries.Single(c => c.Name == "France");
        france.Color = "rgb(0,0,255)";
        await service.AddOrUpdate(new ParametersFormData<Country>(france));
        await service.Delete<Country>(countries.Single(c => c.Name == "Italie").Id);

        var left = Assert.Single((await service.GetParameterEntitiesData<Country>())!.EntitiesData);
        Assert.Equal((france.Id, "rgb(0,0,255)"), (left.Entity.Id, left.Entity.Color));
    }

    [Fact]
    public async Task HeaderAndSelectValuesReachTheCaller()
    {
        var service = _api.Service;
        await service.AddOrUpdate(new ParametersFormData<Country>(new Country { Name = "Espagne" }));

        var header = await service.GetParameterHeaderData<City>();
        var countryColumn = header.Columns.Single(c => c.PropertyName == nameof(City.CountryId));
        Assert.Equal(("Pays", EParameterType.Entity), (countryColumn.Name, countryColumn.EParameterType));
        Assert.Equal(nameof(City.CountryId), (await service.GetParameterHeaderData<Country>()).ChildsData[typeof(City).FullName!]);

        var values = await service.GetSelectValues<City>("Pays");
        Assert.Equal("Espagne", Assert.Single(values!).Value);
    }

    [Fact]
    public async Task DocumentIsUploadedDownloadedAndDeleted()
    {
        var service = _api.Service;
        var url = service.GetAddDocumentUrl().Combine(false, typeof(Country).FullName!, typeof(Country).Assembly.FullName!).ToString();
        var form = new MultipartFormDataContent { { new ByteArrayContent("drapeau"u8.ToArray()), "file", "drapeau.txt" } };

        var upload = await _api.Client.PostAsync(url, form);
        var id = JsonConvert.DeserializeObject<string>(await upload.Content.ReadAsStringAsync())!;

        var download = await _api.Client.GetAsync(service.GetDownloadUri(id));
        Assert.Equal(("drapeau", "drapeau.txt"), (await download.Content.ReadAsStringAsync(), download.Content.Headers.ContentDisposition!.FileName));

        await service.DeleteDocument(id);
        Assert.Equal(System.Net.HttpStatusCode.NotFound, (await _api.Client.GetAsync(service.GetDownloadUri(id))).StatusCode);
    }

    [Fact]
    public async Task UnknownEntityTypeThrowsTheServerMessage()
    {
        // Un type que le serveur ne peut pas charger : une sous-classe de Country dans une assembly dynamique
        var module = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("Unknown"), AssemblyBuilderAccess.Run).DefineDynamicModule("Unknown");
        var unknown = module.DefineType("Unknown.Entity", TypeAttributes.Public, typeof(Country));
        unknown.DefineDefaultConstructor(MethodAttributes.Public);
        var getHeader = typeof(ParameterFrontService).GetMethod(nameof(ParameterFrontService.GetParameterHeaderData))!.MakeGenericMethod(unknown.CreateType());

        var exception = await Assert.ThrowsAsync<ErrorDataException>(() => (Task<ParameterHeaderData>)getHeader.Invoke(_api.Service, null)!);

        Assert.Equal("L'entité Unknown.Entity est inconnue", exception.CustomErrorData.Message);
    }
}
