// Plain stand-in for the Syncfusion Blazor components, written from the app's calls.
// The app only holds gauge references and exports them; no page renders a gauge.
using Microsoft.AspNetCore.Components;

namespace Syncfusion.Blazor.CircularGauge;

public enum ExportType { Csv, Pdf, Xlsx }

public enum Theme { }

public class SfCircularGauge : ComponentBase
{
    /// <summary>The gauge is given no data by the app, so there is nothing to write.</summary>
    public Task ExportAsync(ExportType type, string fileName) => Task.CompletedTask;
}
