/*
 * Tests DataService and TokenService against a fake HTTP handler. The handler records each
 * request's method, unescaped path and query, and body, then returns whatever the current answer
 * delegate builds. Each test sets the answer before it calls, then compares the recorded URIs and
 * bodies. The requests list and the answer delegate are instance state shared between a test and
 * its Recorder; xUnit makes a fresh instance for each test, so they start out empty and defaulted.
 * The static Mapper is built once from the AutoMapper profiles in DataService's assembly and also
 * serves the mapping test.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text;
using AutoMapper;
using DraveRa.Core.Services.Insight;
using Microsoft.Extensions.DependencyInjection;
using DT = DraveRa.Core.DataTransfers;
using M = DraveRa.Core.Models.Insight;

namespace DraveRa.Insight.Tests;

/// <summary>
/// The requests DataService sends over BaseBackendService, and the maps of the app's profiles.
/// </summary>
public class DataServiceTests
{
    /// <summary>
    /// Filled in the order requests are sent, so the order of the awaited calls decides which index
    /// holds which request.
    /// </summary>
    private readonly List<(HttpMethod Method, string Uri, string Body)> requests = new();

    /// <summary>
    /// Defaults to an empty JSON array, so list calls get empty results unless a test replaces it;
    /// it is read at send time, so reassigning it mid-test affects only later requests.
    /// </summary>
    private Func<HttpRequestMessage, HttpResponseMessage> answer = _ => Json("[]");

    /// <summary>
    /// Static, so the profile scan and the service provider are built once per test run; internal,
    /// so other test classes in the assembly map with the same configuration.
    /// </summary>
    internal static IMapper Mapper { get; } = new ServiceCollection()
        .AddAutoMapper(typeof(DataService).Assembly).BuildServiceProvider().GetRequiredService<IMapper>();

    /// <summary>
    /// Each call builds a new DataService with its own handler, so nothing the service keeps (such
    /// as a cache) carries over between two Service() calls; tests that need the cache reuse one
    /// instance.
    /// </summary>
    private DataService Service() => new(new HttpClient(new Recorder(this)) { BaseAddress = new Uri("https://data.test/") }, Mapper);

    private static HttpResponseMessage Json(string json) => new(HttpStatusCode.OK) { Content = new StringContent(json, Encoding.UTF8, "application/json") };

    private sealed class Recorder(DataServiceTests test) : HttpMessageHandler
    {
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // A request without content is logged with an empty body so tuple comparisons still
            // work.
            var body = request.Content == null ? string.Empty : await request.Content.ReadAsStringAsync(cancellationToken);
            // Unescaped so assertions compare readable text, e.g. %20 becomes a space.
            test.requests.Add((request.Method, Uri.UnescapeDataString(request.RequestUri!.PathAndQuery), body));
            return test.answer(request);
        }
    }

    [Fact]
    public async Task Each_sign_up_call_sends_its_own_token_alone()
    {
        var tokens = new List<string[]>();
        // Header values are captured per request; a token sent twice on one request would show up
        // as an array of two.
        answer = r => { tokens.Add(r.Headers.GetValues("api-token").ToArray()); return Json("\"\""); };
        // TokenService gets one HttpClient for both calls, so a token left on the client's default
        // headers would reach the second request.
        var service = new TokenService(new HttpClient(new Recorder(this)) { BaseAddress = new Uri("https://data.test/") });

        await service.CreateContact("t-1", "Ann", "Lee", "d-1");
        await service.PostponeContact("t-2", "Ann", "Lee", "Acme", "Bob", "d-2");

        // Each inner array must hold exactly its own call's token.
        Assert.Equal(new[] { new[] { "t-1" }, new[] { "t-2" } }, tokens);
    }

    [Fact]
    public async Task A_search_is_quoted_into_substringof_and_paged_with_skip_and_top()
    {
        // The single quote in O'Neil is doubled inside the substringof literal, and skip 10 and
        // top 20 follow the filter as $skip and $top.
        await Service().GetContact(true, "O'Neil", 10, 20);
        // A whitespace-only name adds no filter, so the request is the bare table path with no
        // query string.
        await Service().GetCompany(" ");

        Assert.Equal("/tables/Contact?$filter=IsInternal eq true and substringof('O''Neil', FullName)&$skip=10&$top=20", requests[0].Uri);
        Assert.Equal("/tables/Company", requests[1].Uri);
    }

    [Fact]
    public async Task Filters_carry_quoted_strings_bare_numbers_and_lowercase_flags()
    {
        // The measure id goes out unquoted, the flags as lowercase true/false, and the string ids
        // in single quotes; IsGrouped and IsLabeled appear although the call does not pass them.
        await Service().GetMeasureValue("118", "BCP", "c-1", isCounted: false);
        // StoryGroup.General is sent as its numeric value 2, and the dates as quoted yyyyMMdd
        // strings without separators.
        await Service().GetStoryByGroup(DraveRa.Core.StoryGroup.General, "x", new DateTime(2026, 1, 2), new DateTime(2026, 3, 4));
        // IsDetailed eq false is added although only the category is passed.
        await Service().GetReport("Financial");

        Assert.Equal("/tables/MeasureValue?$filter=MeasureId eq 118 and IsGrouped eq true and IsLabeled eq false and IsCounted eq false and RiskId eq 'BCP' and CompanyId eq 'c-1'", requests[0].Uri);
        Assert.Equal("/tables/Story?$filter=Group eq 2 and StartDate eq '20260102' and EndDate eq '20260304' and substringof('x', Title)", requests[1].Uri);
        Assert.Equal("/tables/Report?$filter=Category eq 'Financial' and IsDetailed eq false", requests[2].Uri);
    }

    [Fact]
    public async Task Writes_use_post_patch_and_delete_with_json_bodies()
    {
        var service = Service();
        // The transfer has no id set here, and the patch path still ends in "unknown"; bodies are
        // serialized with camelCase names.
        await service.UpdateUserLicense(new DT.UserLicense { IsAcceptanceReqiured = true });
        await service.InsertStoryFeedback("s-1", false);
        await service.DeleteContact("c-2");
        await service.InsertResourceLog("terms");

        Assert.Equal((HttpMethod.Patch, "/tables/UserLicense/unknown"), (requests[0].Method, requests[0].Uri));
        Assert.Contains("\"isAcceptanceReqiured\":true", requests[0].Body);
        // The whole tuple is compared, so the body must match exactly, including property order.
        Assert.Equal((HttpMethod.Post, "/tables/StoryFeedback", "{\"eventId\":\"s-1\",\"isRelevant\":false}"), requests[1]);
        Assert.Equal((HttpMethod.Delete, "/tables/Contact/c-2"), (requests[2].Method, requests[2].Uri));
        // Only the entry is passed in; the body carries typeId 2 ahead of it.
        Assert.Contains("\"typeId\":2,\"entry\":\"terms\"", requests[3].Body);
    }

    [Fact]
    public async Task Risks_are_cached_once_loaded_but_an_empty_answer_is_asked_again()
    {
        // One instance across all three calls, so they share its risk cache.
        var service = Service();
        // The first call gets the default empty array, which is not kept. The second call
        // therefore asks again, gets one risk and keeps it, and the third call sends nothing: two
        // requests in all.
        await service.GetRisks();
        answer = _ => Json("[{\"id\":\"1\",\"code\":\"BCP\"}]");
        await service.GetRisks();
        var risks = await service.GetRisks();

        Assert.Equal(2, requests.Count);
        Assert.Equal("BCP", Assert.Single(risks).Code);
    }

    [Fact]
    public async Task Stacked_values_get_every_series_and_their_share_with_the_groups_loaded_once()
    {
        // The answer is chosen per request by path: MeasureGroup gets the group names, anything
        // else gets three stacked values for measure 116.
        answer = request => Json(request.RequestUri!.AbsolutePath.EndsWith("MeasureGroup")
            ? "[{\"groupId\":7,\"value\":1,\"name\":\"High\"},{\"groupId\":7,\"value\":2,\"name\":\"Low\"},{\"groupId\":8,\"value\":1,\"name\":\"Other\"}]"
            : "[{\"measureId\":116,\"group1Value\":1,\"group2Id\":7,\"group2Value\":1,\"value1\":3},{\"measureId\":116,\"group1Value\":1,\"group2Id\":7,\"group2Value\":2,\"value1\":1},{\"measureId\":116,\"group1Value\":2,\"group2Id\":7,\"group2Value\":2,\"value1\":5}]");
        var service = Service();

        // Group1 value 1 holds 3 and 1 in group2 values 1 and 2, a total of 4, so its shares are
        // 0.75 and 0.25. Group1 value 2 holds only 5 in group2 value 2, so a point with share 0 is
        // added for series 1, and the 5 gets share 1.
        var values = (await service.GetMeasureValue("116", isStacked: true)).ToList();
        // The second call on the same instance must reuse the loaded groups, so only one
        // MeasureGroup request may appear.
        await service.GetMeasureValue("116", isStacked: true);

        Assert.Equal(new[] { (1, 1, 0.75m), (1, 2, 0.25m), (2, 1, 0m), (2, 2, 1m) }, values.Select(v => (v.Group1Value, v.Group2Value, v.Ratio)));
        // The added point (2, 1) takes its name from group 7, value 1.
        Assert.Equal("High", values[2].Group2Name);
        Assert.Single(requests, r => r.Uri.StartsWith("/tables/MeasureGroup"));
    }

    [Fact]
    public async Task A_rendered_file_is_named_by_its_content_location_and_a_failure_gives_an_empty_file()
    {
        // The file name is expected to come from the Content-Location path, unescaped and with its
        // leading slash: /Risk%20Ratings.csv becomes /Risk Ratings.csv.
        answer = _ => new HttpResponseMessage(HttpStatusCode.OK)
        {
            Content = new ByteArrayContent(Encoding.UTF8.GetBytes("a,b")) { Headers = { ContentType = new("text/csv"), ContentLocation = new Uri("https://data.test/Risk%20Ratings.csv") } }
        };
        // The render context is mapped from a blob model, so the request body carries the blob's
        // container.
        var file = await Service().RenderFile(Mapper.Map<DT.RenderContext>(new M.Blob { Container = "terms", Name = "upgrade.txt" }));
        // On a 404, RenderFile returns a file whose Content is null instead of throwing.
        answer = _ => new HttpResponseMessage(HttpStatusCode.NotFound);
        var missing = await Service().RenderFile(new DT.RenderContext());

        Assert.Equal(("/Risk Ratings.csv", "text/csv", "a,b"), (file.FileName, file.MediaType, Encoding.UTF8.GetString(file.Content)));
        Assert.Contains("\"container\":\"terms\"", requests[0].Body);
        Assert.Null(missing.Content);
    }

    [Fact]
    public void Transfers_map_to_the_models_the_pages_read()
    {
        // Flat transfer fields land in the nested model: MeasureId 116 becomes Measure.Id "116" as
        // a string.
        var value = Mapper.Map<M.MeasureValue>(new DT.MeasureValue { MeasureId = 116, Title = "Rated", Group1Name = "Jan", Ratio = 0.5m });
        // Two maps chained: the decimal coordinates become doubles, and the disaster gets the
        // group "Disasters with Sites" and IsForecast false.
        var incident = Mapper.Map<M.Disaster>(Mapper.Map<M.Incident>(new DT.Incident { Id = "i", Latitude = 1.5m, Longitude = -2.25m }));
        // A site filter maps into a MeasureValue: Name becomes Group1Name and Value becomes
        // Group1Value.
        var filter = Mapper.Map<M.MeasureValue>(new DT.SiteFilter { Id = "f", Name = "Plastics", Value = 4 });
        var profile = Mapper.Map<M.UserProfile>(new DT.UserProfile { Id = Guid.NewGuid().ToString(), Domains = new[] { new DT.Domain { Id = "a.example" } } });
        // The reverse direction, from the model back to the transfer.
        var license = Mapper.Map<DT.UserLicense>(new M.UserLicense { IsQuickStartReqiured = true });

        Assert.Equal(("116", "Rated", "Jan", 0.5m), (value.Measure.Id, value.Measure.Title, value.Group1Name, value.Ratio));
        Assert.Equal((1.5, -2.25, "Disasters with Sites", false), (incident.Latitude, incident.Longitude, incident.Group, incident.IsForecast));
        Assert.Equal(("f", "Plastics", 4), (filter.Id, filter.Group1Name, filter.Group1Value));
        Assert.True(profile.IsValid);
        Assert.Equal("a.example", Assert.Single(profile.Domains).Id);
        Assert.True(license.IsQuickStartReqiured);
    }
}
