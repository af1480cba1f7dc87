/*
 * The tests open the app at manage/accounts, signed in as the manager, and drive the contacts grid
 * and its dialogs through CSS selectors. After each action they check the stored data straight
 * from the backend with Data, so each result is confirmed both on the page and in storage. Each
 * test starts from OpenAccounts, which returns only once the first page has rendered. Act retries
 * an action until it succeeds, because a render in between leaves a found element stale.
 * WaitForAssertion waits for rows that load after the render.
 */
using System.Net.Http.Json;
using AngleSharp.Dom;
using Bunit;
using DT = DraveRa.Core.DataTransfers;

namespace DraveRa.Insight.Tests;

/// <summary>
/// /manage/accounts: the internal contacts, their editing, and the way to a contact's settings.
/// </summary>
public class AccountsTests : AppHost
{
    /// <summary>
    /// Fifty rows is a full first page: the paging test below finds 55 contacts shown as 50 and
    /// then 5. Waiting for that count therefore proves that the data has loaded.
    /// </summary>
    private IRenderedComponent<Wasm.App> OpenAccounts()
    {
        var app = Open("manage/accounts", Manager);
        app.WaitForAssertion(() => Assert.Equal(50, app.FindAll("tr.e-row").Count));
        return app;
    }

    /// <summary>
    /// The dialog stub writes display:flex only while it is shown and display:none otherwise, so
    /// this selector matches open dialogs only.
    /// </summary>
    private const string Shown = ".e-dlg-container[style^='display:flex'] .e-dialog";

    /// <summary>
    /// Single throws when no row or more than one row on the current page contains the text, so the
    /// text must pick out exactly one row.
    /// </summary>
    private static IElement Row(IRenderedComponent<Wasm.App> app, string text) => app.FindAll("tr.e-row").Single(r => r.TextContent.Contains(text));

    /// <summary>
    /// This reads the stored contacts directly, past the UI. For example, Contacts("Young") returns
    /// the rows whose FullName contains "Young".
    /// </summary>
    private async Task<DT.Contact[]> Contacts(string search) =>
        await Data(Manager).GetFromJsonAsync<DT.Contact[]>($"tables/Contact?$filter=substringof('{search}', FullName)");

    [Fact]
    public void Internal_contacts_are_paged_and_searched_by_name()
    {
        var app = OpenAccounts();
        // The pager reports all 55 contacts, and 3 of the 50 on the first page are marked
        // inactive.
        Assert.Contains("(55)", app.Find(".e-pagecountmsg").TextContent);
        Assert.Equal(3, app.FindAll("tr.e-row.inactive").Count);

        Act(app, () => app.Find(".e-pager .e-next").Click());
        app.WaitForAssertion(() => Assert.Equal(5, app.FindAll("tr.e-row").Count));

        // Typing "diaz" in lower case still finds rows showing "Diaz", so the search ignores case.
        // It narrows the list to 16 rows.
        Act(app, () => app.Find("input[placeholder='Enter name, job title or email']").Change("diaz"));
        app.WaitForAssertion(() => Assert.Equal(16, app.FindAll("tr.e-row").Count));
        Assert.All(app.FindAll("tr.e-row"), r => Assert.Contains("Diaz", r.TextContent));
    }

    [Fact]
    public async Task An_added_contact_is_checked_then_saved_and_listed()
    {
        var app = OpenAccounts();
        Act(app, () => app.Find("button[title='Create a new record']").Click());
        Act(app, () => app.WaitForElement("tr.e-inline-edit input[name=FirstName]").Change("Zoe"));
        Act(app, () => app.Find("tr.e-inline-edit input[name=LastName]").Change("Young"));
        Act(app, () => app.Find("tr.e-inline-edit input#EmailAddress").Change("zoe@elsewhere.example"));

        Act(app, () => app.Find("button[title='Save changes']").Click());
        // A domain that does not belong to the company fails validation before saving, so the
        // empty result proves that nothing was stored.
        app.WaitForAssertion(() => Assert.Equal("Email Address is not valid. The value does not belong to a valid domain for this company.", app.Find(".validation-message").TextContent));
        Assert.Empty(await Contacts("Young"));

        Act(app, () => app.Find("tr.e-inline-edit input#EmailAddress").Change("zoe@supplier.example"));
        Act(app, () => app.Find("button[title='Save changes']").Click());

        // The edit row closes only after a save succeeds. The stored contact is then marked
        // internal.
        app.WaitForAssertion(() => Assert.Empty(app.FindAll("tr.e-inline-edit")));
        var saved = Assert.Single(await Contacts("Young"));
        Assert.True(saved.IsInternal);
        // With 50 rows to a page the new contact may not be on the first page, so the search
        // narrows the grid to it.
        Act(app, () => app.Find("input[placeholder='Enter name, job title or email']").Change("young"));
        app.WaitForAssertion(() => Assert.Contains("zoe@supplier.example", Assert.Single(app.FindAll("tr.e-row")).TextContent));
    }

    [Fact]
    public async Task An_edited_contact_is_stored_and_cancel_keeps_the_old_values()
    {
        var app = OpenAccounts();
        Act(app, () => Row(app, "Terry").QuerySelector("button[title=Edit]")!.Click());
        Act(app, () => app.WaitForElement("tr.e-inline-edit input[name=JobTitle]").Change("Lead Buyer"));
        Act(app, () => app.Find("button[title='Cancel changes']").Click());
        app.WaitForAssertion(() => Assert.Empty(app.FindAll("tr.e-inline-edit")));
        // Cancel discards the typed job title, so the row keeps its old value.
        Assert.DoesNotContain("Lead Buyer", Row(app, "Terry").TextContent);

        // The checkbox is disabled in the display row. In the edit row the email is locked and the
        // checkbox can be changed, so an existing contact's email cannot be changed.
        Assert.True(Row(app, "Terry").QuerySelector("input[type=checkbox]")!.HasAttribute("disabled"));
        Act(app, () => Row(app, "Terry").QuerySelector("button[title=Edit]")!.Click());
        Assert.True(app.WaitForElement("tr.e-inline-edit input#EmailAddress").HasAttribute("disabled"));
        Assert.False(app.Find("tr.e-inline-edit input[type=checkbox]").HasAttribute("disabled"));
        Act(app, () => app.Find("tr.e-inline-edit input[name=JobTitle]").Change("Lead Buyer"));
        Act(app, () => app.Find("button[title='Save changes']").Click());

        app.WaitForAssertion(() => Assert.Contains("Lead Buyer", Row(app, "Terry").TextContent));
        Assert.Equal("Lead Buyer", Assert.Single(await Contacts("Terry")).JobTitle);
    }

    [Fact]
    public async Task Delete_asks_first_cancel_keeps_and_delete_removes()
    {
        var app = OpenAccounts();
        Act(app, () => Row(app, "Quinn").QuerySelector("button[title=Delete]")!.Click());
        // The first delete is cancelled in the confirmation dialog; the contact must then still be
        // stored.
        Act(app, () => app.WaitForElement(Shown).QuerySelectorAll("button").Single(b => b.TextContent == "Cancel").Click());
        app.WaitForAssertion(() => Assert.Empty(app.FindAll(Shown)));
        Assert.Single(await Contacts("Quinn"));

        Act(app, () => Row(app, "Quinn").QuerySelector("button[title=Delete]")!.Click());
        Act(app, () => app.WaitForElement(Shown).QuerySelectorAll("button").Single(b => b.TextContent == "Delete").Click());

        app.WaitForAssertion(() => Assert.DoesNotContain(app.FindAll("tr.e-row"), r => r.TextContent.Contains("Quinn")));
        Assert.Empty(await Contacts("Quinn"));
    }

    [Fact]
    public async Task Opening_a_contacts_settings_seeds_and_shows_its_filters_under_its_name()
    {
        var app = OpenAccounts();
        Act(app, () => Row(app, "Terry").QuerySelector("button[title='Open account settings']")!.Click());

        // The settings address carries the id of Terry's contact, the same id the filter query
        // below selects.
        app.WaitForAssertion(() => Assert.Equal("http://localhost/settings/20000000-0000-4000-8000-000000000002", Navigation.Uri));
        app.WaitForAssertion(() => Assert.Contains(app.FindAll("tr.e-row"), r => r.TextContent.Contains("Contoso")));
        Assert.Equal("Terry Terms (terms@supplier.example) Settings", app.Find(".header-text").TextContent);
        Assert.NotNull(app.Find("button[title='Back to Summary']"));

        Act(app, () => Row(app, "Contoso").QuerySelector("input")!.Change(true));
        // The change to the checkbox is saved asynchronously, so the backend is polled until the
        // Contoso Plastics filter reads as selected.
        await app.WaitForAssertionAsync(async () => Assert.True((await Data(Manager).GetFromJsonAsync<DT.UserFilter[]>(
            "tables/UserFilter?$filter=ContactId eq '20000000-0000-4000-8000-000000000002' and Name eq 'Contoso Plastics'"))!.Single().IsSelected));
        // A fresh render must keep the contact's name in the header, not fall back to another
        // title.
        app.Render();
        Assert.Equal("Terry Terms (terms@supplier.example) Settings", app.Find(".header-text").TextContent);
    }

    [Fact]
    public void A_user_who_is_no_program_manager_gets_no_accounts()
    {
        // Full is not a program manager. The refusal is written through
        // WasmUiHelper.updateContent, so it is read from Contents rather than from the markup.
        var app = Open("manage/accounts", Full);

        app.WaitForAssertion(() => Assert.Contains("This feature is not available.", Contents));
        Assert.DoesNotContain("Accounts", app.Find(".mainMenu").TextContent);
        Assert.Empty(app.FindAll(".e-grid"));
    }
}
