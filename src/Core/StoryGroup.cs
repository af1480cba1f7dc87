namespace DraveRa.Core;

/// <summary>
/// News groups, sent to the backend as their number.
/// </summary>
public enum StoryGroup { Spotlight, Company, General }
