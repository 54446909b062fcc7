using BlazorParameter.Commons.DataObjects;
using BlazorParameter.Commons.Enums;
using BlazorParameter.Example;
using BlazorParameter.Front.Components.Inputs;
using Bunit;
using Radzen;

namespace BlazorParameter.Tests;

public class InputTests : BunitContext
{
    public InputTests()
    {
        JSInterop.Mode = JSRuntimeMode.Loose;
        Services.AddRadzenComponents();
    }

    private IRenderedComponent<ParameterInputFactory<City>> RenderInput(ParameterEntityData<City> data, EParameterType type, string propertyName) =>
        Render<ParameterInputFactory<City>>(p => p
            .Add(x => x.EntityData, data)
            .Add(x => x.HeaderData, new ParameterHeaderData.ParameterHeaderColumn { Name = propertyName, PropertyName = propertyName, EParameterType = type }));

    [Fact]
    public void TextInputWritesTypedTextToEntity()
    {
        var data = new ParameterEntityData<City>();
        var input = RenderInput(data, EParameterType.Text, nameof(City.Name)).Find("input.parameter-input-text");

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
}
