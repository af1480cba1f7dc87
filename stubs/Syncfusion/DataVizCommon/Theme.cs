// Plain stand-in for the Syncfusion Blazor components, written from the app's calls.
// The app only names this type in an alias.
namespace Syncfusion.Blazor.DataVizCommon;

public enum Theme { }
