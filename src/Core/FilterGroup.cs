namespace DraveRa.Core;

/// <summary>
/// Groups of user filters; the number is also the index of the settings tab.
/// </summary>
public enum FilterGroup { Company, Location, Crisis, News }
