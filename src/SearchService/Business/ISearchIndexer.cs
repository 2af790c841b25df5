namespace GALREVAN.SearchService.Business;

/// <summary>
/// Re-indexes everything an indexer keeps for one application.
/// </summary>
public interface ISearchIndexer
{
    Task Index(string applicationId);
}
