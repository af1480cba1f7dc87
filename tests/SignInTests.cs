/*
 * Tests routing around authentication. Anonymous visits redirect to the login address, and the
 * return URL travels as JSON in the navigation history state. Signed-in users land on a page
 * chosen by their state, such as terms, quick start or first time. The reset callback, the
 * logged-out page and unknown addresses each render their own message. Users are passed to the
 * inherited Open, and a call without one makes an anonymous visit.
 */
using System.Net.Http.Json;
using Bunit;
using Bunit.TestDoubles;
using Microsoft.Extensions.DependencyInjection;
using System.Text.Json;
using DT = DraveRa.Core.DataTransfers;

namespace DraveRa.Insight.Tests;

/// <summary>
/// Sign-in, landing, sign-out, password reset and the unknown address.
/// </summary>
public class SignInTests : AppHost
{
    [Fact]
    public void An_anonymous_visit_goes_to_sign_in_and_comes_back_to_the_page()
    {
        Open("?x=1");

        // The login request is kept as JSON in HistoryEntryState, and returnUrl is read from it.
        var login = JsonDocument.Parse(Navigation.HistoryEntryState!).RootElement;
        Assert.Equal("http://localhost/authentication/login", Navigation.Uri);
        Assert.Equal("http://localhost/?x=1", login.GetProperty("returnUrl").GetString());
    }

    [Fact]
    public void An_anonymous_visit_to_a_page_signs_in_with_the_page_as_the_action()
    {
        Open("prevent");

        var login = JsonDocument.Parse(Navigation.HistoryEntryState!).RootElement;
        Assert.Equal("http://localhost/authentication/login", Navigation.Uri);
        // A page address becomes an action query on the root, so after sign-in the landing page
        // sends the user on to it.
        Assert.Equal("http://localhost/?action=prevent", login.GetProperty("returnUrl").GetString());
    }

    [Fact]
    public async Task Accepting_the_terms_logs_them_stores_the_licence_and_lands_on_the_action()
    {
        // The Terms user must accept first, and the button stays disabled until the checkbox is
        // ticked.
        var app = Open("?action=news", Terms);
        app.WaitForElement("button.e-btn[disabled]");

        app.Find("input[type=checkbox]").Change(true);
        app.Find("button.e-btn:not([disabled])").Click();

        app.WaitForAssertion(() => Assert.Equal("http://localhost/news", Navigation.Uri));
        // Exactly one licence row exists, and after acceptance it no longer asks for acceptance.
        var license = Assert.Single(await Data(Terms).GetFromJsonAsync<DT.UserLicense[]>("tables/UserLicense"));
        Assert.False(license.IsAcceptanceReqiured);
    }

    [Fact]
    public void The_landing_keeps_a_query_key_given_twice()
    {
        var app = Open("?x=1&x=2", Full);

        // Both values of x survive the redirect from the root to prevent, in their original order.
        app.WaitForAssertion(() => Assert.Equal("http://localhost/prevent?x=1&x=2", Navigation.Uri));
    }

    [Fact]
    public void The_quick_start_continues_to_prevent()
    {
        var app = Open("", QuickStart);
        app.WaitForElement("#quickStartNote");
        app.Find("button.e-btn").Click();
        app.WaitForAssertion(() => Assert.Equal("http://localhost/prevent", Navigation.Uri));
    }

    [Fact]
    public void A_first_time_user_goes_to_settings()
    {
        var app = Open("", FirstTime);
        app.WaitForAssertion(() => Assert.Equal("http://localhost/settings", Navigation.Uri));
    }

    [Fact]
    public void Log_out_from_a_message_box_ends_logged_out_with_a_home_button()
    {
        var app = Open("", Terms);
        app.WaitForElement("#serviceTermsNote");
        // The second button in the terms box logs the user out.
        app.FindAll("button.e-btn")[1].Click();
        app.WaitForAssertion(() => Assert.Equal("http://localhost/authentication/logout", Navigation.Uri));

        // Opened without a user, the logged-out page offers one button that goes back to login.
        var loggedOut = Open("authentication/logged-out");
        loggedOut.WaitForAssertion(() => Assert.Contains("You are logged out.", Contents));
        loggedOut.Find("button.e-btn").Click();
        Assert.Equal("http://localhost/authentication/login", Navigation.Uri);
    }

    [Fact]
    public void The_reset_callback_with_the_state_this_browser_sent_goes_home()
    {
        // The stubbed sessionStorage returns the state saved at reset time. Because it matches the
        // query state, the callback sends the user to the root.
        JSInterop.Setup<string>("sessionStorage.getItem", "reset-callback").SetResult("5f0c2e");
        Open("authentication/reset-callback?state=5f0c2e", Full);

        // History records every navigation, so "/" need only appear among them.
        Assert.Contains(Services.GetRequiredService<BunitNavigationManager>().History, v => v.Uri == "/");
    }

    [Fact]
    public void A_reset_callback_with_another_state_shows_the_error()
    {
        // No user is given and no stored state is set up, so the state does not match. The
        // error_description value then shows in the span without an id.
        var failed = Open("authentication/reset-callback?state=12345&error_description=no");

        Assert.Contains("There was an error trying to log you in.", failed.Markup);
        Assert.Equal("no", failed.Find("p span:not([id])").TextContent);
    }

    [Fact]
    public void An_unknown_address_says_there_is_nothing_there()
    {
        Open("no/such/page", Full);

        Assert.Contains("Sorry, there is nothing at this address.", Contents);
    }
}
