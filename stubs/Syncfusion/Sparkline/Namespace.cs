// Plain stand-in for the Syncfusion Blazor components, written from the app's calls.
// The app imports this namespace and uses nothing from it (its sparkline types are in
// Syncfusion.Blazor.Charts); this internal type only makes the namespace exist.
namespace Syncfusion.Blazor.Sparkline;

internal static class Namespace { }
