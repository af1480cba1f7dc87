using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using DraveRa.Insight.Wasm.Shared.Layouts;

namespace DraveRa.Insight.Wasm.Pages.User;

/// <summary>
/// Attributes here apply to every component in this folder, so each page requires sign-in.
/// </summary>
[Authorize]
[Layout(typeof(DashboardLayout))]
public partial class _Imports
{
}
