// Plain stand-in for the Syncfusion Blazor components, written from the app's calls.
namespace Syncfusion.Licensing;

public static class SyncfusionLicenseProvider
{
    /// <summary>Keeps no key: every key counts as invalid, so nothing is recorded and nothing is licensed.</summary>
    public static void RegisterLicense(string licenseKey) { }
}
