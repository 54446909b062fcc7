/*
 * Renders a table of the entities of type T, built by hand in render tree code, and lets the user
 * add, edit and delete them through ParameterFrontService. OnInitializedAsync fetches the column
 * descriptions and the entities once. Each render filters the loaded list to the children of
 * Parent when ChildPropertyName is set. _editedData is the one entity being added or edited: its
 * row shows one input per column, and Validate sends it, clears it and reloads. Each service call
 * catches ErrorDataException, shows its message in a modal and stops that action.
 */
using BlazorParameter.Commons.DataObjects;
using BlazorParameter.Commons.Enums;
using BlazorParameter.Commons.Interfaces;
using BlazorParameter.Front.Components.Inputs;
using BlazorParameter.Front.Services;
using ErrorHandler.Abstractions;
using ErrorHandler.Blazor.Extents;
using Ishtar.Modals.Abstractions.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace BlazorParameter.Front.Components
{
    /// <summary>
    /// Liste les entités d'un type et les édite avec les inputs adaptés à chaque colonne
    /// </summary>
    public class Parameter<T> : ComponentBase where T : class, IParametrable, new()
    {
        #region Inject

        [Inject] IModalService _modalService { get; set; }

        [Inject] ParameterFrontService ParameterFrontService { get; set; }

        #endregion

        #region Parameter

        /// <summary>
        /// When false, clicking a row does nothing, as SelectRow returns at once.
        /// </summary>
        [Parameter] public bool AllowSelection { get; set; }

        /// <summary>
        /// Raised after a successful Validate or Delete, once the list has been reloaded; Cancel
        /// does not raise it.
        /// </summary>
        [Parameter] public EventCallback Change { get; set; }

        [Parameter] public string ControllerURL { get; set; }

        [Parameter] public string EntityName { get; set; } = "";

        [Parameter] public string Class { get; set; } = "";

        [Parameter] public string Height { get; set; } = "100%";

        [Parameter] public EventCallback OnRowSelected { get; set; }

        /// <summary>
        /// Compared by Id to highlight a row; SelectRow sets it and raises SelectedEntityChanged,
        /// which allows two-way binding.
        /// </summary>
        [Parameter] public T SelectedEntity { get; set; }

        [Parameter] public EventCallback<T> SelectedEntityChanged { get; set; }

        /// <summary>
        /// Entité parente dont on affiche les enfants
        /// </summary>
        [Parameter] public IParametrable Parent { get; set; }

        /// <summary>
        /// Propriété de l'enfant qui porte l'Id du parent
        /// </summary>
        [Parameter] public string ChildPropertyName { get; set; }

        #endregion

        #region Base

        /// <summary>
        /// Draws the heading, the Add button and the table. Until OnInitializedAsync has loaded
        /// data, or if it failed, both lists are empty and the table holds only the Actions header.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            var columns = _headerData?.Columns ?? new();
            // Materialized once so that the Contains check below tests the same filtered rows that
            // were drawn.
            var entitiesData = GetEntitiesData().ToList();

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", Class + " parameter-container");
            builder.AddAttribute(2, "style", $"height: {Height}; overflow: auto;");

            builder.OpenElement(3, "h3");
            builder.AddContent(4, EntityName);
            builder.CloseElement();

            builder.OpenElement(5, "button");
            builder.AddAttribute(6, "class", "parameter-add-button");
            builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Add));
            builder.AddContent(8, "Ajouter");
            builder.CloseElement();

            builder.OpenElement(9, "table");
            builder.AddAttribute(10, "class", "parameter-table");
            builder.OpenElement(11, "thead");
            builder.OpenElement(12, "tr");
            foreach (var column in columns)
            {
                builder.OpenElement(13, "th");
                builder.AddContent(14, column.Name);
                builder.CloseElement();
            }
            builder.OpenElement(15, "th");
            builder.AddContent(16, "Actions");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(17, "tbody");
            foreach (var entityData in entitiesData)
            {
                // Reference comparison: the Edit button stores the listed object itself, so that
                // row is drawn with inputs in place of its values.
                if (entityData == _editedData)
                {
                    BuildEditRow(builder, columns);
                }
                else
                {
                    BuildRow(builder, columns, entityData);
                }
            }
            // An entity created by Add belongs to no list, so its edit row is drawn after all the
            // others.
            if (_editedData != null && !entitiesData.Contains(_editedData))
            {
                BuildEditRow(builder, columns);
            }
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Ligne d'affichage d'une entité
        /// </summary>
        private void BuildRow(RenderTreeBuilder builder, List<ParameterHeaderData.ParameterHeaderColumn> columns, ParameterEntityData<T> entityData)
        {
            builder.OpenElement(20, "tr");
            builder.SetKey(entityData);
            // Compared by Id rather than by reference, so the highlight holds for an entity object
            // that a reload replaced.
            builder.AddAttribute(21, "class", SelectedEntity?.Id == entityData.Entity.Id ? "parameter-row parameter-row-selected" : "parameter-row");
            builder.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectRow(entityData.Entity)));
            foreach (var column in columns)
            {
                builder.OpenElement(23, "td");
                BuildCell(builder, column, entityData);
                builder.CloseElement();
            }

            builder.OpenElement(24, "td");
            // Stops clicks in the Actions cell from reaching the row, so Edit or Delete does not
            // also select it.
            builder.AddEventStopPropagationAttribute(25, "onclick", true);
            builder.OpenElement(26, "button");
            builder.AddAttribute(27, "class", "parameter-edit-button");
            // Replaces any previous _editedData, so one row at a time is edited; the inputs change
            // this listed object directly.
            builder.AddAttribute(28, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _editedData = entityData));
            builder.AddContent(29, "Modifier");
            builder.CloseElement();
            builder.OpenElement(30, "button");
            builder.AddAttribute(31, "class", "parameter-delete-button");
            builder.AddAttribute(32, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Delete(entityData.Entity)));
            builder.AddContent(33, "Supprimer");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Valeur affichée dans une cellule
        /// </summary>
        private void BuildCell(RenderTreeBuilder builder, ParameterHeaderData.ParameterHeaderColumn column, ParameterEntityData<T> entityData)
        {
            // Reflection lookup that throws when the column's PropertyName is not a public
            // property of T.
            var value = entityData.GetPropertyValue(column.PropertyName);
            // ForeignData is keyed by the column's display Name, not its PropertyName; a missing
            // key leaves foreignData null and the cell empty.
            entityData.ForeignData.TryGetValue(column.Name, out var foreignData);

            switch (column.EParameterType)
            {
                // The entity holds the document id, which builds the link, and ForeignData the
                // name, which is shown; a null or empty id falls to the default case.
                case EParameterType.Doc when !string.IsNullOrEmpty(value as string):
                    builder.OpenElement(40, "a");
                    builder.AddAttribute(41, "href", ParameterFrontService.GetDownloadUri((string)value).AbsoluteUri);
                    builder.AddAttribute(42, "target", "_blank");
                    builder.AddContent(43, foreignData);
                    builder.CloseElement();
                    break;
                case EParameterType.Entity:
                    builder.AddContent(44, foreignData);
                    break;
                case EParameterType.Date:
                    // A boxed DateTime unboxes to DateTime?, so a null value gives an empty cell.
                    builder.AddContent(45, (value as DateTime?)?.ToString("dd/MM/yyyy"));
                    break;
                case EParameterType.CheckBox:
                    builder.AddContent(46, value as bool? == true ? "✔" : "");
                    break;
                default:
                    // Covers Text, Color and Enum: a color shows as its raw string, an enum value
                    // as its member name rather than its Description.
                    builder.AddContent(47, value?.ToString());
                    break;
            }
        }

        /// <summary>
        /// Ligne d'édition de l'entité en cours
        /// </summary>
        private void BuildEditRow(RenderTreeBuilder builder, List<ParameterHeaderData.ParameterHeaderColumn> columns)
        {
            builder.OpenElement(50, "tr");
            builder.SetKey(_editedData);
            builder.AddAttribute(51, "class", "parameter-row parameter-row-edit");
            foreach (var column in columns)
            {
                builder.OpenElement(52, "td");
                // Each cell gets its own input component, all given the same _editedData object
                // and that cell's column description.
                builder.OpenComponent<ParameterInputFactory<T>>(53);
                builder.AddComponentParameter(54, "EntityData", _editedData);
                builder.AddComponentParameter(55, "HeaderData", column);
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.OpenElement(56, "td");
            builder.OpenElement(57, "button");
            builder.AddAttribute(58, "class", "parameter-validate-button");
            builder.AddAttribute(59, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Validate));
            builder.AddContent(60, "Valider");
            builder.CloseElement();
            builder.OpenElement(61, "button");
            builder.AddAttribute(62, "class", "parameter-cancel-button");
            builder.AddAttribute(63, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            builder.AddContent(64, "Annuler");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        #endregion

        #region Properity

        private ParameterHeaderData _headerData { get; set; }

        private ParameterEntitiesData<T> _entitiesData { get; set; }

        /// <summary>
        /// Entité en cours d'édition ou d'ajout
        /// </summary>
        private ParameterEntityData<T> _editedData { get; set; }

        #endregion

        #region Method

        /// <summary>
        /// Runs once per component instance. A failure on the header call skips the entities call,
        /// so both stay null. A later change of Parent fetches nothing; the filter just runs again
        /// on render.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                _headerData = await ParameterFrontService.GetParameterHeaderData<T>();
                _entitiesData = await ParameterFrontService.GetParameterEntitiesData<T>();
            }
            catch (ErrorDataException e)
            {
                await _modalService.ShowError(e.CustomErrorData, "Une erreur est survenue");
            }
        }

        /// <summary>
        /// Recharge les entités depuis le serveur
        /// </summary>
        public async Task Reload()
        {
            try
            {
                _entitiesData = await ParameterFrontService.GetParameterEntitiesData<T>();
            }
            catch (ErrorDataException e)
            {
                await _modalService.ShowError(e.CustomErrorData, "Une erreur est survenue");
            }

            // Needed because Reload is public and can be called outside this component's event
            // handlers; it also runs after a failed reload, keeping the old list.
            StateHasChanged();
        }

        /// <summary>
        /// Entités affichées : si ChildPropertyName est renseigné, seulement les enfants de Parent
        /// </summary>
        private IEnumerable<ParameterEntityData<T>> GetEntitiesData()
        {
            var entitiesData = _entitiesData?.EntitiesData ?? new();

            if (string.IsNullOrEmpty(ChildPropertyName))
            {
                return entitiesData;
            }

            // Equals(object, object) compares the boxed values, so a string property matches an
            // equal Id string. Without a Parent no row shows; a Parent with a null Id matches
            // children whose property is null.
            return entitiesData.Where(entityData => Parent != null && Equals(entityData.GetPropertyValue(ChildPropertyName), Parent.Id));
        }

        private async Task SelectRow(T entity)
        {
            if (!AllowSelection)
            {
                return;
            }

            // Set here as well, so the highlight follows the click even when the parent does not
            // bind SelectedEntity.
            SelectedEntity = entity;
            await SelectedEntityChanged.InvokeAsync(entity);
            await OnRowSelected.InvokeAsync();
        }

        private void Add()
        {
            // A fresh T with an empty ForeignData; its Id is whatever new T() leaves, for example
            // null for the example entities.
            _editedData = new ParameterEntityData<T>();

            // L'enfant ajouté appartient au parent sélectionné
            if (!string.IsNullOrEmpty(ChildPropertyName))
            {
                // Reflection set that throws when ChildPropertyName is not a property of T; with
                // no Parent the property gets null.
                _editedData.SetPropertyValue(ChildPropertyName, Parent?.Id);
            }
        }

        private async Task Validate()
        {
            try
            {
                // ParametersFormData serializes the entity to JSON in its constructor, so later
                // edits to the object are not sent.
                await ParameterFrontService.AddOrUpdate(new ParametersFormData<T>(_editedData.Entity));
            }
            catch (ErrorDataException e)
            {
                // La saisie reste en cours
                await _modalService.ShowError(e.CustomErrorData, "Une erreur est survenue");
                return;
            }
            _editedData = null;
            await Reload();
            await Change.InvokeAsync();
        }

        /// <summary>
        /// Abandonne les modifications en rechargeant les entités
        /// </summary>
        private async Task Cancel()
        {
            _editedData = null;
            await Reload();
        }

        private async Task Delete(T entity)
        {
            try
            {
                // No confirmation is asked. _editedData is left as is, so an edit open on another
                // row stays open.
                await ParameterFrontService.Delete<T>(entity.Id);
            }
            catch (ErrorDataException e)
            {
                await _modalService.ShowError(e.CustomErrorData, "Une erreur est survenue");
                return;
            }
            await Reload();
            await Change.InvokeAsync();
        }

        #endregion
    }
}
