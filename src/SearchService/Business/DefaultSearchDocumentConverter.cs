/*
 * Reads properties by name through the getter service, so it works for any T, and a property that
 * T lacks yields nothing. The builder sets the identity first. The document then gets its title,
 * code, image, labels, access list and metadata, and after those a fixed set of code and audit
 * values. Both fill steps are virtual so that subclasses can add more.
 */
using GALREVAN.Framework.Entities.Metadata;
using GALREVAN.SearchService.Entities;

namespace GALREVAN.SearchService.Business;

/// <summary>
/// Builds the document of an object, then fills its searchable fields and its addition properties.
/// </summary>
public class DefaultSearchDocumentConverter<T> : ISearchDocumentConverter<T>
{
    private readonly ISearchDocumentBuilder<T> _searchDocumentBuilder;
    private readonly ISearchObjectGetterService<T> _searchObjectGetterService;

    public DefaultSearchDocumentConverter(ISearchDocumentBuilder<T> searchDocumentBuilder,
        ISearchObjectGetterService<T> searchObjectGetterService)
    {
        _searchDocumentBuilder = searchDocumentBuilder;
        _searchObjectGetterService = searchObjectGetterService;
    }

    public async Task<SearchDocumentResponseModel> ConvertAsync(T obj)
    {
        // Identity comes first so that the fill steps only add to a document that already has its
        // id.
        var document = _searchDocumentBuilder.Build(obj);
        await AddDocumentInfo(document, obj);
        await BuildAdditionProperties(document, obj);
        return document;
    }

    protected virtual Task AddDocumentInfo(SearchDocumentResponseModel document, T entity)
    {
        // Name becomes Title, one of the fields that the text searches look at.
        document.Title = GetValue(entity, "Name")?.ToString();
        document.Code = GetValue(entity, "Code")?.ToString();
        document.ImageUrl = GetValue(entity, "ImageUrl")?.ToString();
        // The as cast leaves null when the property is absent or holds another type.
        document.LabelsObjs = GetValue(entity, "LabelsObjs") as List<string>;
        document.ACLObject = GetValue(entity, "ACLObject") as List<string>;
        if (GetValue(entity, "MetadataContentObjs") is IEnumerable<MetadataValue> metadataValues)
        {
            // Entries without a field name are skipped; for duplicate names the first value is
            // kept, since TryAdd does not overwrite.
            foreach (var metadataValue in metadataValues.Where(x => x.FieldName != null))
            {
                TryAddProps(document.Metadata, metadataValue.FieldName!, metadataValue.Value);
            }
        }

        return Task.CompletedTask;
    }

    protected virtual Task BuildAdditionProperties(SearchDocumentResponseModel document, T entity)
    {
        // Code is copied here too, besides document.Code; null values, such as an unset
        // LastModifiedOnDate, are left out.
        foreach (var name in new[] { "Code", "CreatedByUserId", "CreatedOnDate", "LastModifiedByUserId", "LastModifiedOnDate" })
        {
            TryAddProps(document.AdditionProperties, name, GetValue(entity, name));
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Adds a value that is not null under a name not yet present.
    /// </summary>
    protected void TryAddProps(Dictionary<string, object> properties, string name, object? value)
    {
        if (value != null)
        {
            properties.TryAdd(name, value);
        }
    }

    private object? GetValue(T entity, string propertyName)
    {
        return _searchObjectGetterService.GetValue(entity, propertyName);
    }
}
