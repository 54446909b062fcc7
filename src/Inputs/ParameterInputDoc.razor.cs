/*
 * Uploads one document for an entity property and stores the server's reply as the property value.
 * A Radzen upload posts the chosen file automatically to a URL built from the service's document
 * endpoint and the entity type. Progress marks the input as loading and shows the file name,
 * Complete stores the deserialized response, and Error resets the local state and shows a modal.
 * The displayed name starts from EntityData.ForeignData, and the x button clears both name and
 * value.
 */
using BlazorParameter.Commons.DataObjects;
using BlazorParameter.Commons.Interfaces;
using BlazorParameter.Front.Services;
using ErrorHandler.Abstractions;
using ErrorHandler.Blazor.Extents;
using Hydra.Uri.Extents;
using Ishtar.Modals.Abstractions.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Newtonsoft.Json;
using Radzen;
using Radzen.Blazor;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace BlazorParameter.Front.Components.Inputs
{
    public class ParameterInputDoc<T> : ComponentBase where T : class, IParametrable, new()
    {
        #region Parameter

        [Parameter] public ParameterEntityData<T> EntityData { get; set; }

        [Parameter] public ParameterHeaderData.ParameterHeaderColumn HeaderData { get; set; }

        #endregion

        #region Inject

        [Inject] IModalService _modalService { get; set; }

        [Inject] ParameterFrontService _parameterFrontService { get; set; }

        #endregion

        #region Ref

        private RadzenUpload _upload { get; set; }
        #endregion

        #region Base

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "form-input parameter-input parameter-input-doc");

            // While an upload runs, a loading placeholder replaces the file name. Each conditional
            // block keeps its own fixed sequence numbers so Blazor's diff stays stable between
            // renders.
            if (_loading)
            {
                builder.AddMarkupContent(2, "<div class=\"parameter-input-doc-loading\"></div>");
            }

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "parameter-input-doc-name-container");

            if (!_loading)
            {
                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", "parameter-input-doc-file-name");
                builder.AddContent(7, _fileName);
                builder.CloseElement();
            }

            // The clear button appears whenever a name is set, including a name restored from
            // ForeignData at initialization.
            if (!string.IsNullOrEmpty(_fileName))
            {
                builder.OpenElement(8, "button");
                builder.AddAttribute(9, "class", "parameter-input-do-button ");
                builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearData));
                builder.AddContent(11, "x");
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.AddMarkupContent(12, "\n    ");

            builder.OpenComponent<RadzenUpload>(13);
            builder.AddComponentParameter(14, "class", "parameter-input-radzen-upload");
            builder.AddComponentParameter(15, "Auto", true);
            builder.AddComponentParameter(16, "Multiple", false);
            builder.AddComponentParameter(17, "title", "Choisir un fichier");
            builder.AddComponentParameter(18, "ChooseText", "...");
            builder.AddComponentParameter(19, "Url", GetUploadUrl());
            builder.AddComponentParameter(20, "Complete", EventCallback.Factory.Create<UploadCompleteEventArgs>(this, UpdateValue));
            builder.AddComponentParameter(21, "Progress", EventCallback.Factory.Create<UploadProgressArgs>(this, UpdateName));
            builder.AddComponentParameter(22, "Error", EventCallback.Factory.Create<UploadErrorEventArgs>(this, OnError));
            // Accept limits the file picker to the column's DocTypes.
            builder.AddComponentParameter(23, "Accept", HeaderData.DocTypes);
            builder.AddComponentReferenceCapture(24, value => _upload = (RadzenUpload)value);
            builder.CloseComponent();

            builder.CloseElement();
        }

        #endregion

        #region Properity

        private string _data { get; set; }

        private bool _loading { get; set; }

        private string _fileName;

        #endregion

        #region Reponse

        #endregion

        #region Event

        #endregion

        #region Method

        void UpdateName(UploadProgressArgs args)
        {
            _loading = true;
            // Each call re-reads the first file's name; a null args, as ClearData passes, yields
            // an empty name.
            _fileName = args?.Files.FirstOrDefault()?.Name ?? "";
        }

        async Task OnError(UploadErrorEventArgs args)
        {
            // Only the component's fields are reset here; the entity property keeps whatever value
            // it had before the failed upload.
            _fileName = "";
            _data = "";
            _loading = false;
            var errorData = new ErrorData
            {
                Gere = true,
                Message = "Une erreur s'est produite lors de l'envoi du document"
            };

            await _modalService.ShowError(errorData, "Une erreur est survenue");

        }

        /// <summary>
        /// Met à jour la valeur de la propriété
        /// </summary>
        private void UpdateValue(UploadCompleteEventArgs args)
        {
            _loading = false;
            // The server reply is parsed as a JSON string literal, so a RawResponse of
            // "\"docs/a.pdf\"" becomes docs/a.pdf. A null args clears the value to null.
            _data = args != null ? JsonConvert.DeserializeObject<string>(args.RawResponse) : null;
            EntityData.SetPropertyValue(HeaderData.PropertyName, _data);
        }

        protected override void OnInitialized()
        {
            _data = EntityData.GetPropertyValue(HeaderData.PropertyName) as string ?? "";
            // The shown file name is looked up under HeaderData.Name, while the value itself comes
            // from HeaderData.PropertyName.
            EntityData.ForeignData.TryGetValue(HeaderData.Name, out _fileName);
        }

        private void ClearData()
        {
            // Order matters here. UpdateName(null) empties the name but sets _loading to true, and
            // UpdateValue(null) then clears _loading and writes null to the entity. The reverse
            // order would leave the loading placeholder showing.
            UpdateName(null);
            UpdateValue(null);
        }

        private string GetUploadUrl()
        {
            // The full names of the entity type and its assembly are combined onto the document
            // endpoint, so the upload request carries which entity type the file belongs to.
            var entityName = typeof(T).FullName;
            var assemblyName = typeof(T).Assembly.FullName;
            return UriExtent.Combine(_parameterFrontService.GetAddDocumentUrl(), false,  entityName, assemblyName).ToString();
        }

        #endregion

    }
}
