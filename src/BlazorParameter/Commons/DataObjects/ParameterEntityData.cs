using BlazorParameter.Commons.Interfaces;

namespace BlazorParameter.Commons.DataObjects;

/// <summary>
/// Entité affichée ou en cours d'édition
/// </summary>
public class ParameterEntityData<T> where T : class, IParametrable, new()
{
    public T Entity { get; set; } = new();

    /// <summary>
    /// Nom de colonne => texte affiché pour sa valeur (libellé de l'entité liée, nom du document)
    /// </summary>
    public Dictionary<string, string> ForeignData { get; set; } = new();

    /// <summary>
    /// propertyName must name a public property of T. Any other name makes GetProperty return null,
    /// and this line then throws a NullReferenceException.
    /// </summary>
    public object? GetPropertyValue(string propertyName)
    {
        return typeof(T).GetProperty(propertyName)!.GetValue(Entity);
    }

    public void SetPropertyValue(string propertyName, object? value)
    {
        typeof(T).GetProperty(propertyName)!.SetValue(Entity, value);
    }
}
