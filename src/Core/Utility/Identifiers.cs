namespace DraveRa.Core.Utility;

public static class Identifiers
{
    /// <summary>
    /// Entity ids are GUIDs: a blank, placeholder or empty GUID is not a valid id.
    /// </summary>
    public static bool IsValid(string id)
        => Guid.TryParse(id, out var guid) && guid != Guid.Empty;
}
