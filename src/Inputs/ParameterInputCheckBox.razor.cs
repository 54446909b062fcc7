/*
 * Binds one boolean property of an entity to a Radzen checkbox. OnInitialized reads the property
 * named by HeaderData into the private _data field, and the checkbox edits _data through its
 * two-way binding. Each Change event pushes _data back through EntityData.SetPropertyValue.
 * EntityData and HeaderData must be set before initialization, because both are dereferenced
 * there.
 */
using BlazorParameter.Commons.DataObjects;
using BlazorParameter.Commons.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Radzen.Blazor;
using System;
using System.Linq.Expressions;

namespace BlazorParameter.Front.Components.Inputs
{
    public class ParameterInputCheckBox<T> : ComponentBase where T : class, IParametrable, new()
    {
        #region Parameter

        [Parameter] public ParameterEntityData<T> EntityData { get; set; }

        [Parameter] public ParameterHeaderData.ParameterHeaderColumn HeaderData { get; set; }

        #endregion

        #region Base

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenCheckBox<bool>>(0);
            // UpdateValue ignores the event's bool and saves _data instead, so it writes whatever
            // ValueChanged last stored.
            builder.AddComponentParameter(1, "Change", EventCallback.Factory.Create<bool>(this, UpdateValue));
            builder.AddComponentParameter(2, "class", "form-input parameter-input parameter-input-checkbox");
            builder.AddComponentParameter(3, "Value", _data);
            builder.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => _data = value));
            builder.AddComponentParameter(5, "ValueExpression", (Expression<Func<bool>>)(() => _data));
            builder.CloseComponent();
        }

        #endregion

        #region Properity

        private bool _data { get; set; }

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
            // Anything that is not a boxed true, including null or a non-bool value, becomes
            // false. Nothing is written back here, so a null property stays null until the user
            // toggles the box.
            _data = EntityData.GetPropertyValue(HeaderData.PropertyName) as bool? == true;
        }
        #endregion


    }
}
