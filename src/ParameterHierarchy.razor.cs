/*
 * Shows a master-detail pair of parameter tables, each taking half of a fixed-size container. The
 * primary table of TPrimaryEntity allows row selection and two-way binds the selected row to
 * _selectedEntity. That row is passed as Parent to the secondary table of TSecondaryEntity,
 * together with the child property name found in the primary entity's header data. Selecting a row
 * or changing the primary data reloads the secondary table through its captured reference, and
 * changes from either table raise this component's Change.
 */
using BlazorParameter.Commons.DataObjects;
using BlazorParameter.Commons.Interfaces;
using BlazorModals.Extents;
using BlazorParameter.Front.Services;
using ErrorHandler.Abstractions;
using ErrorHandler.Blazor.Extents;
using Ishtar.Modals.Abstractions.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using System.Threading.Tasks;


namespace BlazorParameter.Front.Components
{
    public class ParameterHierarchy<TPrimaryEntity, TSecondaryEntity> : ComponentBase
       where TPrimaryEntity : class, IParametrable, new()
       where TSecondaryEntity : class, IParametrable, new()
    {

        #region Inject

        [Inject] IModalService _modalService { get; set; }

        [Inject] ParameterFrontService ParameterFrontService { get; set; }

        #endregion

        #region Parameter

        [Parameter] public EventCallback Change { get; set; }

        [Parameter] public string ControllerURL { get; set; }

        [Parameter] public string Class { get; set; } = "";

        [Parameter] public string ClassTable { get; set; } = "";

        [Parameter] public string Height { get; set; } = "100%";

        [Parameter] public string Width { get; set; } = "100%";

        [Parameter] public string PrimaryEntityName { get; set; } = "";

        [Parameter] public string SecondaryEntityName { get; set; } = "";

        #endregion

        #region Base

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", Class + " parameter-hierarchy-container");
            // Width and height are repeated as min and max. A Width of 600px thus pins the
            // container to exactly 600px wide whatever its content, and the two children split its
            // height at 50% each.
            builder.AddAttribute(2, "style", $"width: {Width}; height: {Height}; max-width: {Width}; max-height: {Height}; min-width: {Width}; min-height: {Height}; ");

            builder.OpenComponent<Parameter<TPrimaryEntity>>(3);
            builder.AddComponentParameter(4, "AllowSelection", true);
            builder.AddComponentParameter(5, "Change", EventCallback.Factory.Create(this, OnPrimaryChange));
            builder.AddComponentParameter(6, "ControllerURL", ControllerURL);
            builder.AddComponentParameter(7, "EntityName", PrimaryEntityName);
            builder.AddComponentParameter(8, "Class", ClassTable);
            builder.AddComponentParameter(9, "Height", "50%");
            builder.AddComponentParameter(10, "OnRowSelected", EventCallback.Factory.Create(this, ReloadSecondaryParameter));
            builder.AddComponentParameter(11, "SelectedEntity", _selectedEntity);
            builder.AddComponentParameter(12, "SelectedEntityChanged", EventCallback.Factory.Create<TPrimaryEntity>(this, value => _selectedEntity = value));
            builder.CloseComponent();

            builder.AddMarkupContent(13, "\n    ");

            builder.OpenComponent<Parameter<TSecondaryEntity>>(14);
            builder.AddComponentParameter(15, "Change", EventCallback.Factory.Create(this, Onchange));
            builder.AddComponentParameter(16, "Class", ClassTable);
            builder.AddComponentParameter(17, "ControllerURL", ControllerURL);
            builder.AddComponentParameter(18, "EntityName", SecondaryEntityName);
            builder.AddComponentParameter(19, "Height", "50%");
            // Parent follows _selectedEntity on each render, so the secondary table sees the row
            // picked in the primary one.
            builder.AddComponentParameter(20, "Parent", _selectedEntity);
            // This is null on the first render, because that render happens before the header data
            // arrives. It stays null if the child lookup fails.
            builder.AddComponentParameter(21, "ChildPropertyName", _childPropertyName);
            // OnPrimaryChange and ReloadSecondaryParameter call Reload on this captured reference;
            // it is set only once this component has rendered.
            builder.AddComponentReferenceCapture(22, value => _secondaryParameter = (Parameter<TSecondaryEntity>)value);
            builder.CloseComponent();

            builder.CloseElement();
        }

        #endregion

        #region Properity

        private TPrimaryEntity _selectedEntity { get; set; }

        private Parameter<TSecondaryEntity> _secondaryParameter { get; set; }

        private ParameterHeaderData _headerData { get; set; }

        private string _childPropertyName { get; set; }

        #endregion

        #region Reponse

        #endregion

        #region Event

        #endregion

        #region Method

        protected override async Task OnInitializedAsync()
        {
            try
            {
                // Header data is requested for the primary type only, since it holds the map from
                // child type names to a child property name.
                _headerData = await ParameterFrontService.GetParameterHeaderData<TPrimaryEntity>();
            }
            catch (ErrorDataException e)
            {
                await _modalService.ShowError(e.CustomErrorData, "Une erreur est survenue");
                return;
            }

            var secondaryName = typeof(TSecondaryEntity).FullName;

            // ChildsData is keyed by the secondary type's full name, so a TSecondaryEntity of
            // Shop.Models.Line needs an entry under "Shop.Models.Line". Without that entry a
            // configuration message is shown and _childPropertyName stays null.
            if (!_headerData.ChildsData.TryGetValue(secondaryName, out var childPropertyName))
            {
                string message = $"L'entité {typeof(TPrimaryEntity).FullName} n'est pas configuré comme parente de {secondaryName}";
                await _modalService.ShowInfo("Erreur de configuration", message, "Ok");
                return;
            }

            _childPropertyName = childPropertyName;
        }
        
        /// <summary>
        /// Reloading first means listeners of Change see the secondary table already refreshed for
        /// the new primary data.
        /// </summary>
        private async Task OnPrimaryChange()
        {
            // Je demande le rafraichissement de la parameter secondaire
            await _secondaryParameter.Reload();

            // onChange est déclanché
            await Onchange();
        }

        private async Task ReloadSecondaryParameter()
        {
            await _secondaryParameter.Reload();
        }

        /// <summary>
        /// Both the secondary table's Change and OnPrimaryChange go through here, so edits in
        /// either table surface to the host as one Change event.
        /// </summary>
        private async Task Onchange()
        {
            await Change.InvokeAsync();
        }

        #endregion

    }
}
