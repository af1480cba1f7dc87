namespace DraveRa.Core.Views.Map.Google.Controls;

/// <summary>Where a control sits on the map: the side first, then the place along it.</summary>
public enum ControlPosition { TopLeft, TopCenter, LeftTop, LeftCenter, RightTop, BottomCenter, BottomRight }
