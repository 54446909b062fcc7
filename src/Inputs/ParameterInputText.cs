using BlazorParameter.Commons.DataObjects;
using BlazorParameter.Commons.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace BlazorParameter.Front.Components.Inputs
{
    /// <summary>
    /// Composant de saisi pour une propriété de type TEXT
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ParameterInputText<T> : ComponentBase where T : class, IParametrable, new()
    {
        #region parameters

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

        #region private properties

        /// <summary>
        /// Donnée en cours
        /// </summary>
        private string? _data { get; set; }

        #endregion

        /// <summary>
        /// Rendu du composant
        /// </summary>
        /// <param name="builder"></param>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "input");
            builder.AddAttribute(1, "class", "form-input parameter-input parameter-input-text");
            // The entity is written only on key release. The browser fires oninput before keyup,
            // so _data already holds the latest text when UpdateValue runs.
            builder.AddAttribute(2, "onkeyup", EventCallback.Factory.Create<KeyboardEventArgs>(this, UpdateValue));
            builder.AddAttribute(3, "value", BindConverter.FormatValue(_data));
            builder.AddAttribute(4, "oninput", EventCallback.Factory.CreateBinder(this, (string? value) => _data = value, _data));
            // This marks value as updated by oninput, so a rerender does not push a stale value
            // back into the field while typing.
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
        }

        /// <summary>
        /// Mise à jour de la donnée de l'entité en cours d'édition
        /// </summary>
        private void UpdateValue()
        {
            // Text changed without a key release, such as a mouse paste, stays in _data only until
            // the next keyup.
            EntityData.SetPropertyValue(HeaderData.PropertyName, _data);
        }

        /// <summary>
        /// Initialisation du composant
        /// </summary>
        protected override void OnInitialized()
        {
            // Null or non-string values show as empty. The value is read once, so later changes to
            // the entity are not reflected.
            _data = EntityData.GetPropertyValue(HeaderData.PropertyName) as string ?? "";
        }
    }
}
