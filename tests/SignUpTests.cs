/*
 * Tests sign-up from invitation links and the upgrade flow. A known invitation, given by the cmp,
 * em, token and data query values, shows email and company read-only. Confirming it creates a
 * Contact and moves to the password reset flow. An invitation without a company shows five fields
 * behind a reCAPTCHA and stores a ContactRequest instead. Type and Press find fields by index and
 * buttons by exact label, and Written polls Contents with SpinUntil up to DefaultWaitTimeout.
 */
using System.Net.Http.Json;
using Bunit;
using Bunit.TestDoubles;
using Microsoft.Extensions.DependencyInjection;
using DraveRa.Insight.Wasm.Shared;
using DT = DraveRa.Core.DataTransfers;

namespace DraveRa.Insight.Tests;

/// <summary>
/// Sign-up with a known or an unknown invitation (reCAPTCHA), and the upgrade offer.
/// </summary>
public class SignUpTests : AppHost
{
    /// <summary>
    /// User id whose licence still asks for the upgrade note and terms.
    /// </summary>
    private const string Upgradeable = "10000000-0000-4000-8000-000000000006";

    /// <summary>
    /// The index counts every input under .form-group, disabled ones included.
    /// </summary>
    private static void Type(IRenderedComponent<Wasm.App> app, int field, string text) => app.FindAll(".form-group input")[field].Change(text);

    /// <summary>
    /// First throws if no button's text equals the label exactly.
    /// </summary>
    private static void Press(IRenderedComponent<Wasm.App> app, string label) => app.FindAll("button.e-btn").First(v => v.TextContent == label).Click();

    // The texts are written after the render that makes their place, so they are waited for apart from it.
    private void Written(string text) => Assert.True(SpinWait.SpinUntil(() => Contents.Any(v => v.Contains(text)), DefaultWaitTimeout));

    [Fact]
    public async Task A_known_invitation_creates_the_contact_and_goes_to_set_a_password()
    {
        var app = Open("signup?cmp=Example%20Supplies&em=new@supplier.example&token=invite-token-1&data=welcome-1");
        app.WaitForElement(".form-group input");
        // The email and company come from the em and cmp query values and are shown disabled.
        Assert.Equal(new[] { "new@supplier.example", "Example Supplies" }, app.FindAll(".form-group input[disabled]").Select(v => v.GetAttribute("value")));

        Type(app, 0, "Nora");
        Type(app, 1, "Newman");
        Press(app, "Confirm");

        // After confirming, the user is sent to the reset flow to set a password.
        app.WaitForAssertion(() => Assert.StartsWith("https://localhost/tenant/oauth2/v2.0/authorize?client_id=insight-client&p=b2c_1_reset&", Navigation.Uri));
        var contacts = await Data(Manager).GetFromJsonAsync<DT.Contact[]>("tables/Contact");
        Assert.Contains(contacts, v => v.FullName == "Nora Newman" && v.EmailAddress == "new@supplier.example");
    }

    [Fact]
    public async Task An_invitation_the_backend_does_not_know_creates_nothing_and_says_so()
    {
        var app = Open("signup?cmp=Example%20Supplies&em=new@supplier.example&token=unknown-token&data=welcome-1");
        app.WaitForElement(".form-group input");
        Type(app, 0, "Nora");
        Type(app, 1, "Newman");

        Press(app, "Confirm");

        // The backend rejects the token, so the page shows the check-your-email message and no
        // thank-you text.
        Written("Please check that you entered your email address correctly.");
        Assert.DoesNotContain(Contents, v => v.Contains("Thank you for registering"));
        var contacts = await Data(Manager).GetFromJsonAsync<DT.Contact[]>("tables/Contact");
        Assert.DoesNotContain(contacts, v => v.EmailAddress == "new@supplier.example");
    }

    [Fact]
    public async Task An_unknown_invitation_confirms_behind_the_captcha_and_is_postponed()
    {
        var app = Open("signup?em=lee@other.example&token=t-2&data=d-2");
        app.WaitForElement(".form-group input");
        Assert.Equal(5, app.FindAll(".form-group input").Count);
        // The captcha is drawn through JS into the element named captcha.
        Assert.Equal("captcha", JSInterop.Invocations["WasmUiHelper.renderRecaptcha"].Single().Arguments[0]);
        Type(app, 0, "Lee");
        Type(app, 1, "Long");
        // Index 2 is left as it was rendered and is not typed into.
        Type(app, 3, "Other Parts Ltd");
        Type(app, 4, "A trade fair");
        var captcha = app.FindComponent<Recaptcha>().Instance;
        // Re-reads the Confirm button each time because re-rendering replaces the elements.
        bool Disabled() => app.FindAll("button.e-btn").First(v => v.TextContent == "Confirm").HasAttribute("disabled");
        Assert.True(Disabled());

        // Captcha callbacks run on the dispatcher. Success enables Confirm, and expiry disables it
        // again.
        await app.InvokeAsync(() => captcha.OnSuccess("token"));
        Assert.False(Disabled());
        await app.InvokeAsync(() => captcha.OnExpired());
        Assert.True(Disabled());
        await app.InvokeAsync(() => captcha.OnSuccess("token"));
        Press(app, "Confirm");

        // Once the request is postponed, the page shows a single button.
        app.WaitForAssertion(() => Assert.Single(app.FindAll("button.e-btn")));
        var requests = await Data(Full).GetFromJsonAsync<System.Text.Json.Nodes.JsonObject[]>("tables/ContactRequest");
        // Exactly one ContactRequest exists, and it holds the typed company name.
        Assert.Equal("Other Parts Ltd", Assert.Single(requests)["CompanyName"]!.ToString());
    }

    [Fact]
    public async Task An_empty_first_name_shows_the_form_message_and_sends_nothing()
    {
        var app = Open("signup?cmp=Example%20Supplies&em=new@supplier.example&token=invite-token-1&data=welcome-1");
        app.WaitForElement(".form-group input");
        Type(app, 1, "Newman");

        Press(app, "Confirm");

        // A missing first name stops the submit and shows the field's validation message.
        app.WaitForAssertion(() => Assert.Equal("First Name is required.", app.Find(".validation-message").TextContent));
        var contacts = await Data(Manager).GetFromJsonAsync<DT.Contact[]>("tables/Contact");
        Assert.DoesNotContain(contacts, v => v.EmailAddress == "new@supplier.example");
    }

    [Fact]
    public async Task The_upgrade_shows_the_note_then_the_terms_and_closes_with_the_support_address()
    {
        var app = Open("prevent", Upgradeable);
        // The upgrade menu link opens /upgrade, which shows the note first.
        app.WaitForElement(".mainMenu .link:has(.upgrades-icon)").Click();
        Written("An upgrade adds");
        Assert.Equal("http://localhost/upgrade", Navigation.Uri);

        Press(app, "Continue");
        app.WaitForElement("span.item-action").Click();
        // The link in the terms step downloads the terms as a text file.
        app.WaitForAssertion(() => Assert.Equal("upgrade-terms.txt", JSInterop.Invocations["WasmUiHelper.downloadFile"].Single().Arguments[0]));
        Assert.True(app.FindAll("button.e-btn").First(v => v.TextContent == "Agree").HasAttribute("disabled"));
        app.Find("input[type=checkbox]").Change(true);
        // Agree stays disabled until the checkbox is ticked.
        app.WaitForAssertion(() => Assert.False(app.FindAll("button.e-btn").First(v => v.TextContent == "Agree").HasAttribute("disabled")));
        Press(app, "Agree");

        app.WaitForElement("#upgradeMessage");
        Written("support@insight.example");
        var license = Assert.Single(await Data(Upgradeable).GetFromJsonAsync<DT.UserLicense[]>("tables/UserLicense"));
        // After agreeing, both upgrade flags on the single licence row are cleared.
        Assert.False(license.IsUpgradeNoteReqiured || license.IsUpgradeTermsReqiured);
        var logs = await Data(Upgradeable).GetFromJsonAsync<DT.UserLog[]>("tables/UserLog");
        // The upgrade log entries appear in this order: the visit, then the note, then the terms.
        Assert.Equal(new[] { "UPGRADE", "UPGRADE-NOTE-1", "UPGRADE-TERMS-1" }, logs.Where(v => v.Entry.StartsWith("UPGRADE")).Select(v => v.Entry));
        Press(app, "Continue");
        app.WaitForAssertion(() => Assert.Contains(Services.GetRequiredService<BunitNavigationManager>().History, v => v.Uri == "/"));
    }

    [Fact]
    public void Cancel_leaves_the_upgrade_for_home()
    {
        // Opening /upgrade directly shows the note, and Cancel navigates to the root.
        var app = Open("upgrade", Upgradeable);
        app.WaitForElement("#upgradeNote");

        Press(app, "Cancel");

        app.WaitForAssertion(() => Assert.Contains(Services.GetRequiredService<BunitNavigationManager>().History, v => v.Uri == "/"));
    }
}
