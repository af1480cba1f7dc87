/*
 * Tests the settings page against the stored UserFilter rows. Each user action runs through Act,
 * and the test then reads the rows back as the Full user through Filters, selected by contact id
 * and group. Group 0 holds the company ticks, and group 1 is a group the company actions must
 * leave alone. Group 2 holds the alerts, where Value carries an hour and Text a Windows time zone
 * id.
 */
using System.Net.Http.Json;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using DT = DraveRa.Core.DataTransfers;

namespace DraveRa.Insight.Tests;

/// <summary>
/// /settings: the companies tabs, the alerts and news filters, and the profile toolbar.
/// </summary>
public class SettingsTests : AppHost
{
    /// <summary>
    /// Contact id whose filters the Full user's settings page edits.
    /// </summary>
    private const string FullContact = "20000000-0000-4000-8000-000000000001";

    /// <summary>
    /// The contact id goes inside single quotes and the group as a bare number in the $filter
    /// query.
    /// </summary>
    private async Task<DT.UserFilter[]> Filters(string contactId, int group) =>
        await Data(Full).GetFromJsonAsync<DT.UserFilter[]>($"tables/UserFilter?$filter=ContactId eq '{contactId}' and Group eq {group}");

    [Fact]
    public async Task The_search_narrows_the_names_and_a_tick_is_stored()
    {
        var app = Open("settings", Full);
        // The first grid is the companies tab, with four rows before any search.
        app.WaitForAssertion(() => Assert.Equal(4, app.FindAll(".e-grid")[0].QuerySelectorAll("tr.e-row").Length));

        Act(app, () => app.Find("input[placeholder='Enter name or category']").Change("metal"));
        app.WaitForAssertion(() => Assert.Equal("Northwind Metals", app.FindAll(".e-grid")[0].QuerySelector("tr.e-row")!.TextContent.Trim()));
        // Unticks the one row left after the search, which must store IsSelected false for that
        // company only.
        Act(app, () => app.FindAll(".e-grid")[0].QuerySelector("tr.e-row input")!.Change(false));

        // Retried asynchronously because the row is stored after the change event, not during it.
        await app.WaitForAssertionAsync(async () => Assert.False((await Filters(FullContact, 0)).Single(f => f.Name == "Northwind Metals").IsSelected));
        Assert.All((await Filters(FullContact, 0)).Where(f => f.Name != "Northwind Metals"), f => Assert.True(f.IsSelected));
    }

    [Fact]
    public async Task Deselect_all_unticks_every_filter_of_the_group_only()
    {
        var app = Open("settings", Full);
        app.WaitForAssertion(() => Assert.Equal(4, app.FindAll(".e-grid")[0].QuerySelectorAll("tr.e-row input:checked").Length));

        Act(app, () => app.Find("button[title='Deselect all items']").Click());

        app.WaitForAssertion(() => Assert.Empty(app.FindAll(".e-grid")[0].QuerySelectorAll("tr.e-row input:checked")));
        Assert.All(await Filters(FullContact, 0), f => Assert.False(f.IsSelected));
        // Group 1 still has a ticked filter, which shows that Deselect all touched group 0 only.
        Assert.Contains(await Filters(FullContact, 1), f => f.IsSelected);
    }

    [Fact]
    public async Task Alerts_show_the_hour_in_the_local_zone_and_store_a_pick_with_it()
    {
        var app = Open("settings", Full);
        // The default hour 8 is read as New York time and converted to the machine's zone. On a
        // UTC machine in January, 08:00 becomes 13:00 and shows as "01 PM", followed by the local
        // standard zone name.
        var local = TimeZoneInfo.ConvertTime(DateTime.SpecifyKind(DateTime.Today.AddHours(8), DateTimeKind.Unspecified), TimeZoneInfo.FindSystemTimeZoneById("America/New_York"), TimeZoneInfo.Local);
        app.WaitForAssertion(() => Assert.Equal(local.ToString("hh tt " + TimeZoneInfo.Local.StandardName), app.Find("select.e-timepicker option[selected]").TextContent));
        // The alerts grid groups rows by type, and the Disaster group holds two alerts.
        app.WaitForAssertion(() => Assert.Contains(app.FindAll(".e-groupcaptionrow"), r => r.TextContent.Trim() == "Disaster (2)"));

        // Picking option value 14 stores hour 14 for the digest, together with the local zone.
        Act(app, () => app.Find("select.e-timepicker").Change("14"));

        await app.WaitForAssertionAsync(async () => Assert.Equal(14, (await Filters(FullContact, 2)).Single(f => f.Name == "Daily digest").Value));
        // The zone is stored as a Windows id, and here the machine's IANA id is converted the same
        // way for comparison.
        Assert.Equal(TimeZoneConverter.TZConvert.IanaToWindows(TimeZoneInfo.Local.Id), (await Filters(FullContact, 2)).Single(f => f.Name == "Daily digest").Text);
    }

    [Fact]
    public async Task Unticking_an_alert_stores_its_shown_hour_with_the_local_zone()
    {
        var app = Open("settings", Full);
        app.WaitForElement("select.e-timepicker");

        Act(app, () => app.FindAll(".e-list-wrapper").Single(v => v.TextContent.Contains("Daily digest")).QuerySelector("input")!.Change(false));

        var local = TimeZoneInfo.ConvertTime(DateTime.SpecifyKind(DateTime.Today.AddHours(8), DateTimeKind.Unspecified), TimeZoneInfo.FindSystemTimeZoneById("America/New_York"), TimeZoneInfo.Local);
        await app.WaitForAssertionAsync(async () => Assert.False((await Filters(FullContact, 2)).Single(f => f.Name == "Daily digest").IsSelected));
        var digest = (await Filters(FullContact, 2)).Single(f => f.Name == "Daily digest");
        // Unticking stores the hour shown on screen, not a raw 8, paired with the local Windows
        // zone id.
        Assert.Equal((local.Hour, TimeZoneConverter.TZConvert.IanaToWindows(TimeZoneInfo.Local.Id)), (digest.Value, digest.Text));
    }

    [Fact]
    public void The_profile_toolbar_resets_the_password_and_logs_out()
    {
        var app = Open("settings", Full);
        app.WaitForElement("tr.e-row");
        Act(app, () => app.Find("button[title='Change password']").Click());
        // Change password navigates to the identity provider's authorize address with the reset
        // policy.
        app.WaitForAssertion(() => Assert.StartsWith("https://localhost/tenant/oauth2/v2.0/authorize?client_id=insight-client&p=b2c_1_reset&", Navigation.Uri));
        var stored = JSInterop.Invocations["sessionStorage.setItem"].Single().Arguments;
        // The state query value sent in that address is saved in sessionStorage under
        // reset-callback, for the callback page to match later.
        Assert.Equal(("reset-callback", Microsoft.AspNetCore.WebUtilities.QueryHelpers.ParseQuery(new Uri(Navigation.Uri).Query)["state"].ToString()), (stored[0], stored[1]));

        Act(app, () => app.Find("button[title='Log out']").Click());
        app.WaitForAssertion(() => Assert.EndsWith("/authentication/logout", Navigation.Uri));
    }
}
