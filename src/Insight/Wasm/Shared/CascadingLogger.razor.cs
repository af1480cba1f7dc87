using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Logging;


namespace DraveRa.Insight.Wasm.Shared;

/// <summary>
/// ***********************************************
/// <para>
/// Component Class <c>CascadingLogger</c></para>
/// <para>
/// Restricted page for establishing cascading logging object.</para>
/// </summary>
[Authorize]
public class CascadingLogger : ComponentBase
{
    [Inject] private ILogger<CascadingLogger> Logger { get; set; } = null!;

    /// <summary>
    /// Rendered inside the cascading value so every descendant can receive this logger.
    /// </summary>
    [Parameter] public RenderFragment? ChildContent { get; set; }

    /// <summary>
    /// ***********************************************
    /// <para>
    /// Provides wrapper for external application process to log error.</para>
    /// </summary>
    /// <param name="ex">Thrown exception</param>
    public void Log(Exception ex)
    {
        // Only the exception type and message are written; the stack trace and inner exceptions
        // are not logged.
        Logger.LogError(@"ProcessError - Type: {Type} Message: {Message}", ex.GetType(), ex.Message);
    }

    /// <summary>
    /// ***********************************************
    /// <para>
    /// Cascades this logger as a fixed value around the child content.</para>
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CascadingValue<CascadingLogger>>(0);
        builder.AddAttribute(1, "Value", this);
        // Fixed is acceptable because the cascaded instance never changes, and it saves the
        // framework from tracking subscribers.
        builder.AddAttribute(2, "IsFixed", true);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(content => content.AddContent(4, ChildContent)));
        builder.CloseComponent();
    }
}
