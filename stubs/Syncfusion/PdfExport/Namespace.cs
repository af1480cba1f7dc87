// Plain stand-in for the Syncfusion Blazor components, written from the app's calls.
// The app imports this namespace and uses nothing from it; this internal type only makes the
// namespace exist.
namespace Syncfusion.PdfExport;

internal static class Namespace { }
