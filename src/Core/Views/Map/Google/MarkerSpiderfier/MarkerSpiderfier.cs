using DraveRa.Core.Views.Map.Google.Drawing;

namespace DraveRa.Core.Views.Map.Google.MarkerSpiderfier;

/// <summary>Spreads markers at the same position apart when one is clicked.</summary>
public sealed class MarkerSpiderfier : JsObjectRef
{
    public Task RemoveAllMarkers() => Invoke("removeAllMarkers");

    /// <summary>Applies the options to every marker it holds.</summary>
    public Task SetMarkerOptions(MarkerOptions options) => Invoke("setMarkerOptions", options);
}
