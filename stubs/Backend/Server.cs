// Stand-in host for the app's outside services: the data API, the Azure AD B2C sign-in service and outside scripts (wwwroot).
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json.Nodes;

namespace Backend;

public static class Server
{
    /// <summary>
    /// Builds the backend. It listens on https://localhost:443 with a self-signed certificate made in memory, unless
    /// <paramref name="configure"/> swaps the server (e.g. <c>b => b.WebHost.UseTestServer()</c>). The rows come from
    /// the file named by the setting "DataFile" (default: data.json beside the binary).
    /// </summary>
    public static WebApplication Build(string[] args, Action<WebApplicationBuilder>? configure = null)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions
        {
            Args = args, ContentRootPath = AppContext.BaseDirectory, WebRootPath = "wwwroot"
        });
        builder.WebHost.ConfigureKestrel(k => k.ListenLocalhost(443, l => l.UseHttps(Certificate())));
        builder.Services.AddCors(o => o.AddDefaultPolicy(p => p.AllowAnyOrigin()
            .WithHeaders("authorization", "app-key", "zumo-api-version", "content-type", "accept", "api-token")
            .WithMethods("GET", "POST", "PATCH", "PUT", "DELETE")
            .WithExposedHeaders("Content-Location")));
        configure?.Invoke(builder);

        var store = new Store(builder.Configuration["DataFile"] ?? Path.Combine(AppContext.BaseDirectory, "data.json"));
        Tables.Prepare(store);
        var app = builder.Build();
        app.UseCors();
        app.UseStaticFiles();
        Identity.Map(app, store);
        Tables.Map(app, store);
        return app;
    }

    /// <summary>The bearer access token the data API accepts for a user (the User row's Id, also the UserProfile Id).</summary>
    public static string AccessToken(string userId)
    {
        var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        return Identity.Jwt(new JsonObject { ["sub"] = userId, ["iat"] = now, ["exp"] = now + 3600 });
    }

    private static X509Certificate2 Certificate()
    {
        using var key = RSA.Create(2048);
        var request = new CertificateRequest("CN=localhost", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        var names = new SubjectAlternativeNameBuilder();
        names.AddDnsName("localhost");
        request.CertificateExtensions.Add(names.Build());
        request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension([new Oid("1.3.6.1.5.5.7.3.1")], false));
        request.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, false));
        return request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
    }
}
