namespace DraveRa.Core.Constants;

/// <summary>
/// The area layers of the map, sent as the MeasureId of GeoArea; each is the measure its areas
/// are summarised by.
/// </summary>
public static class EveryCloudLayerType
{
    /// <summary>Historical disasters, as heat areas.</summary>
    public const int TYP_INCIDENT = (int)Measures.Distance;

    /// <summary>The geopolitical footprint.</summary>
    public const int TYP_GEOPOLITICAL = (int)Measures.BOUNDARY;
}
