/*
 * Entry point of the WebAssembly host. It registers the component license from configuration,
 * mounts the root components and configures MSAL sign-in. It also registers two typed HTTP clients
 * against the same data endpoint, plus storage, view, reCAPTCHA, logging and Syncfusion services,
 * and then runs the app. The license section is read eagerly. The identity and data sections are
 * read inside callbacks, so they are only read when those options or clients are first created.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Authentication.WebAssembly.Msal;
using Microsoft.Authentication.WebAssembly.Msal.Models;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using DraveRa.Core.Models.Insight;
using DraveRa.Core.Services.Insight;
using DraveRa.Core.Views.Inputs;
using Syncfusion.Blazor;
using Syncfusion.Licensing;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace DraveRa.Insight.Wasm
{
    public class Startup
    {
        #region Methods

        private static async Task Main(string[] args)
        {
            var builder = WebAssemblyHostBuilder.CreateDefault(args);

            var licenses = builder.Configuration.GetSection(nameof(LicenseConfiguration)).Get<LicenseConfiguration>();
            // If the section is missing, Get returns null, and startup throws here before the host
            // is built.
            SyncfusionLicenseProvider.RegisterLicense(licenses.SyncfusionComponentsKey);

            builder.RootComponents.Add<App>("#app");
            // The "::after" selector appends HeadOutlet output after the existing head content, so
            // page titles land in the document head.
            builder.RootComponents.Add<HeadOutlet>("head::after");

            builder.Services.AddMsalAuthentication((RemoteAuthenticationOptions<MsalProviderOptions> options) =>
            {
                var configuration = builder.Configuration.GetSection(nameof(IdentityConfiguration)).Get<IdentityConfiguration>();

                options.ProviderOptions.Authentication.Authority = configuration.AuthoritySignInUri;
                options.ProviderOptions.Authentication.ClientId = configuration.ClientId;
                options.ProviderOptions.Authentication.ValidateAuthority = configuration.ValidateAuthority;

                // These three scopes are requested for every access token, the last one coming
                // from configuration.
                options.ProviderOptions.DefaultAccessTokenScopes.Add("openid");
                options.ProviderOptions.DefaultAccessTokenScopes.Add("offline_access");
                options.ProviderOptions.DefaultAccessTokenScopes.Add(configuration.ScopeUri);

                // Tokens are cached per browser tab in sessionStorage, with no cookie fallback,
                // and sign-in navigates the whole page rather than opening a popup.
                options.ProviderOptions.Cache.CacheLocation = "sessionStorage";
                options.ProviderOptions.Cache.StoreAuthStateInCookie = false;
                options.ProviderOptions.LoginMode = "redirect";
            });

            builder.Services.AddAutoMapper(typeof(Startup).Assembly);

            // The handler must be registered in the container so that AddHttpMessageHandler can
            // resolve it for the data client's pipeline.
            builder.Services.AddScoped<DataServiceMessageHandler>();
            // Only the data client sends the app key and version headers and runs the message
            // handler. The token client below shares the endpoint but sends only Accept.
            builder.Services.AddHttpClient<IDataService, DataService>(client =>
            {
                var configuration = builder.Configuration.GetSection(nameof(DataConfiguration)).Get<DataConfiguration>();

                // new Uri throws if the configured endpoint is null or not absolute.
                client.BaseAddress = new Uri(configuration.Endpoint);
                client.DefaultRequestHeaders.Add("Accept", "application/json");
                client.DefaultRequestHeaders.Add("app-key", configuration.AppKey);
                client.DefaultRequestHeaders.Add("ZUMO-API-VERSION", "2.0.0");
            }).AddHttpMessageHandler<DataServiceMessageHandler>();
            builder.Services.AddHttpClient<ITokenService, TokenService>(client =>
            {
                var configuration = builder.Configuration.GetSection(nameof(DataConfiguration)).Get<DataConfiguration>();

                client.BaseAddress = new Uri(configuration.Endpoint);
                client.DefaultRequestHeaders.Add("Accept", "application/json");
            });

            // In WebAssembly there is one scope for the app's lifetime, so the singleton lifetime
            // matches how scoped services behave here.
            builder.Services.AddBlazoredLocalStorageAsSingleton();
            builder.Services.AddSingleton<IViewService, ViewService>();

            builder.Services.AddRazorReCaptcha(configuration =>
            {
                // Captcha validation is not required, and the site key comes from the eagerly read
                // license section.
                configuration.IsValidationRequired = false;
                configuration.SiteKey = licenses.GoogleRecaptchaKey;
                configuration.Version = DraveRa.Core.Views.Inputs.ReCaptcha.Google.Version.V2;
            });

            builder.Logging.AddConfiguration(builder.Configuration.GetSection("Logging"));

            builder.Services.AddSyncfusionBlazor();
            // Build must come after every registration. RunAsync keeps running until the app is
            // unloaded.
            await builder.Build().RunAsync();
        }

        #endregion Methods
    }
}
