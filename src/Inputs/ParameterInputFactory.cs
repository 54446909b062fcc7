using BlazorParameter.Commons.DataObjects;
using BlazorParameter.Commons.Enums;
using BlazorParameter.Commons.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace BlazorParameter.Front.Components.Inputs
{
    /// <summary>
    /// Créer le composant d'input adapté au type de propriété
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ParameterInputFactory<T> : ComponentBase where T : class, IParametrable, new()
    {
        #region parameters

        /// <summary>
        /// Definition CSS
        /// </summary>
        [Parameter]
        public string? Class { get; set; }

        /// <summary>
        /// Donnée de l'entité en cours d'édition
        /// </summary>
        [Parameter]
        public ParameterEntityData<T> EntityData { get; set; }

        /// <summary>
        /// Colonne concernée
        /// </summary>
        [Parameter]
        public ParameterHeaderData.ParameterHeaderColumn HeaderData { get; set; }

        #endregion

        /// <summary>
        /// Rendu du composant
        /// </summary>
        /// <param name="builder"></param>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", Class);
            // The sequence numbers are fixed constants so the renderer can match frames between
            // renders.
            builder.AddContent(2, GetInput(HeaderData.EParameterType));
            builder.CloseElement();
        }

        /// <summary>
        /// Créer le composant d'input adapté au type de propriété
        /// </summary>
        /// <param name="eParameterType"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public RenderFragment GetInput(EParameterType eParameterType)
        {
            // The component type is resolved before the fragment is built, so an unsupported
            // parameter type throws while GetInput runs inside BuildRenderTree, not later when the
            // fragment renders.
            Type fragmentType = eParameterType switch
            {
                EParameterType.Text => typeof(ParameterInputText<T>),
                EParameterType.Color => typeof(ParameterInputColor<T>),
                EParameterType.Date => typeof(ParameterInputDate<T>),
                EParameterType.Entity => typeof(ParameterInputEntity<T>),
                EParameterType.CheckBox => typeof(ParameterInputCheckBox<T>),
                EParameterType.Doc => typeof(ParameterInputDoc<T>),
                EParameterType.Enum => typeof(ParameterInputEnum<T>),
                _ => throw new Exception($"Aucun composant graphique n'implémente la gestion du type {eParameterType}"),
            };

            return builder =>
            {
                builder.OpenComponent(0, fragmentType);
                // Attribute names come from nameof on this class's own properties, so every input
                // component type in the switch must declare EntityData and HeaderData parameters
                // with exactly these names, or setting parameters fails.
                builder.AddAttribute(1, nameof(EntityData), EntityData);
                builder.AddAttribute(2, nameof(HeaderData), HeaderData);
                builder.CloseComponent();
            };
        }
    }
}
