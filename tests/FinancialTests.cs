/*
 * Renders the app at /financial through AppHost for two users. QuickStart is shown the
 * access-denied text and no panels; Full gets the charts, the company grid and the exports.
 * Downloads are checked through the recorded WasmUiHelper.downloadFile interop calls, whose first
 * argument is the file name and whose third is the file bytes.
 */
using System.Text;
using Bunit;

namespace DraveRa.Insight.Tests;

/// <summary>
/// /financial: the access check, the public donut and trend, the company grid, and export.
/// </summary>
public class FinancialTests : AppHost
{
    [Fact]
    public void A_user_without_the_feature_is_not_granted()
    {
        var app = Open("financial", QuickStart);

        app.WaitForAssertion(() => Assert.Contains("ACCESS NOT GRANTED", app.Markup));
        // No panel at all, so the denial replaces the dashboard instead of sitting beside it.
        Assert.Empty(app.FindAll(".e-panel"));
    }

    [Fact]
    public void The_donut_notes_the_rated_suppliers_and_the_trend_reloads_by_period()
    {
        var app = Open("financial", Full);
        app.WaitForAssertion(() => Assert.Equal("5 Suppliers Rated", app.Find(".e-accumulationchart .e-chart-title").TextContent));
        // The default period labels the trend axis by year.
        Assert.Contains(">2025</text>", app.Find(".e-chart-svg").OuterHtml);

        // Picking option 1 in the second panel's select reloads the trend, whose labels change to
        // month and year.
        app.Find(".e-panel:nth-child(2) select").Change("1");

        app.WaitForAssertion(() => Assert.Contains(">Mar 2025</text>", app.Find(".e-chart-svg").OuterHtml));
    }

    [Fact]
    public void The_company_grid_rates_charts_and_links_each_company_report()
    {
        var app = Open("financial", Full);
        app.WaitForAssertion(() => Assert.Equal(4, app.FindAll(".e-grid .e-row").Count));
        var acme = app.FindAll(".e-grid .e-row")[0];
        // The first row, Acme, carries severity class 3, a rating of 85% and a sparkline of three
        // points.
        Assert.Contains("severity-3", acme.InnerHtml);
        Assert.Contains("85%", acme.TextContent);
        Assert.Equal(3, acme.QuerySelectorAll(".e-sparkline-svg circle").Length);

        acme.QuerySelector("span.item-action")!.Click();

        // The row's action downloads the company's report as a CSV named after the report and the
        // company.
        app.WaitForAssertion(() => Assert.Single(JSInterop.Invocations["WasmUiHelper.downloadFile"]));
        var file = JSInterop.Invocations["WasmUiHelper.downloadFile"][0].Arguments;
        Assert.Equal("Financial Health Acme Components.csv", file[0]);
        Assert.Contains("SUPPLIER_ID,30000000-0000-4000-8000-000000000011", Encoding.UTF8.GetString((byte[])file[2]));
    }

    [Fact]
    public void A_panel_export_downloads_its_points()
    {
        var app = Open("financial", Full);
        // Waiting for a grid row ensures the panels have loaded before the export icon is clicked.
        app.WaitForElement(".e-grid .e-row");

        app.Find(".download-icon").Click();

        app.WaitForAssertion(() => Assert.Equal("Public Financial Risk.csv", JSInterop.Invocations["WasmUiHelper.downloadFile"].Single().Arguments[0]));
    }
}
