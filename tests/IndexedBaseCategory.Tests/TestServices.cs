using ElasticSearch;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using GALREVAN.Framework.Business;
using GALREVAN.IndexedBaseCategory.Business;

namespace IndexedBaseCategory.Tests;

/// <summary>
/// Fills a container as a caller does, with the search settings of the given applications.
/// </summary>
public static class TestServices
{
    /// <summary>
    /// One actor is shared by every test, so its Id is the expected CreatedByUserId throughout.
    /// </summary>
    public static readonly RequestUser Actor = new() { Id = Guid.NewGuid() };

    public static ServiceProvider Create(LogRecorder logs, Action<IServiceCollection>? register = null,
        params (Guid ApplicationId, string Url)[] engines)
    {
        // Every application gets the same index name "Categories", so documents of different
        // applications share one index in the stub.
        var configuration = new ConfigurationBuilder().AddInMemoryCollection(engines.SelectMany(x =>
            new Dictionary<string, string?>
            {
                [$"ElasticSearch:{x.ApplicationId}:Url"] = x.Url,
                [$"ElasticSearch:{x.ApplicationId}:IndexName"] = "Categories",
            })).Build();
        var services = new ServiceCollection().AddLogging(x => x.AddProvider(logs))
            .RegisterIndexedCategoryComponents(configuration);
        // Runs after the standard registrations, so services registered here take precedence when
        // resolved.
        register?.Invoke(services);
        return services.BuildServiceProvider();
    }
}

public class LogRecorder : ILoggerProvider, ILogger
{
    public List<string> Errors { get; } = new();

    public ILogger CreateLogger(string categoryName) => this;
    public IDisposable? BeginScope<TState>(TState state) where TState : notnull => null;
    public bool IsEnabled(LogLevel logLevel) => true;

    public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception,
        Func<TState, Exception?, string> formatter)
    {
        // Only Error and Critical entries are kept, as formatted text. The lock guards the list,
        // because the provider is a single instance shared by every logger it creates.
        if (logLevel >= LogLevel.Error)
        {
            lock (Errors)
            {
                Errors.Add(formatter(state, exception));
            }
        }
    }

    public void Dispose()
    {
    }
}

/// <summary>
/// The Elasticsearch stand-in, started once on a free loopback port for the tests that search.
/// </summary>
public sealed class ElasticSearchFixture : IAsyncLifetime
{
    /// <summary>
    /// Port 0 lets the system choose a free port. Url can only report the real address once
    /// InitializeAsync has started the server.
    /// </summary>
    private readonly WebApplication _server = ElasticSearchStub.Create("--urls", "http://127.0.0.1:0");

    public string Url => _server.Urls.First();

    public Task InitializeAsync() => _server.StartAsync();

    public async Task DisposeAsync() => await _server.DisposeAsync();
}
