using BlazorParameter.Commons.Interfaces;

namespace BlazorParameter.Commons.DataObjects;

/// <summary>
/// Entités d'un type renvoyées par le serveur
/// </summary>
public class ParameterEntitiesData<T> where T : class, IParametrable, new()
{
    /// <summary>
    /// Starts empty, so a body without EntitiesData still gives a list that can be iterated.
    /// </summary>
    public List<ParameterEntityData<T>> EntitiesData { get; set; } = new();
}
