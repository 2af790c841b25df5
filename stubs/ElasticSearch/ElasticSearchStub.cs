// Stand-in for an Elasticsearch 7 server, used by the tests and the example because no server can
// be had here. It keeps its indices in memory and answers the calls that NEST makes for this back
// end: the product check, index, delete and bulk writes, and searches with term, terms, bool and
// multi_match queries, sort, from and size. Everything else is left out.
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace ElasticSearch;

public static class ElasticSearchStub
{
    public static void Main(string[] args)
    {
        Create(args).Run();
    }

    /// <summary>
    /// The server, not yet started; give "--urls" in args to choose where it listens.
    /// </summary>
    public static WebApplication Create(params string[] args)
    {
        var builder = WebApplication.CreateSlimBuilder(args);
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        var app = builder.Build();
        var indices = new Dictionary<string, Dictionary<string, JsonObject>>();

        app.Use((context, next) =>
        {
            context.Response.Headers["X-elastic-product"] = "Elasticsearch";
            return next();
        });
        app.MapGet("/", () => new
        {
            name = "stub", cluster_name = "stub", tagline = "You Know, for Search",
            version = new { number = "7.17.5", build_flavor = "default" },
        });
        app.MapPut("/{index}/_doc/{id}", async (string index, string id, HttpRequest request) =>
        {
            var document = (await JsonNode.ParseAsync(request.Body))!.AsObject();
            lock (indices)
            {
                var result = Store(indices, index, id, document);
                return Results.Json(Written(index, id, result), statusCode: result == "created" ? 201 : 200);
            }
        });
        app.MapDelete("/{index}/_doc/{id}", (string index, string id) =>
        {
            lock (indices)
            {
                var result = Remove(indices, index, id);
                return Results.Json(Written(index, id, result), statusCode: result == "deleted" ? 200 : 404);
            }
        });
        app.MapPost("/{index}/_bulk", async (string index, HttpRequest request) =>
        {
            var lines = new Queue<string>((await new StreamReader(request.Body).ReadToEndAsync())
                .Split('\n', StringSplitOptions.RemoveEmptyEntries));
            var items = new JsonArray();
            lock (indices)
            {
                while (lines.TryDequeue(out var line))
                {
                    var (action, meta) = JsonNode.Parse(line)!.AsObject().First();
                    var target = meta?["_index"]?.GetValue<string>() ?? index;
                    var id = meta?["_id"]?.GetValue<string>() ?? Guid.NewGuid().ToString();
                    var result = action == "delete"
                        ? Remove(indices, target, id)
                        : Store(indices, target, id, JsonNode.Parse(lines.Dequeue())!.AsObject());
                    var item = JsonSerializer.SerializeToNode(Written(target, id, result))!.AsObject();
                    item["status"] = result == "created" ? 201 : result == "not_found" ? 404 : 200;
                    items.Add(new JsonObject { [action] = item });
                }
            }

            return Results.Json(new { took = 0, errors = false, items });
        });
        app.MapPost("/{index}/_search", async (string index, HttpRequest request) =>
        {
            var body = (await JsonNode.ParseAsync(request.Body))?.AsObject() ?? new JsonObject();
            List<JsonObject> hits;
            lock (indices)
            {
                if (!indices.TryGetValue(index, out var documents))
                {
                    return Results.Json(new
                    {
                        error = new { type = "index_not_found_exception", reason = $"no such index [{index}]", index },
                        status = 404,
                    }, statusCode: 404);
                }

                // Documents here are searchable as soon as they are written, whereas Elasticsearch
                // shows them to searches only after a refresh.
                hits = documents.Values.Where(x => Matches(body["query"], x)).ToList();
            }

            // LINQ's ordering is stable, so sorting on the last key first leaves the first key in charge.
            foreach (var sort in Clauses(body["sort"]).Reverse())
            {
                var (field, order) = sort is JsonObject o ? o.First() : new KeyValuePair<string, JsonNode?>(Text(sort), null);
                var descending = Text(order is JsonObject ? order["order"] : order) == "desc";
                hits = hits.OrderBy(x => Values(x, field).FirstOrDefault(), Comparer<JsonNode?>.Create((a, b) =>
                    a is null || b is null ? (a is null ? 1 : 0) - (b is null ? 1 : 0) : (descending ? -1 : 1) * Compare(a, b)))
                    .ToList();
            }

            var from = body["from"]?.GetValue<int>() ?? 0;
            var size = body["size"]?.GetValue<int>() ?? 10;
            // Every hit scores 1.0 instead of by relevance, so an unsorted search keeps storage
            // order rather than score order. _id is taken from the document's own "id" field, not
            // from the id it was stored under as in Elasticsearch.
            return Results.Json(new
            {
                took = 0, timed_out = false,
                _shards = new { total = 1, successful = 1, skipped = 0, failed = 0 },
                hits = new
                {
                    total = new { value = hits.Count, relation = "eq" },
                    max_score = 1.0,
                    hits = hits.Skip(from).Take(size).Select(x => new
                    {
                        _index = index, _type = "_doc", _id = Text(x["id"]), _score = 1.0, _source = x,
                    }),
                },
            });
        });
        return app;
    }

    private static string Store(Dictionary<string, Dictionary<string, JsonObject>> indices, string index, string id,
        JsonObject document)
    {
        if (!indices.TryGetValue(index, out var documents))
        {
            indices[index] = documents = new Dictionary<string, JsonObject>();
        }

        var result = documents.ContainsKey(id) ? "updated" : "created";
        documents[id] = document;
        return result;
    }

    private static string Remove(Dictionary<string, Dictionary<string, JsonObject>> indices, string index, string id)
    {
        return indices.TryGetValue(index, out var documents) && documents.Remove(id) ? "deleted" : "not_found";
    }

    private static object Written(string index, string id, string result)
    {
        // _version is always 1 and _seq_no always 0, whereas Elasticsearch raises both on each
        // write to a document.
        return new
        {
            _index = index, _type = "_doc", _id = id, _version = 1, result,
            _shards = new { total = 1, successful = 1, failed = 0 }, _seq_no = 0, _primary_term = 1,
        };
    }

    private static bool Matches(JsonNode? query, JsonObject document)
    {
        if (query is not JsonObject { Count: > 0 } queryObject)
        {
            return true;
        }

        var (kind, body) = queryObject.First();
        switch (kind)
        {
            case "match_all":
                return true;
            case "term":
            {
                var (field, condition) = body!.AsObject().First();
                // A term is compared with the whole stored value, unanalysed and case-sensitive,
                // as Elasticsearch does for a keyword field but not for a text field.
                var value = Text(condition is JsonObject ? condition["value"] : condition);
                return Values(document, field).Any(x => Text(x) == value);
            }
            case "terms":
            {
                var (field, terms) = body!.AsObject().First();
                return Values(document, field).Any(x => terms!.AsArray().Any(t => Text(t) == Text(x)));
            }
            case "multi_match":
            {
                var words = Words(Text(body!["query"])).Distinct().ToList();
                var found = body["fields"]!.AsArray().SelectMany(f => Values(document, Text(f)))
                    .SelectMany(x => Words(Text(x))).ToHashSet();
                return words.Count(found.Contains) >= Minimum(body["minimum_should_match"], words.Count, 1);
            }
            case "bool":
            {
                var should = Clauses(body!["should"]).ToList();
                var required = Clauses(body["must"]).Concat(Clauses(body["filter"])).ToList();
                return required.All(x => Matches(x, document))
                       && !Clauses(body["must_not"]).Any(x => Matches(x, document))
                       && should.Count(x => Matches(x, document)) >=
                       Minimum(body["minimum_should_match"], should.Count, should.Count > 0 && required.Count == 0 ? 1 : 0);
            }
            default:
                // Query types other than those above fail the request, whereas Elasticsearch
                // supports many more.
                throw new NotSupportedException($"The query {kind} is not supported.");
        }
    }

    /// <summary>
    /// A number, a negative number (all but that many) or a percentage of the count.
    /// </summary>
    private static int Minimum(JsonNode? minimumShouldMatch, int count, int byDefault)
    {
        if (minimumShouldMatch is null)
        {
            return byDefault;
        }

        var text = Text(minimumShouldMatch);
        var number = int.Parse(text.TrimEnd('%'));
        number = text.EndsWith('%') ? count * number / 100 : number;
        return number < 0 ? count + number : number;
    }

    /// <summary>
    /// The values of a field: "x.keyword" reads x, a dotted name walks into objects, arrays give each item.
    /// </summary>
    private static IEnumerable<JsonNode> Values(JsonObject document, string field)
    {
        IEnumerable<JsonNode?> nodes = new[] { document };
        foreach (var part in (field.EndsWith(".keyword") ? field[..^8] : field).Split('.'))
        {
            nodes = nodes.SelectMany<JsonNode?, JsonNode?>(x => x is JsonObject o && o.TryGetPropertyValue(part, out var value)
                ? value is JsonArray array ? array : new[] { value }
                : Array.Empty<JsonNode?>());
        }

        return nodes.OfType<JsonNode>();
    }

    private static IEnumerable<JsonNode?> Clauses(JsonNode? node)
    {
        return node is JsonArray array ? array : node is null ? Array.Empty<JsonNode?>() : new[] { node };
    }

    private static string Text(JsonNode? node)
    {
        return node is JsonValue value && value.TryGetValue<string>(out var text) ? text : node?.ToJsonString() ?? string.Empty;
    }

    private static IEnumerable<string> Words(string text)
    {
        return Regex.Split(text.ToLowerInvariant(), @"\W+").Where(x => x.Length > 0);
    }

    private static int Compare(JsonNode a, JsonNode b)
    {
        return a.GetValueKind() == JsonValueKind.Number && b.GetValueKind() == JsonValueKind.Number
            ? a.GetValue<double>().CompareTo(b.GetValue<double>())
            : string.CompareOrdinal(Text(a), Text(b));
    }
}
