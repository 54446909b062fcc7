/*
 * Renders the Parameter list component and ParameterHierarchy against data seeded through the
 * inherited Service. Assertions check both the markup and what the server holds afterwards, read
 * back through Stored rather than from component state. Parent-child cases link a City to a
 * Country through CountryId. The link is set either by passing Parent and ChildPropertyName
 * explicitly or by letting ParameterHierarchy resolve the pair.
 */
using BlazorParameter.Commons.DataObjects;
using BlazorParameter.Example;
using BlazorParameter.Front.Components;
using Bunit;
using Microsoft.AspNetCore.Components.Web;

namespace BlazorParameter.Tests;

public class ParameterTests : ApiContext
{
    /// <summary>
    /// Saves the entity, then returns the Id of the last entity the server lists. Callers use that
    /// value as the Id of the entity just added.
    /// </summary>
    private async Task<string> Add<T>(T entity) where T : class, BlazorParameter.Commons.Interfaces.IParametrable, new()
    {
        await Service.AddOrUpdate(new ParametersFormData<T>(entity));
        return (await Service.GetParameterEntitiesData<T>())!.EntitiesData.Last().Entity.Id;
    }

    private async Task<List<T>> Stored<T>() where T : class, BlazorParameter.Commons.Interfaces.IParametrable, new() =>
        (await Service.GetParameterEntitiesData<T>())!.EntitiesData.Select(d => d.Entity).ToList();

    [Fact]
    public async Task ListsStoredEntitiesAndDeleteRemovesOne()
    {
        await Add(new Country { Name = "France" });
        await Add(new Country { Name = "Italie" });
        var cut = Render<Parameter<Country>>(p => p.Add(x => x.EntityName, "Pays"));

        // Rows load asynchronously, so the count is retried until both seeded countries show. The
        // header row holds the column names followed by a trailing Actions column.
        cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll("tr.parameter-row").Count));
        Assert.Equal(["Nom", "Couleur", "Drapeau", "Actions"], cut.FindAll("th").Select(th => th.TextContent));

        // Deletes Italie through its own row's button. Both the server and the re-rendered table
        // must then keep France alone.
        await cut.FindAll("tr.parameter-row").Single(tr => tr.TextContent.Contains("Italie")).QuerySelector("button.parameter-delete-button")!.ClickAsync(new MouseEventArgs());

        Assert.Equal("France", Assert.Single(await Stored<Country>()).Name);
        cut.WaitForAssertion(() => Assert.DoesNotContain("Italie", Assert.Single(cut.FindAll("tr.parameter-row")).TextContent));
    }

    [Fact]
    public async Task EntityAddedThroughInputsIsOnServer()
    {
        var changed = false;
        // Change is a callback parameter, and the flag records that it fired once the new entity
        // was validated.
        var cut = Render<Parameter<Country>>(p => p.Add(x => x.Change, () => changed = true));

        // The add button opens the inputs, which appear only after a further render, hence
        // WaitForElement. Name is the only field filled before validating.
        cut.Find("button.parameter-add-button").Click();
        cut.WaitForElement("input.parameter-input-text").Input("France");
        cut.Find("input.parameter-input-text").KeyUp("e");
        await cut.Find("button.parameter-validate-button").ClickAsync(new MouseEventArgs());

        Assert.Equal("France", Assert.Single(await Stored<Country>()).Name);
        Assert.True(changed);
        cut.WaitForAssertion(() => Assert.Contains("France", cut.Find("tr.parameter-row").TextContent));
    }

    [Fact]
    public async Task OnlyParentsChildrenShowAndAddedChildBelongsToParent()
    {
        await Add(new City { Name = "Lyon", CountryId = "fr" });
        await Add(new City { Name = "Rome", CountryId = "it" });
        // Only Lyon belongs to the parent whose Id is "fr", so it is the single row shown even
        // though Rome is stored too.
        var cut = Render<Parameter<City>>(p => p.Add(x => x.Parent, new Country { Id = "fr" }).Add(x => x.ChildPropertyName, nameof(City.CountryId)));

        cut.WaitForAssertion(() => Assert.Contains("Lyon", Assert.Single(cut.FindAll("tr.parameter-row")).TextContent));

        // Adding and validating with no field filled must still store a city whose CountryId comes
        // from the parent. After sorting this gives "fr" twice and "it" once.
        await cut.Find("button.parameter-add-button").ClickAsync(new MouseEventArgs());
        await cut.Find("button.parameter-validate-button").ClickAsync(new MouseEventArgs());

        Assert.Equal(["fr", "fr", "it"], (await Stored<City>()).Select(c => c.CountryId).Order());
    }

    [Fact]
    public async Task ClickOnPrimaryRowShowsItsChildren()
    {
        var franceId = await Add(new Country { Name = "France" });
        await Add(new City { Name = "Lyon", CountryId = franceId });
        var cut = Render<ParameterHierarchy<Country, City>>();

        // Clicking the one country row must mark it selected and load its cities into the second
        // parameter container.
        await cut.WaitForElement("tr.parameter-row").ClickAsync(new MouseEventArgs());

        Assert.Contains("parameter-row-selected", cut.Find("tr.parameter-row").ClassName);
        cut.WaitForAssertion(() => Assert.Contains("Lyon", cut.FindAll(".parameter-container")[1].TextContent));
    }

    [Fact]
    public void PairThatIsNotParentAndChildShowsConfigurationMessage()
    {
        // City is not a parent of Country, so the reversed pair must report a configuration error
        // through the alert instead of rendering lists.
        var cut = Render<ParameterHierarchy<City, Country>>();

        cut.WaitForAssertion(() => Assert.StartsWith("Erreur de configuration", AlertMessage()));
    }
}
