using DraveRa.Core.Utility;

#nullable enable

namespace DraveRa.Core.Models.Insight;

/// <summary>
/// One choice of a contact's filters: a company, location, alert hour or news category.
/// </summary>
public class UserFilter
{
    public string Id { get; set; } = String.Empty;

    public string ContactId { get; set; } = String.Empty;

    public FilterGroup Group { get; set; }

    public string Name { get; set; } = String.Empty;

    public string Category { get; set; } = String.Empty;

    public bool IsSelected { get; set; }

    /// <summary>
    /// The alert hour, 0 to 23.
    /// </summary>
    public int Value { get; set; }

    /// <summary>
    /// The time zone of the alert hour.
    /// </summary>
    public string Text { get; set; } = String.Empty;

    public bool IsValid => Identifiers.IsValid(Id);

    /// <summary>
    /// A filter with no id that stands for every filter of the group: inserting it selects or
    /// unselects them all.
    /// </summary>
    public static UserFilter All(string contactId, FilterGroup group, bool isSelected)
        => new() { ContactId = contactId, Group = group, IsSelected = isSelected };
}

public class SiteFilter
{
    public string Id { get; set; } = String.Empty;

    public string SiteId { get; set; } = String.Empty;

    public string Name { get; set; } = String.Empty;

    public int Value { get; set; }

    public string Text { get; set; } = String.Empty;

    public string Category { get; set; } = String.Empty;
}
