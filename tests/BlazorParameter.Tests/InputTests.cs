/*
 * Exercises each input kind that ParameterInputFactory can render, driving the rendered markup
 * with bUnit events and then checking the entity held by ParameterEntityData. Every test goes
 * through RenderInput, which builds a single header column from a parameter type and a property
 * name. The factory therefore chooses its component from that column alone. Entity and error cases
 * depend on the server reached through the inherited ApiContext, which is either seeded through
 * Service or expected to report a failure through the alert message.
 */
using BlazorParameter.Commons.DataObjects;
using BlazorParameter.Commons.Enums;
using BlazorParameter.Example;
using BlazorParameter.Front.Components.Inputs;
using Bunit;
using Microsoft.AspNetCore.Components.Web;
using Radzen;
using Radzen.Blazor;

namespace BlazorParameter.Tests;

public class InputTests : ApiContext
{
    /// <summary>
    /// Builds the one header column the factory reads. The name defaults to empty and matters only
    /// where the column name is itself a key: entity option lists, foreign document names and the
    /// server error text. DocTypes is fixed to ".txt" for every test.
    /// </summary>
    private IRenderedComponent<ParameterInputFactory<T>> RenderInput<T>(ParameterEntityData<T> data, EParameterType type, string propertyName, string name = "")
        where T : class, BlazorParameter.Commons.Interfaces.IParametrable, new() =>
        Render<ParameterInputFactory<T>>(p => p
            .Add(x => x.EntityData, data)
            .Add(x => x.HeaderData, new ParameterHeaderData.ParameterHeaderColumn { Name = name, PropertyName = propertyName, EParameterType = type, DocTypes = ".txt" }));

    [Fact]
    public void TextInputWritesTypedTextToEntity()
    {
        var data = new ParameterEntityData<City>();
        var input = RenderInput(data, EParameterType.Text, nameof(City.Name)).Find("input.parameter-input-text");

        // The key-up event is raised after the value is typed, so the entity is checked only once
        // both events have been handled.
        input.Input("Lyon");
        input.KeyUp("n");

        Assert.Equal("Lyon", data.Entity.Name);
    }

    [Fact]
    public void CheckBoxInputWritesCheckedToEntity()
    {
        var data = new ParameterEntityData<City>();

        RenderInput(data, EParameterType.CheckBox, nameof(City.IsCapital)).Find("div.parameter-input-checkbox").Click();

        Assert.True(data.Entity.IsCapital);
    }

    [Fact]
    public void ColorInputWritesPickedColorToEntity()
    {
        var data = new ParameterEntityData<Country>();

        // Only the picker's hex field is typed into, with 0000FF. The entity then holds the
        // picker's rgb form, rgb(0, 0, 255), not the typed hex text.
        RenderInput(data, EParameterType.Color, nameof(Country.Color)).Find("input[aria-label=Hex]").Input("0000FF");

        Assert.Equal("rgb(0, 0, 255)", data.Entity.Color);
    }

    [Fact]
    public void DateInputWritesTypedDateToEntity()
    {
        var data = new ParameterEntityData<City>();

        // The date is typed day first, so 14/07/1800 must land as 14 July 1800.
        RenderInput(data, EParameterType.Date, nameof(City.Foundation)).Find("input.parameter-input-date").Change("14/07/1800");

        Assert.Equal(new DateTime(1800, 7, 14), data.Entity.Foundation);
    }

    [Fact]
    public async Task EnumInputListsDescriptionsAndWritesChosenValue()
    {
        var data = new ParameterEntityData<City>();
        var cut = RenderInput(data, EParameterType.Enum, nameof(City.Size));

        // Options are compared in order by aria-label, which carries each enum value's description
        // rather than its member name. Choosing "Grande ville" must then store CitySize.City.
        Assert.Equal(["Village", "Petite ville", "Grande ville"], cut.FindAll("li.rz-dropdown-item").Select(li => li.GetAttribute("aria-label")));
        await cut.Find("li[aria-label='Grande ville']").ClickAsync(new MouseEventArgs());

        Assert.Equal(CitySize.City, data.Entity.Size);
    }

    /// <summary>
    /// A type whose enum property is nullable, used to check the enum input while the bound value
    /// still starts as null.
    /// </summary>
    public class District : BlazorParameter.Commons.Interfaces.IParametrable
    {
        public string Id { get; set; }

        public CitySize? Size { get; set; }
    }

    [Fact]
    public async Task EnumInputOnUnsetNullableValueListsAndWritesChosenValue()
    {
        var data = new ParameterEntityData<District>();

        // With Size still null, the dropdown must still list every option, and clicking "Petite
        // ville" must store CitySize.Town.
        await RenderInput(data, EParameterType.Enum, nameof(District.Size)).Find("li[aria-label='Petite ville']").ClickAsync(new MouseEventArgs());

        Assert.Equal(CitySize.Town, data.Entity.Size);
    }

    [Fact]
    public async Task EntityInputListsServerLabelsAndWritesChosenId()
    {
        // Seeds exactly one country, so the option list has a single entry whose server Id can be
        // compared afterwards.
        await Service.AddOrUpdate(new ParametersFormData<Country>(new Country { Name = "France" }));
        var franceId = (await Service.GetParameterEntitiesData<Country>())!.EntitiesData.Single().Entity.Id;
        var data = new ParameterEntityData<City>();
        // "Pays" is the column name the server resolves to the Country list, the same key
        // ServiceTests passes to GetSelectValues.
        var cut = RenderInput(data, EParameterType.Entity, nameof(City.CountryId), "Pays");

        // Options arrive asynchronously, so the test waits for the France item before clicking it.
        // What lands in CountryId is the entity Id, not the label.
        await cut.WaitForElement("li[aria-label=France]").ClickAsync(new MouseEventArgs());

        Assert.Equal(franceId, data.Entity.CountryId);
    }

    [Fact]
    public async Task DocInputTakesUploadedIdAndClearsIt()
    {
        // ForeignData is keyed by the column name "Drapeau", the same name passed below. That key
        // is how the file name for the existing Flag value is shown.
        var data = new ParameterEntityData<Country> { Entity = { Flag = "old" }, ForeignData = { ["Drapeau"] = "drapeau.txt" } };
        var cut = RenderInput(data, EParameterType.Doc, nameof(Country.Flag), "Drapeau");
        Assert.Equal("drapeau.txt", cut.Find(".parameter-input-doc-file-name").TextContent);

        // Completes the upload by invoking RadzenUpload's Complete callback directly. The raw
        // response is a JSON string, so the quoted "doc-1" must be written to Flag as the plain id
        // doc-1.
        await cut.InvokeAsync(() => cut.FindComponent<RadzenUpload>().Instance.Complete.InvokeAsync(new UploadCompleteEventArgs { RawResponse = "\"doc-1\"" }));
        Assert.Equal("doc-1", data.Entity.Flag);

        // The clear button must both null the bound property and empty the displayed file name.
        cut.Find("button.parameter-input-do-button").Click();
        Assert.Null(data.Entity.Flag);
        Assert.Empty(cut.Find(".parameter-input-doc-file-name").TextContent);
    }

    [Fact]
    public void FactoryRejectsUnhandledType()
    {
        // 99 matches no handled parameter type, so the factory throws a plain Exception whose
        // message carries the numeric value.
        var exception = Assert.Throws<Exception>(() => RenderInput(new ParameterEntityData<City>(), (EParameterType)99, nameof(City.Name)));

        Assert.Equal("Aucun composant graphique n'implémente la gestion du type 99", exception.Message);
    }

    [Fact]
    public void ServerErrorIsShownThroughModalService()
    {
        // "Inconnue" names no column that references an entity, so the failure reaches the alert
        // rather than the test. WaitForAssertion retries until the asynchronous load has failed
        // and the alert is set.
        var cut = RenderInput(new ParameterEntityData<City>(), EParameterType.Entity, nameof(City.CountryId), "Inconnue");

        cut.WaitForAssertion(() => Assert.Equal("Une erreur est survenue\n\nLa colonne Inconnue ne référence aucune entité", AlertMessage()));
    }
}
