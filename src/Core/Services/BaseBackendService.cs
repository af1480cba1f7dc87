using System.Net.Http.Json;
using Microsoft.AspNetCore.WebUtilities;

namespace DraveRa.Core.Services;

/// <summary>
/// Client of the data API's table routes (tables/{table}) and custom routes; failed reads throw,
/// failed custom requests give null.
/// </summary>
public abstract class BaseBackendService
{
    protected HttpClient client;

    protected BaseBackendService(HttpClient client)
    {
        this.client = client;
    }

    /// <summary>
    /// Reads rows with an OData filter; skip and take page them. The parts are sent only when set.
    /// </summary>
    protected async Task<IEnumerable<T>> GetTableData<T>(string table, string filter = "", int? skip = null, int? take = null)
    {
        var query = new Dictionary<string, string?>();

        if (!string.IsNullOrWhiteSpace(filter)) query["$filter"] = filter;
        if (skip.HasValue) query["$skip"] = skip.Value.ToString();
        if (take.HasValue) query["$top"] = take.Value.ToString();

        return await client.GetFromJsonAsync<IEnumerable<T>>(QueryHelpers.AddQueryString($"tables/{table}", query)) ?? Enumerable.Empty<T>();
    }

    protected async Task<T> GetTableRow<T>(string table, string id)
        => (await client.GetFromJsonAsync<T>($"tables/{table}/{Uri.EscapeDataString(id)}"))!;

    protected async Task AddTableData<T>(string table, T item)
        => (await client.PostAsJsonAsync($"tables/{table}", item)).EnsureSuccessStatusCode();

    protected async Task SetTableData<T>(string table, string id, T item)
        => (await client.PatchAsJsonAsync($"tables/{table}/{Uri.EscapeDataString(id)}", item)).EnsureSuccessStatusCode();

    protected async Task RemoveTableData<T>(string table, string id)
        => (await client.DeleteAsync($"tables/{table}/{Uri.EscapeDataString(id)}")).EnsureSuccessStatusCode();

    /// <summary>
    /// Posts to a custom API route (api/{route}); the buffered answer, or null when it failed.
    /// </summary>
    protected Task<HttpContent?> PlaceApiRequest(string route, object body)
        => PlaceBackendRequest($"api/{route}", body, string.Empty);

    /// <summary>
    /// Posts to a route of the backend, with the query appended when given; the buffered answer,
    /// or null when it failed.
    /// </summary>
    protected async Task<HttpContent?> PlaceBackendRequest(string route, object body, string query)
    {
        var response = await client.PostAsJsonAsync(string.IsNullOrWhiteSpace(query) ? route : $"{route}?{query}", body);

        return response.IsSuccessStatusCode ? response.Content : null;
    }
}
