// Stand-in for the BlazorParameter server (api/BlazorParameter), which is not in this repository:
// the entities of the calling app and their documents, kept in memory for the life of the process.
// Columns come from the entity type's System.ComponentModel.DataAnnotations attributes.
using System.Collections.Concurrent;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Reflection;
using System.Text.Json;
using BlazorParameter.Commons.DataObjects;
using BlazorParameter.Commons.Enums;
using BlazorParameter.Commons.Interfaces;
using ErrorHandler.Abstractions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Routing;

namespace BlazorParameter.Server;

public static class BlazorParameterApi
{
    private record Document(string Name, string ContentType, byte[] Content);

    /// <summary>
    /// Entités par type et documents, en mémoire
    /// </summary>
    private class Storage
    {
        private readonly ConcurrentDictionary<Type, ConcurrentDictionary<string, IParametrable>> _entities = new();

        public ConcurrentDictionary<string, Document> Documents { get; } = new();

        public ConcurrentDictionary<string, IParametrable> Entities(Type type) => _entities.GetOrAdd(type, _ => new());

        /// <summary>
        /// Libellé d'une entité : la valeur de sa première colonne Text
        /// </summary>
        public string Label(Type type, string? id)
        {
            if (id == null || !Entities(type).TryGetValue(id, out var entity)) return "";
            var property = type.GetProperties().FirstOrDefault(p => p.Name != nameof(IParametrable.Id) && GetParameterType(p) == EParameterType.Text);
            return property == null ? id : property.GetValue(entity)?.ToString() ?? "";
        }

        public ParameterEntitiesData<T> GetEntitiesData<T>() where T : class, IParametrable, new()
        {
            var columns = GetHeaderData(typeof(T)).Columns;
            return new ParameterEntitiesData<T>
            {
                EntitiesData = Entities(typeof(T)).Values.Cast<T>().Select(entity =>
                {
                    var data = new ParameterEntityData<T> { Entity = entity };
                    foreach (var column in columns)
                    {
                        var value = data.GetPropertyValue(column.PropertyName) as string;
                        if (column.EParameterType == EParameterType.Entity)
                            data.ForeignData[column.Name] = Label(GetReferencedType(typeof(T).GetProperty(column.PropertyName)!)!, value);
                        else if (column.EParameterType == EParameterType.Doc)
                            data.ForeignData[column.Name] = value != null && Documents.TryGetValue(value, out var document) ? document.Name : "";
                    }
                    return data;
                }).ToList()
            };
        }
    }

    public static IEndpointRouteBuilder MapBlazorParameterApi(this IEndpointRouteBuilder endpoints)
    {
        var storage = new Storage();
        var api = endpoints.MapGroup("api/BlazorParameter");

        api.MapGet("GetParameterHeaderData", (string entityName, string assemblyName) =>
            WithType(entityName, assemblyName, type => Results.Ok(GetHeaderData(type))));

        api.MapGet("GetParameterEntitiesData", (string entityName, string assemblyName) =>
            WithType(entityName, assemblyName, type => Results.Ok(typeof(Storage).GetMethod(nameof(Storage.GetEntitiesData))!.MakeGenericMethod(type).Invoke(storage, null))));

        api.MapGet("GetSelectValues", (string entityName, string assemblyName, string displayName) =>
            WithType(entityName, assemblyName, type =>
                GetHeaderData(type).Columns.FirstOrDefault(c => c.Name == displayName) is { } column && GetReferencedType(type.GetProperty(column.PropertyName)!) is { } referenced
                    ? Results.Ok(storage.Entities(referenced).Keys.ToDictionary(id => id, id => storage.Label(referenced, id)))
                    : Error($"La colonne {displayName} ne référence aucune entité")));

        api.MapPost("AddOrUpdate", (string entityName, string assemblyName, [FromBody] string serializedObject) =>
            WithType(entityName, assemblyName, type =>
            {
                var entity = (IParametrable)JsonSerializer.Deserialize(serializedObject, type, JsonSerializerOptions.Web)!;
                if (string.IsNullOrEmpty(entity.Id))
                    entity.Id = Guid.NewGuid().ToString();
                storage.Entities(type)[entity.Id] = entity;
                return Results.Ok();
            }));

        api.MapDelete("Delete", (string entityName, string assemblyName, string entityId) =>
            WithType(entityName, assemblyName, type => Results.Ok(storage.Entities(type).TryRemove(entityId, out _))));

        api.MapPost("AddDocument/{entityName}/{assemblyName}", async (IFormFile file) =>
        {
            using var content = new MemoryStream();
            await file.CopyToAsync(content);
            var id = Guid.NewGuid().ToString();
            storage.Documents[id] = new Document(file.FileName, file.ContentType, content.ToArray());
            return Results.Ok(id);
        }).DisableAntiforgery();

        api.MapGet("GetDocument", (string idDocument) =>
            storage.Documents.TryGetValue(idDocument, out var document) ? Results.File(document.Content, document.ContentType, document.Name) : Results.NotFound());

        api.MapDelete("DeleteDocument", (string idDocument) =>
            storage.Documents.TryRemove(idDocument, out _) ? Results.Ok() : Results.NotFound(new ErrorData { Gere = true, Message = "Le document est introuvable" }));

        return endpoints;
    }

    private static IResult Error(string message) => Results.BadRequest(new ErrorData { Gere = true, Message = message });

    private static IResult WithType(string entityName, string assemblyName, Func<Type, IResult> action)
    {
        var type = Type.GetType($"{entityName}, {assemblyName}");
        return type != null && typeof(IParametrable).IsAssignableFrom(type) ? action(type) : Error($"L'entité {entityName} est inconnue");
    }

    /// <summary>
    /// Le type IParametrable nommé par [ForeignKey] sur la propriété, dans l'assembly de l'entité
    /// </summary>
    private static Type? GetReferencedType(PropertyInfo property) =>
        property.GetCustomAttribute<ForeignKeyAttribute>() is { } foreignKey
            ? property.DeclaringType!.Assembly.GetTypes().FirstOrDefault(t => t.Name == foreignKey.Name && typeof(IParametrable).IsAssignableFrom(t))
            : null;

    private static ParameterHeaderData GetHeaderData(Type type) => new()
    {
        Columns = type.GetProperties().Where(p => p.Name != nameof(IParametrable.Id)).Select(p => new ParameterHeaderData.ParameterHeaderColumn
        {
            Name = p.GetCustomAttribute<DisplayAttribute>()?.Name ?? p.Name,
            PropertyName = p.Name,
            EParameterType = GetParameterType(p),
            DocTypes = p.GetCustomAttribute<FileExtensionsAttribute>()?.Extensions
        }).ToList(),
        ChildsData = type.Assembly.GetTypes().Where(t => typeof(IParametrable).IsAssignableFrom(t))
            .SelectMany(t => t.GetProperties().Where(p => p.GetCustomAttribute<ForeignKeyAttribute>()?.Name == type.Name).Select(p => (t.FullName!, p.Name)))
            .ToDictionary()
    };

    private static EParameterType GetParameterType(PropertyInfo property)
    {
        var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
        // FileExtensionsAttribute est aussi un DataTypeAttribute (Upload)
        var dataTypes = property.GetCustomAttributes<DataTypeAttribute>().ToList();
        if (type == typeof(bool)) return EParameterType.CheckBox;
        if (type == typeof(DateTime)) return EParameterType.Date;
        if (type.IsEnum) return EParameterType.Enum;
        if (dataTypes.Any(d => d.CustomDataType == "Color")) return EParameterType.Color;
        if (dataTypes.Any(d => d.DataType == DataType.Upload)) return EParameterType.Doc;
        if (GetReferencedType(property) != null) return EParameterType.Entity;
        return EParameterType.Text;
    }
}
