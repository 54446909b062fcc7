/*
 * Edits one color string property of an entity with a Radzen color picker that shows the HSV and
 * RGBA editors but no preset palette. The current value is loaded into _data on initialization and
 * written straight back. After that, each Change event saves the picker's value through
 * EntityData.SetPropertyValue.
 */
using BlazorParameter.Commons.DataObjects;
using BlazorParameter.Commons.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Radzen.Blazor;
using System;
using System.Globalization;
using System.Linq.Expressions;

namespace BlazorParameter.Front.Components.Inputs
{
    public class ParameterInputColor<T> : ComponentBase where T : class, IParametrable, new()
    {
        #region Parameter

        [Parameter] public ParameterEntityData<T> EntityData { get; set; }

        [Parameter] public ParameterHeaderData.ParameterHeaderColumn HeaderData { get; set; }

        #endregion

        #region Inject
        #endregion

        #region Base

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenColorPicker>(0);
            builder.AddComponentParameter(1, "Culture", CultureInfo.CurrentCulture);
            builder.AddComponentParameter(2, "class", "form-input parameter-input parameter-input-color");
            builder.AddComponentParameter(3, "ShowHSV", true);
            builder.AddComponentParameter(4, "ShowRGBA", true);
            builder.AddComponentParameter(5, "ShowColors", false);
            // Change only triggers the save; the value written is _data as last set by
            // ValueChanged.
            builder.AddComponentParameter(6, "Change", EventCallback.Factory.Create<string>(this, UpdateValue));
            builder.AddComponentParameter(7, "Value", _data);
            builder.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _data = value));
            builder.AddComponentParameter(9, "ValueExpression", (Expression<Func<string>>)(() => _data));
            builder.CloseComponent();
        }

        #endregion

        #region Properity

        private string _data { get; set; }

        #endregion

        #region Reponse

        #endregion

        #region Event

        #endregion

        #region Method

        /// <summary>
        /// Met à jour la valeur de la propriété
        /// </summary>
        private void UpdateValue()
        {
            EntityData.SetPropertyValue(HeaderData.PropertyName, _data);
        }

        protected override void OnInitialized()
        {
            // A null or non-string property falls back to white, and the following UpdateValue
            // stores that default in the entity at once. Opening the editor on an empty color
            // therefore sets it to "rgb(255,255,255)" even if the user changes nothing.
            _data = EntityData.GetPropertyValue(HeaderData.PropertyName) as string ?? "rgb(255,255,255)";
            UpdateValue();
        }

        #endregion



        #region Static
        #endregion




    }
}
