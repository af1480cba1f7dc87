/*
 * Checks the reports reachable from the prevent page: the toolbar popup list, CSV downloads,
 * interactive reports opened as a link, and a report the backend fails to render. OpenReports
 * opens the page as Full, waits for the charts, opens the popup and waits for its list. Pick
 * clicks an item by its exact title. Downloaded waits for the single downloadFile call and returns
 * its arguments: file name, content type and bytes.
 */
using System.Net.Http.Json;
using System.Text;
using Bunit;
using DT = DraveRa.Core.DataTransfers;

namespace DraveRa.Insight.Tests;

/// <summary>
/// The toolbar's Reports popup, the panels' report icons, and the files the backend renders.
/// </summary>
public class ReportTests : AppHost
{
    private IRenderedComponent<Wasm.App> OpenReports()
    {
        var app = Open("prevent", Full);
        app.WaitForElement(".e-chart-title");
        app.Find("button[title='List reports']").Click();
        // The popup renders inside a tooltip wrapper. Waiting for its items here keeps Pick from
        // searching an empty list.
        app.WaitForElement(".e-tooltip-wrap .e-list-item");
        return app;
    }

    /// <summary>
    /// First throws if no item's text equals the title exactly.
    /// </summary>
    private void Pick(IRenderedComponent<Wasm.App> app, string title) =>
        app.FindAll(".e-tooltip-wrap .e-list-item span").First(v => v.TextContent == title).Click();

    private IReadOnlyList<object> Downloaded(IRenderedComponent<Wasm.App> app)
    {
        // Assert.Single also fails when more than one download was made.
        app.WaitForAssertion(() => Assert.Single(JSInterop.Invocations["WasmUiHelper.downloadFile"]));
        return JSInterop.Invocations["WasmUiHelper.downloadFile"][0].Arguments;
    }

    [Fact]
    public void The_popup_lists_the_reports_of_the_dashboard_categories()
    {
        var app = OpenReports();

        // The assertion compares the sequence, so the popup must list these titles in this order.
        Assert.Equal(new[] { "Completion Summary", "Risk Ratings", "Management Summary", "Supplier Explorer", "Site Register" },
            app.FindAll(".e-tooltip-wrap .e-list-item span").Select(v => v.TextContent));
    }

    [Fact]
    public async Task A_report_downloads_its_rows_says_so_and_is_logged()
    {
        var app = OpenReports();

        Pick(app, "Management Summary");

        var file = Downloaded(app);
        Assert.Equal("Management Summary.csv", file[0]);
        Assert.Equal("text/csv", file[1]);
        // Each CSV line holds a company id, its name and five counts. The newlines on both sides
        // pin it as a whole line, not a prefix of a longer one.
        Assert.Contains("\n30000000-0000-4000-8000-000000000013,Cobalt Logistics,1,1,2,1,1\n", Encoding.UTF8.GetString((byte[])file[2]));
        app.WaitForAssertion(() => Assert.Contains("Management Summary is successfully downloaded.", app.Markup));
        var logs = await Data(Full).GetFromJsonAsync<DT.UserLog[]>("tables/UserLog");
        // A download is logged with type 1, entry REPORT and the report title as its parameters.
        Assert.Contains(logs, v => v.TypeId == 1 && v.Entry == "REPORT" && v.Parameters == "Management Summary");
    }

    [Fact]
    public void A_panel_report_icon_downloads_the_metric_report()
    {
        var app = Open("prevent", Full);
        app.WaitForElement(".e-chart-title");

        // The report icon of the third panel, at index 2, downloads the Risk Ratings report.
        app.FindAll(".e-panel .report-icon")[2].Click();

        Assert.Equal("Risk Ratings.csv", Downloaded(app)[0]);
    }

    [Fact]
    public void An_interactive_report_stores_its_parameters_and_opens_its_link()
    {
        var app = OpenReports();

        Pick(app, "Supplier Explorer");

        app.WaitForAssertion(() => Assert.Equal("https://localhost/report.html", JSInterop.Invocations["WasmUiHelper.openLink"].Single().Arguments[0]));
        // The report parameters are put into localStorage under the key "action", and the stored
        // value must mention suppliers.
        var stored = JSInterop.Invocations["localStorage.setItem"].Single().Arguments;
        Assert.Equal("action", stored[0]);
        Assert.Contains("suppliers", stored[1]!.ToString());
    }

    [Fact]
    public void A_report_the_backend_cannot_render_shows_the_error()
    {
        var app = OpenReports();

        Pick(app, "Site Register");

        app.WaitForAssertion(() => Assert.Contains("Site Register could not be downloaded, please try again later.", app.Markup));
        // A failed render shows the message and makes no download call.
        Assert.Empty(JSInterop.Invocations["WasmUiHelper.downloadFile"]);
    }
}
