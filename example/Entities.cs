/*
 * Two example entity types for the parameter components, each with a string Id as IParametrable
 * requires; DataAnnotations attributes on their properties give each column a display name and,
 * where set, an input kind, accepted file extensions or a foreign key.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using BlazorParameter.Commons.Interfaces;

namespace BlazorParameter.Example;

public class Country : IParametrable
{
    public string Id { get; set; }

    [Display(Name = "Nom")]
    public string Name { get; set; }

    [Display(Name = "Couleur"), DataType("Color")]
    public string Color { get; set; }

    [Display(Name = "Drapeau"), DataType(DataType.Upload), FileExtensions(Extensions = ".png,.jpg,.pdf,.txt")]
    public string Flag { get; set; }
}

public class City : IParametrable
{
    public string Id { get; set; }

    [Display(Name = "Nom")]
    public string Name { get; set; }

    /// <summary>
    /// ForeignKey names the Country type, so this property holds the Id of a Country.
    /// </summary>
    [Display(Name = "Pays"), ForeignKey(nameof(Country))]
    public string CountryId { get; set; }

    [Display(Name = "Fondation")]
    public DateTime Foundation { get; set; }

    [Display(Name = "Capitale")]
    public bool IsCapital { get; set; }

    [Display(Name = "Taille")]
    public CitySize Size { get; set; }
}

public enum CitySize
{
    [Description("Village")] Village,
    [Description("Petite ville")] Town,
    [Description("Grande ville")] City
}
