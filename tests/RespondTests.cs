/*
 * Tests the respond pages through MapHost helpers. OpenMap renders the page into App, which the
 * later helpers query, and Click and Eventually act on it and retry the checks. Map drawing is
 * observed through recorded JS calls: Calls and Arg read invocations such as
 * MapsObjectManager.invoke, and Created returns the objects built, such as Polylines. The Map
 * collection keeps these tests from running in parallel with other tests in that collection.
 */
using System.Net.Http.Json;
using System.Text.Json;
using Bunit;
using DT = DraveRa.Core.DataTransfers;

namespace DraveRa.Insight.Tests;

/// <summary>
/// /respond and /respond/{id}.
/// </summary>
[Collection("Map")]
public class RespondTests : MapHost
{
    /// <summary>
    /// A user id passed to Open in place of a named user. This user lacks the crises feature.
    /// </summary>
    private const string NoCrises = "10000000-0000-4000-8000-000000000011";

    [Fact]
    public void A_user_without_the_crises_feature_is_not_granted()
    {
        var app = Open("respond", NoCrises);

        app.WaitForAssertion(() => Assert.Contains("This feature is not available.", Contents));
        Assert.Empty(app.FindAll(".e-panel"));
    }

    [Fact]
    public void The_page_lists_the_disasters_once_with_the_map_the_trends_and_the_toolbar()
    {
        OpenMap();

        // Typhoon Hana is an incident and a forecast at once.
        Assert.Single(App.FindAll(".item-title"), v => v.TextContent == "Typhoon Hana");
        // Blank titles are skipped, and Typhoon Hana, counted once, is among the seven.
        Assert.Equal(7, App.FindAll(".item-title").Count(v => v.TextContent != ""));
        Assert.Contains("5 Disasters with Sites in Area, 7 Sites Impacted or Unsure", App.Markup);
        Assert.Contains("16 Avg Hours to Respond, 81% Responded", App.Markup);
        Assert.NotEmpty(App.FindAll("[title='List reports']"));
        Assert.NotEmpty(App.FindAll("[title='Show recommendations']"));
    }

    [Fact]
    public async Task Clicking_an_incident_shows_the_sites_linked_to_it()
    {
        OpenMap();

        // Clicks the first incident's action.
        await Click(".item-action");

        // The earthquake's 60 miles hold the three sites around Tokyo.
        await Eventually(() => Assert.Contains("3 site(s) total", Messages));
        // The polyline drawn for the incident's area has 46 points in its path.
        Assert.Equal(46, Created("Polyline").Single().GetProperty("path").GetArrayLength());
    }

    [Fact]
    public async Task The_address_of_a_forecast_opens_the_page_on_its_area()
    {
        OpenMap("respond?id=70000000-0000-4000-8000-000000000022&f=true");

        // The view fits the last of the forecast's two areas.
        await Eventually(() => Assert.Contains(Calls("MapsObjectManager.invoke"), i => Arg(i, 1) == "fitBounds" &&
            ((JsonElement)i.Arguments[2]).GetProperty("west").GetDouble() == 127 && ((JsonElement)i.Arguments[2]).GetProperty("east").GetDouble() == 129));
    }

    [Fact]
    public async Task The_site_category_filters_hold_the_options_of_the_profile_categories()
    {
        OpenMap();

        await Click(".show-icon");

        Assert.Equal(["Location", "Activity", "Commodity", "Division"], App.FindAll(".menu-control label > span").Select(v => v.TextContent));
        // Opening the first three multiselects renders their option lists. The fourth, Division,
        // is neither opened nor checked.
        for (var i = 0; i < 3; i++) await Click(".e-multi-select-wrapper", i);
        await Eventually(() => Assert.Equal(["Manufacturing Assembly Distribution", "Electronics Metals Chemicals", "Automotive Consumer"],
            App.FindAll(".e-multiselect").Select(v => string.Join(" ", v.QuerySelectorAll(".e-list-item").Select(o => o.TextContent.Trim())))));
    }

    [Fact]
    public async Task Maximising_the_map_switches_the_layout_and_restoring_switches_back()
    {
        OpenMap();

        // Maximising leaves the map as the only panel, and restoring brings back all four.
        await Click(".maximize-icon");
        await Eventually(() => Assert.Single(App.FindAll(".e-panel")));
        await Click(".minimize-icon");
        await Eventually(() => Assert.Equal(4, App.FindAll(".e-panel").Count));
    }

    [Fact]
    public async Task The_crisis_view_shows_the_toolbar_over_an_empty_body_and_logs_the_visit()
    {
        var app = Open("respond/60000000-0000-4000-8000-000000000001", Full);

        app.WaitForElement(".e-toolbar");
        // The crisis view keeps the dashboard wrapper empty.
        Assert.Empty(app.Find(".dashboard-wrapper").Children);
        // The log row is polled through Eventually, and .Result blocks on the request inside each
        // retry.
        await Eventually(() => Assert.Contains(Data(Full).GetFromJsonAsync<DT.UserLog[]>("tables/UserLog").Result,
            v => v.Entry == "RESPOND" && v.Parameters == "60000000-0000-4000-8000-000000000001"));
    }
}
