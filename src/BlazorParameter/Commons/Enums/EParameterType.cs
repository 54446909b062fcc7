namespace BlazorParameter.Commons.Enums;

/// <summary>
/// Type de saisie d'une colonne
/// </summary>
public enum EParameterType
{
    /// <summary>
    /// A Text, Color or Enum cell, or a Doc cell without a value, shows the value's ToString().
    /// </summary>
    Text,
    Color,
    Date,
    Entity,
    CheckBox,
    Doc,
    Enum
}
