/*
 * A paging request that also carries metadata field-value queries.
 */
using GALREVAN.Framework.Common;

namespace GALREVAN.Metadata.Models.Query;

public class MetadataQueryModel : PaginationRequest
{
    public List<MetadataQuery>? MetaDataQueries { get; set; }
}
