using Blazored.LocalStorage;
using Bunit;
using Bunit.TestDoubles;
using DraveRa.Core.Services.Insight;
using DraveRa.Core.Views.Inputs;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.Authentication.WebAssembly.Msal.Models;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Syncfusion.Blazor;

namespace DraveRa.Insight.Tests;

/// <summary>
/// The app as Startup puts it together, on the stand-in backend in process; bUnit's test
/// authorization stands where MSAL stands.
/// </summary>
public abstract class AppHost : BunitContext, IAsyncLifetime
{
    protected const string Full = "10000000-0000-4000-8000-000000000001";
    protected const string Terms = "10000000-0000-4000-8000-000000000002";
    protected const string QuickStart = "10000000-0000-4000-8000-000000000003";
    protected const string FirstTime = "10000000-0000-4000-8000-000000000004";
    protected const string Manager = "10000000-0000-4000-8000-000000000005";

    private WebApplication backend;
    private string user;
    private BunitAuthorizationContext authorization;

    protected IConfiguration Configuration { get; } = new ConfigurationBuilder().AddJsonFile("appsettings.json").Build();

    protected NavigationManager Navigation => Services.GetRequiredService<NavigationManager>();

    /// <summary>
    /// Calls the data API as the signed-in user, as the app's message handler does.
    /// </summary>
    protected HttpClient Data(string userId = null)
    {
        var client = backend.GetTestServer().CreateClient();
        client.BaseAddress = new Uri(Configuration["DataConfiguration:Endpoint"]!);
        client.DefaultRequestHeaders.Authorization = new("Bearer", Backend.Server.AccessToken(userId ?? user ?? string.Empty));
        return client;
    }

    public async Task InitializeAsync()
    {
        backend = Backend.Server.Build([], b => b.WebHost.UseTestServer());
        await backend.StartAsync();

        JSInterop.Mode = JSRuntimeMode.Loose;
        // Pages read their rows after the first render; a busy machine needs more than the default second.
        DefaultWaitTimeout = TimeSpan.FromSeconds(10);
        // Signing in and out leave the app for the sign-in service, whose pages are not part of a test.
        var redirect = new RemoteAuthenticationResult<RemoteAuthenticationState> { Status = RemoteAuthenticationStatus.Redirect };
        JSInterop.Setup<RemoteAuthenticationResult<RemoteAuthenticationState>>("AuthenticationService.signIn", _ => true).SetResult(redirect);
        JSInterop.Setup<RemoteAuthenticationResult<RemoteAuthenticationState>>("AuthenticationService.signOut", _ => true).SetResult(redirect);
        Services.AddSingleton(Configuration);
        Services.AddAutoMapper(typeof(DataService).Assembly);
        Services.AddScoped<IDataService>(s => new DataService(Data(), s.GetRequiredService<AutoMapper.IMapper>()));
        Services.AddScoped<ITokenService>(_ => new TokenService(Data()));
        Services.AddBlazoredLocalStorageAsSingleton();
        Services.AddSingleton<IViewService, ViewService>();
        Services.AddScoped<SignOutSessionStateManager>();
        Services.AddRazorReCaptcha(c => c.SiteKey = string.Empty);
        Services.AddSyncfusionBlazor();
        Services.AddMsalAuthentication(_ => { });
        // bUnit's provider takes the place of MSAL's, which also serves as the authenticator view's service.
        Services.AddScoped<IRemoteAuthenticationService<RemoteAuthenticationState>>(s =>
            ActivatorUtilities.CreateInstance<RemoteAuthenticationService<RemoteAuthenticationState, RemoteUserAccount, MsalProviderOptions>>(s));
        authorization = AddAuthorization();
    }

    public new async Task DisposeAsync()
    {
        await base.DisposeAsync();
        await backend.DisposeAsync();
    }

    /// <summary>
    /// A copy of the app's calls to a JS function; the app may call it while they are copied (the list then fails or
    /// shows an empty place), so the copy is tried again.
    /// </summary>
    protected IReadOnlyList<JSRuntimeInvocation> Invoked(string identifier)
    {
        while (true)
        {
            try
            {
                var calls = JSInterop.Invocations[identifier].ToArray();
                if (calls.All(v => v.Arguments is not null)) return calls;
            }
            catch (Exception e) when (e is InvalidOperationException or ArgumentException or NullReferenceException) { }
        }
    }

    /// <summary>
    /// The texts the app wrote into the page through WasmUiHelper.updateContent.
    /// </summary>
    protected IEnumerable<string> Contents => Invoked("WasmUiHelper.updateContent").Select(v => v.Arguments[1]?.ToString() ?? string.Empty);

    /// <summary>
    /// Clicks or types on the page; a render in between makes the found element stale, so it is tried again.
    /// </summary>
    protected static void Act(IRenderedComponent<Wasm.App> app, Action action) => app.WaitForAssertion(action);

    /// <summary>
    /// Opens the app at the address, signed in as the user, or anonymous without one.
    /// </summary>
    protected IRenderedComponent<Wasm.App> Open(string uri, string userId = null)
    {
        user = userId;
        if (userId != null) authorization.SetAuthorized(userId); else authorization.SetNotAuthorized();
        Navigation.NavigateTo(uri);
        return Render<Wasm.App>();
    }
}
