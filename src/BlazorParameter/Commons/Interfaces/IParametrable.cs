namespace BlazorParameter.Commons.Interfaces;

/// <summary>
/// Entité éditable par les composants de paramétrage
/// </summary>
public interface IParametrable
{
    /// <summary>
    /// Identifiant de l'entité
    /// </summary>
    string Id { get; set; }
}
