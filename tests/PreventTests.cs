/*
 * Drives the rendered app through the prevent pages. Each test opens an address as a given user
 * through the inherited Open. It waits for asynchronous rendering with WaitForAssertion or
 * WaitForElement. It then checks the markup, the navigation URI, recorded JS interop calls or rows
 * read back through Data. The pages and the tests resolve IViewService from the same container, so
 * tests can read the recommendations and reports a page put there. Downloads and full-screen
 * toggles are checked as entries in JSInterop.Invocations, keyed by the JS function name.
 */
using System.Net.Http.Json;
using Bunit;
using DraveRa.Core.Services.Insight;
using Microsoft.Extensions.DependencyInjection;
using DT = DraveRa.Core.DataTransfers;

namespace DraveRa.Insight.Tests;

/// <summary>
/// /prevent (table and charts), /prevent/{id}, and the menu and toolbar around them.
/// </summary>
public class PreventTests : AppHost
{
    /// <summary>
    /// Company ids used in the /prevent/{id} address. The tests below expect the first to share its
    /// risk data and the second not to.
    /// </summary>
    private const string Acme = "30000000-0000-4000-8000-000000000011";
    private const string Cobalt = "30000000-0000-4000-8000-000000000013";

    /// <summary>
    /// Resolved on each access from the test's service container, the one the rendered pages also
    /// use.
    /// </summary>
    private IViewService View => Services.GetRequiredService<IViewService>();

    [Fact]
    public void The_table_has_a_row_per_company_narrows_on_search_and_opens_a_company()
    {
        var app = Open("prevent", Manager);
        // Rows appear only after the data loads, so the count is retried until five company rows
        // show. The 25 indicators then mean five per row.
        app.WaitForAssertion(() => Assert.Equal(5, app.FindAll(".e-grid .e-row").Count));
        Assert.Equal(25, app.FindAll(".e-grid .e-row .widget-indicator").Count);
        // The third row, at index 2, must carry the severity-1 class somewhere in its cells.
        Assert.Contains("severity-1", app.FindAll(".e-grid .e-row")[2].InnerHtml);

        // The grid's search box filters by name. "bor" must leave exactly one row, because
        // Assert.Single fails on zero rows or on several.
        app.Find(".e-grid input").Change("bor");
        app.WaitForAssertion(() => Assert.Equal("Borealis Metals", Assert.Single(app.FindAll(".e-grid .e-row")).TextContent.Trim()));

        // The click runs through InvokeAsync on the renderer's dispatcher, and clicking a row
        // navigates to that company's /prevent/{id}.
        app.InvokeAsync(() => app.Find(".e-grid .e-row").Click());
        app.WaitForAssertion(() => Assert.Equal("http://localhost/prevent/30000000-0000-4000-8000-000000000012", Navigation.Uri));
    }

    [Fact]
    public void The_charts_reload_by_category_drill_down_to_the_report_and_recommend()
    {
        var app = Open("prevent", Full);
        app.WaitForAssertion(() => Assert.Equal("3 of 5 Suppliers Sharing Data, 2 Not Sharing", app.Find(".e-chart-title").TextContent));
        // Loading the chart page stores five recommendations in the view service.
        Assert.Equal(5, View.Recommendations.Count());

        // Choosing category value 1 reloads the charts, and the split moves from 3 sharing and 2
        // not to 4 and 1.
        app.Find(".e-panel select").Change("1");
        app.WaitForAssertion(() => Assert.Equal("4 of 5 Suppliers Sharing Data, 1 Not Sharing", app.Find(".e-chart-title").TextContent));

        // Clicking a pie slice drills down to the completion report for the not-shared group.
        // Argument 0 of downloadFile is the file name.
        app.Find(".e-accumulationchart-svg g").Click();
        app.WaitForAssertion(() => Assert.Equal("Completion Summary (Not Shared).csv", JSInterop.Invocations["WasmUiHelper.downloadFile"].Single().Arguments[0]));
    }

    [Fact]
    public void The_toolbar_search_lists_companies_from_three_letters_and_opens_one()
    {
        var app = Open("prevent", Full);
        app.WaitForElement("input.e-autocomplete");

        // Two letters must not list anything; suggestions start only at the third letter.
        app.Find("input.e-autocomplete").Input("ac");
        Assert.Empty(app.FindAll(".e-list-item"));
        app.Find("input.e-autocomplete").Input("acm");
        // The first suggestion is selected with MouseDown and must open that company's page.
        app.WaitForElement(".e-list-item").MouseDown();

        app.WaitForAssertion(() => Assert.Equal($"http://localhost/prevent/{Acme}", Navigation.Uri));
    }

    [Fact]
    public void A_shared_company_shows_its_panels_reports_and_a_way_back()
    {
        var app = Open($"prevent/{Acme}", Full);
        app.WaitForAssertion(() => Assert.Equal("4 Disasters with Sites in Area, 2 Sites Impacted or Unsure", app.Find(".e-chart-title").TextContent));
        // A sharing company's page has six panels, while the non-sharing case below expects none.
        Assert.Equal(6, app.FindAll(".e-panel").Count);
        Assert.Contains("It was submitted by Ann Lee on", app.Markup);
        Assert.Equal(5, app.FindAll(".e-grid .e-row").Count);
        // The company page sets the view's reports to these two titles, in this order.
        Assert.Equal(new[] { "Impact Response Detail", "Risk Assessment" }, View.Reports.Select(v => v.Title));

        app.Find("button.e-btn:has(.back-icon)").Click();
        app.WaitForAssertion(() => Assert.Equal("http://localhost/prevent", Navigation.Uri));
    }

    [Fact]
    public async Task A_company_whose_outage_hint_is_a_unit_alone_still_opens()
    {
        const string Delta = "30000000-0000-4000-8000-000000000014";
        (await Data(Full).PostAsJsonAsync("tables/MeasureValue", new { MeasureId = 114, Group1Name = "Depot", Value1 = 4, ValueHint = "hours", CompanyId = Delta })).EnsureSuccessStatusCode();

        var app = Open($"prevent/{Delta}", Full);

        // The chart point is labelled with the unit hint followed by the value 4.
        app.WaitForAssertion(() => Assert.Contains(app.FindAll("svg title"), v => v.TextContent == "hours: 4"));
        Assert.Equal(6, app.FindAll(".e-panel").Count);
    }

    [Fact]
    public void A_company_that_does_not_share_gets_no_values_and_no_reports()
    {
        var app = Open($"prevent/{Cobalt}", Full);
        app.WaitForAssertion(() => Assert.Contains("Cobalt Logistics does not share its risk data.", app.Markup));

        Assert.Empty(View.Reports);
        Assert.Empty(app.FindAll(".e-panel"));
    }

    [Fact]
    public void A_panel_export_downloads_its_points()
    {
        var app = Open($"prevent/{Acme}", Full);
        app.WaitForElement(".e-grid .e-row");

        // Index 5 is the sixth download icon on the page, the one whose export is checked below.
        app.FindAll(".download-icon")[5].Click();

        app.WaitForAssertion(() => Assert.Single(JSInterop.Invocations["WasmUiHelper.downloadFile"]));
        var file = JSInterop.Invocations["WasmUiHelper.downloadFile"][0].Arguments;
        Assert.Equal("Multi-Risk Assessment Trend Acme Components.csv", file[0]);
        // Argument 2 holds the file content as bytes. The CSV starts with a header row and uses
        // CRLF line ends.
        Assert.StartsWith("Name,Period,Previous,Current,Change\r\nBusiness Continuity,2025,2,3,Higher", System.Text.Encoding.UTF8.GetString((byte[])file[2]!));
    }

    [Fact]
    public async Task The_menu_follows_the_features_collapses_logs_the_training_and_logs_out()
    {
        var app = Open("prevent", Manager);
        app.WaitForElement(".e-grid .e-row");
        // Menu entries follow the user's features, and the Manager user sees Accounts.
        Assert.Contains("Accounts", app.Find(".mainMenu").TextContent);

        // The toggle item collapses the menu, which then carries the e-close class.
        app.Find(".mainMenu li:has(.toggle-icon)").Click();
        app.WaitForAssertion(() => Assert.Contains("e-close", app.Find(".mainMenu").ClassName));

        app.Find(".mainMenu .link:has(.training-icon)").Click();
        // Opening training goes through openLink and also writes a UserLog row with type 2 and
        // entry TRAINING-1, read back below as the same user.
        app.WaitForAssertion(() => Assert.Equal("https://localhost/training.html", JSInterop.Invocations["WasmUiHelper.openLink"].Single().Arguments[0]));
        var logs = await Data(Manager).GetFromJsonAsync<DT.UserLog[]>("tables/UserLog");
        Assert.Contains(logs, v => v.TypeId == 2 && v.Entry == "TRAINING-1");

        app.Find(".mainMenu li:has(.signout-icon)").Click();
        app.WaitForAssertion(() => Assert.Equal("http://localhost/authentication/logout", Navigation.Uri));
    }

    [Fact]
    public void Full_screen_goes_on_and_off()
    {
        var app = Open("prevent", Full);
        app.WaitForElement(".e-chart-title");

        app.Find("button.e-btn:has(.fullscreen-icon)").Click();
        app.WaitForAssertion(() => Assert.Single(JSInterop.Invocations["WasmUiHelper.openFullScreen"]));
        // After this setup isFullScreenActive returns true, so the second click takes the close
        // path instead of opening full screen again.
        JSInterop.Setup<bool>("WasmUiHelper.isFullScreenActive").SetResult(true);
        app.Find("button.e-btn:has(.fullscreen-icon)").Click();

        app.WaitForAssertion(() => Assert.Single(JSInterop.Invocations["WasmUiHelper.closeFullScreen"]));
    }
}
