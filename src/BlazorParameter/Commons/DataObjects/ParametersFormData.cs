using System.Text.Json;
using BlazorParameter.Commons.Interfaces;

namespace BlazorParameter.Commons.DataObjects;

/// <summary>
/// Entité envoyée au serveur pour ajout ou mise à jour
/// </summary>
public class ParametersFormData<T> where T : class, IParametrable, new()
{
    public ParametersFormData(T entity)
    {
        // Serialized once, with default options and the static type T. Changes made to the entity
        // afterwards are not in the string.
        SerializedObject = JsonSerializer.Serialize(entity);
    }

    /// <summary>
    /// L'entité en JSON
    /// </summary>
    public string SerializedObject { get; set; }
}
