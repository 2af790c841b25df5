/*
 * Writes category entities into the search index through ISearchObjectService: one entity at a
 * time, a delete by id, or a full reindex that pages through the category repository. Every public
 * operation logs exceptions and swallows them, so callers never see a failure. Index(string) is
 * the entry point that parses an application id and runs the full reindex.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using GALREVAN.BaseCategories.Models;
using GALREVAN.BaseCategory.Business;
using GALREVAN.BaseService.Entities;
using GALREVAN.Framework.Hangfire;
using GALREVAN.SearchService.Business;

namespace GALREVAN.IndexedBaseCategory.Business
{
    public class CategoryMngIndexer : ICategoryMngIndexer, ISearchIndexer
    {
        private readonly ISearchObjectService<BaseCategoryEntity> _searchService;
        private readonly IBaseCategoryRepository _categoryRepository;
        private readonly ILogger<CategoryMngIndexer> _logger;
        
        public CategoryMngIndexer(IBaseCategoryRepository categoryRepository, ISearchObjectService<BaseCategoryEntity> searchService, ILogger<CategoryMngIndexer> logger)
        {
            _categoryRepository = categoryRepository;
            _searchService = searchService;
            _logger = logger;
        }

        [DisableMultipleQueuedItemsFilter]
        public async Task IndexCategory(Guid applicationId, BaseCategoryEntity category)
        {
            try
            {
                var result = await _searchService.IndexAsync(applicationId, category);
                // A null result counts as failure; the throw lands in the catch just below, so it
                // only produces a log entry.
                if (result == null)
                {
                    throw new Exception($"Cannot index category {category.Name}");
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "FailedToIndexCategory");
            }
        }

        [DisableMultipleQueuedItemsFilter]
        public async Task IndexCategories(Guid applicationId)
        {
            _logger.LogInformation($"Indexing the categories...");

            try
            {
                // Page 1 is fetched before the loop to learn TotalPages, and the loop resumes at
                // 2. If the repository reports 3 pages, page 1 is indexed here and pages 2 and 3
                // in the loop. With 0 or 1 pages the loop never runs, though page 1 is still
                // passed to Index even when empty.
                var currentPage = 1;
                var pageSize = 500;
                var queryModel = new BaseCategoryQueryModel()
                {
                    PageSize = pageSize,
                    CurrentPage = currentPage
                };

                var categoryPages = await _categoryRepository.GetAllAsync(applicationId, string.Empty, queryModel);
                var totalPages = categoryPages.TotalPages;

                _logger.LogInformation($"-- Found {totalPages} pages.");
                var categories = categoryPages.Content.ToList();
                await Index(applicationId, categories, currentPage);

                currentPage = 2;
                while (currentPage <= totalPages)
                {
                    // The same query model is reused; only CurrentPage changes, so PageSize stays
                    // 500 for every request.
                    queryModel.CurrentPage = currentPage;
#pragma warning disable CA1848
                    _logger.LogInformation($"-- Getting category page {currentPage}");
#pragma warning restore CA1848
                    categoryPages = await _categoryRepository.GetAllAsync(applicationId, string.Empty, queryModel);
                    var nextPageCategories = categoryPages.Content.ToList();
                    await Index(applicationId, nextPageCategories, currentPage);
                    currentPage++;
                }
            }
            catch (Exception ex)
            {
                // An exception on any page stops the remaining pages, while pages already sent
                // stay indexed. The finish message below is still logged either way.
                _logger.LogError(ex, "Failed to index the categories.");
            }

            _logger.LogInformation($"Finish indexing categories.");
        }

        /// <summary>
        /// The bulk IndexAsync result is not inspected, unlike in IndexCategory, so a failure is
        /// noticed only if it throws.
        /// </summary>
        private async Task Index(Guid applicationId, List<BaseCategoryEntity> categories, int currentPage)
        {
#pragma warning disable CA1848
            _logger.LogInformation($"-- Indexing category page {currentPage}");
#pragma warning restore CA1848
            await _searchService.IndexAsync(applicationId, categories);
#pragma warning disable CA1848
            _logger.LogInformation($"-- Finish indexing category page {currentPage}");
#pragma warning restore CA1848
        }
        
        [DisableMultipleQueuedItemsFilter]
        public async Task DeleteIndexedCategory(Guid applicationId, BaseCategoryEntity category)
        {
            try
            {
                // Deletion uses only category.Id; Name serves just the error message.
                var result = await _searchService.DeleteAsync(applicationId, category.Id);
                if (result == null)
                {
                    throw new Exception($"Cannot delete index {category.Name}");
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "FailedToDeleteIndexFolder");
            }
        }

        public async Task Index(string applicationId)
        {
            // An unparsable or empty-Guid application id returns silently without logging.
            if (!Guid.TryParse(applicationId, out Guid applicationGuid))
            {
                return;
            }
            
            if (applicationGuid != Guid.Empty)
            {
                await IndexCategories(applicationGuid);
            }
        }
    }
}
