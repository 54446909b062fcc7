using BlazorParameter.Commons.Enums;

namespace BlazorParameter.Commons.DataObjects;

/// <summary>
/// Description des colonnes d'un type d'entité
/// </summary>
public class ParameterHeaderData
{
    /// <summary>
    /// Colonnes du type d'entité
    /// </summary>
    public List<ParameterHeaderColumn> Columns { get; set; } = new();

    /// <summary>
    /// Nom complet d'un type enfant => propriété de l'enfant qui porte l'Id du parent
    /// </summary>
    public Dictionary<string, string> ChildsData { get; set; } = new();

    /// <summary>
    /// Une colonne du type d'entité
    /// </summary>
    public class ParameterHeaderColumn
    {
        /// <summary>
        /// Nom affiché
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The property that is read and written through reflection. Name, the label, is the key of
        /// ForeignData instead, so two columns with the same label would share one entry.
        /// </summary>
        public string PropertyName { get; set; }

        public EParameterType EParameterType { get; set; }

        /// <summary>
        /// Types de fichier acceptés pour une colonne Doc
        /// </summary>
        public string? DocTypes { get; set; }
    }
}
