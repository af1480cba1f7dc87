/*
 * A string key and value pair; FilterItem adds a Category, all empty by default.
 */
#nullable enable

namespace DraveRa.Core.Models.Insight;

public class ListItem
{
    public string Key { get; set; } = String.Empty;

    public string Value { get; set; } = String.Empty;
}

public class FilterItem : ListItem
{
    public string Category { get; set; } = String.Empty;
}
