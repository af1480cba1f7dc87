namespace DraveRa.Core.Models;

/// <summary>
/// An entity known by an id: valid when the id is a real one, defined when its own key data is set.
/// </summary>
public interface IModelEntity
{
    string Id { get; }

    bool IsValid { get; }

    bool IsDefined { get; }
}
