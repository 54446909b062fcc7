/*
 * Lets the user choose one value of an enum property from a filterable Radzen dropdown. On
 * initialization the current value is read as a boxed Enum, and the property's enum type is found
 * by reflection on T. Every value EnumHelper returns is mapped to its description for the dropdown
 * labels. Each Change event writes _data back through EntityData.SetPropertyValue.
 */
using BlazorParameter.Commons.DataObjects;
using BlazorParameter.Commons.Interfaces;
using BlazorParameter.Front.Services;
using ErrorHandler.Abstractions;
using ErrorHandler.Blazor.Extents;
using Hydra.Enum.Extents;
using Hydra.Enum.Helpers;
using Ishtar.Modals.Abstractions.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Radzen.Blazor;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace BlazorParameter.Front.Components.Inputs
{
    public class ParameterInputEnum<T> : ComponentBase where T : class, IParametrable, new()
    {
        #region Parameter

        [Parameter] public ParameterEntityData<T> EntityData { get; set; }

        [Parameter] public ParameterHeaderData.ParameterHeaderColumn HeaderData { get; set; }

        #endregion

        #region Inject

        [Inject] IModalService _modalService { get; set; }

        [Inject] ParameterFrontService _parameterFrontService { get; set; }

        #endregion

        #region Base

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The dropdown is typed on System.Enum so one component serves any enum type.
            builder.OpenComponent<RadzenDropDown<Enum>>(0);
            builder.AddComponentParameter(1, "AllowClear", true);
            builder.AddComponentParameter(2, "AllowFiltering", true);
            builder.AddComponentParameter(3, "Multiple", false);
            builder.AddComponentParameter(4, "Data", _selectDatas);
            builder.AddComponentParameter(5, "ValueProperty", "Key");
            builder.AddComponentParameter(6, "TextProperty", "Value");
            builder.AddComponentParameter(7, "Change", EventCallback.Factory.Create<object>(this, UpdateValue));
            builder.AddComponentParameter(8, "class", "form-input parameter-input parameter-input-enum");
            builder.AddComponentParameter(9, "Value", _data);
            builder.AddComponentParameter(10, "ValueChanged", EventCallback.Factory.Create<Enum>(this, value => _data = value));
            builder.AddComponentParameter(11, "ValueExpression", (Expression<Func<Enum>>)(() => _data));
            builder.CloseComponent();
        }

        #endregion

        #region Properity

        private Enum _data { get; set; }

        private Dictionary<Enum, string> _selectDatas { get; set; } = new Dictionary<Enum, string>();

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

        protected override async Task OnInitializedAsync()
        {
            try
            {
                // A null property, or one not holding an enum, leaves _data null, so nothing is
                // preselected.
                _data = EntityData.GetPropertyValue(HeaderData.PropertyName) as Enum;

                // Le type de la propriété : la valeur peut être nulle
                var propertyType = typeof(T).GetProperty(HeaderData.PropertyName)!.PropertyType;
                // Nullable.GetUnderlyingType unwraps a nullable enum property, so a Status?
                // property lists the values of Status. For a plain enum it returns null and the
                // property type is used. A missing property makes the ! dereference throw, which
                // the catch below does not handle.
                var values = EnumHelper.GetValuesOrdered(Nullable.GetUnderlyingType(propertyType) ?? propertyType);
                
                foreach (var value in values)
                {
                    // The indexer overwrites instead of throwing, and boxed enums compare by
                    // numeric value. Two members sharing a number therefore collapse into one
                    // entry labelled with the description seen last.
                    _selectDatas[value] = value.GetDescription();
                }
            }
            catch (ErrorDataException e)
            {
                await _modalService.ShowError(e.CustomErrorData, "Une erreur est survenue");
            }

        }

        #endregion


    }
}
