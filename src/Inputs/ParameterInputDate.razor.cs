/*
 * Edits one nullable date property of an entity with a Radzen date picker that accepts typed
 * input, can be cleared and displays day/month/year. OnInitialized normalizes the stored value and
 * writes it back. Each later Change event saves _data through EntityData.SetPropertyValue.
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
    public class ParameterInputDate<T> : ComponentBase where T : class, IParametrable, new()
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
            builder.OpenComponent<RadzenDatePicker<DateTime?>>(0);
            builder.AddComponentParameter(1, "Style", "width: 100%");
            builder.AddComponentParameter(2, "InputClass", "form-input parameter-input parameter-input-date");
            builder.AddComponentParameter(3, "AllowClear", true);
            builder.AddComponentParameter(4, "AllowInput", true);
            builder.AddComponentParameter(5, "DateFormat", "dd/MM/yyyy");
            // Clearing the picker sets _data to null, which UpdateValue then writes to the entity
            // as null.
            builder.AddComponentParameter(6, "Change", EventCallback.Factory.Create<DateTime?>(this, UpdateValue));
            builder.AddComponentParameter(7, "Value", _data);
            builder.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => _data = value));
            builder.AddComponentParameter(9, "ValueExpression", (Expression<Func<DateTime?>>)(() => _data));
            builder.CloseComponent();
        }

        #endregion

        #region Properity

        private DateTime? _data { get; set; }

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
            // The as cast yields a value for a boxed DateTime, and null for null or any other
            // type.
            _data = EntityData.GetPropertyValue(HeaderData.PropertyName) as DateTime?;

            // default(DateTime) is swapped for the current local time while null is kept. A
            // DateTime property still at its default therefore opens on now, and a null one stays
            // empty.
            if (_data == DateTime.MinValue)
            {
                _data = DateTime.Now;
            }

            // Writes the normalized value back immediately, so the MinValue-to-now substitution
            // reaches the entity even if the user never picks a date.
            UpdateValue();
        }

        #endregion

    }
}
