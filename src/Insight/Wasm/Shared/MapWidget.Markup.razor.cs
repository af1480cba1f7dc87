/*
 * Builds the HTML strings for map info windows, tooltips, labels and search messages, and adds
 * helpers that fit the map to a set of points, set a layer's cursor and show toast or sticky
 * messages. Most popups are a MarkupContainer wrapping MarkupTabPanel tables; tabbed popups pair
 * each MarkupTabItem index n with a panel whose id is marker-tabs-n, and clicks go through
 * WasmUiHelper.clickTab. Data values reach the markup through Html, or through Js when they land
 * inside a single-quoted JavaScript string in an onclick attribute. The helpers act on the
 * component's map, searchLayer, searchShape, mapMessage and mapToast fields.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using DraveRa.Core.Models.Insight;
using DraveRa.Core.Models.Insight.Map;
using DraveRa.Core.Utility;
using DraveRa.Core.Views.Map.Google;
using DraveRa.Core.Views.Map.Google.Controls;
using DraveRa.Core.Views.Map.Google.Coordinates;
using DraveRa.Core.Views.Map.Google.Drawing;
using DraveRa.Core.Views.Map.Google.MarkerSpiderfier;
using DraveRa.Insight.Wasm.Pages;
using System.Globalization;
using System.Net;
using System.Text.Encodings.Web;

namespace DraveRa.Insight.Wasm.Shared
{
	public partial class MapWidget : ComponentBase, IDisposable
	{
		#region Methods

		#region Bounds

		private async Task ViewBounds(IEnumerable<LatLngLiteral> locations)
		{
			// The bounds start from the first location and grow with every location, the first
			// included again. If the result reports IsEmpty, the method returns without moving the
			// map; otherwise the literal overload does the viewing. The sequence is enumerated
			// twice, once by FirstOrDefault and once by the loop.
			LatLngBoundsLiteral latLngBounds = new(locations.FirstOrDefault());
			foreach (var location in locations)
				latLngBounds.Extend(location);
			if (latLngBounds.IsEmpty())
				return;
			await ViewBounds(latLngBounds);
		}

		#endregion

		#region Cursor

		private async Task SetLayerCursor(object layer, string cursor)
		{
			// A null layer is a no-op. The search layer also updates searchShape, then still falls
			// through to the type checks. So a search layer that is also an IShapeList gets the
			// cursor twice. Layers of any other type are left unchanged.
			if (layer == null)
				return;
			if (layer == searchLayer && searchShape != null)
				await searchShape.SetOptions(new() { Cursor = cursor });
			if (layer is IShapeList shapeList)
				await shapeList.SetOptions(new DrawShapeOptions() { Cursor = cursor });
			else if (layer is MarkerSpiderfier spiderfier)
				await spiderfier.SetMarkerOptions(new() { Cursor = cursor });
		}

		#endregion

		#region Messaging

		private async Task ShowMapMessage(string message, bool isSticky = false)
		{
			// Sticky messages use mapMessage at the bottom centre, and toasts use mapToast at the
			// top centre. The element is filled through JS before ToggleControl runs, so it is
			// never shown with stale text. A blank or whitespace message hides the control instead
			// of showing it.
			if (isSticky)
			{
				// Taking advantage of calling JS methods directly from a C# component (via map.JsRuntime) 
				await map.JsRuntime.InvokeVoidAsync("WasmUiHelper.prepareMapMessage", mapMessage, message);
				// Use this pattern if you need non-componentized HTML in the message layer (toast or sticky)
				await map.InteropObject.ToggleControl(ControlPosition.BottomCenter, mapMessage, !string.IsNullOrWhiteSpace(message), isSticky);
			}
			else
			{
				// Taking advantage of calling JS methods directly from a C# component (via map.JsRuntime) 
				await map.JsRuntime.InvokeVoidAsync("WasmUiHelper.prepareMapMessage", mapToast, message);
				// Use this pattern if you need non-componentized HTML in the message layer (toast or sticky)
				await map.InteropObject.ToggleControl(ControlPosition.TopCenter, mapToast, !string.IsNullOrWhiteSpace(message), isSticky);
			}
		}

		#endregion

		#region Markups

		/// <summary>
		/// Category is lower-cased and no file extension is added, unlike MarkupIcon. For example,
		/// "Site" gives "icons/site-cluster". A null category throws.
		/// </summary>
		private static string MarkupCluster(string category) =>
			$"icons/{category.ToLower()}-cluster";

		/// <summary>
		/// For example, ("Site", "Main") gives "icons/site-main.svg". Both parts are lower-cased,
		/// and either being null throws.
		/// </summary>
		private static string MarkupIcon(string category, string type) =>
			$"icons/{category.ToLower()}-{type.ToLower()}.svg";

		/// <summary>
		/// The message is inserted as is, so it may carry its own markup.
		/// </summary>
		private static string MarkupTooltip(string message) =>
			$"<div class=\"marker-tooltip\">{message}</div>";

		/// <summary>
		/// Blank content is replaced by an active placeholder panel reading "No details available".
		/// A non-blank guid adds a close icon that calls MapsObjectManager.closeInfoWindow with
		/// that guid. The guid is inserted unencoded.
		/// </summary>
		private static string MarkupContainer(string content, string guid = "") =>
			$"<div class=\"marker-container\">" +
			$"{(string.IsNullOrWhiteSpace(content) ? "<div class=\"tab-panel active\"><span>No details available</span></div>" : content)}" +
			$"{(string.IsNullOrWhiteSpace(guid) ? string.Empty : $"<div class=\"marker-tool e-icons e-tooltip-close\" title=\"Close\" onclick=\"MapsObjectManager.closeInfoWindow('{guid}');\"/>")}" +
			"</div>";

		/// <summary>
		/// Passes an empty guid, so a progress popup has no close icon.
		/// </summary>
		private static string MarkupProcess(string message) =>
			MarkupContainer($"<div class=\"loader-container\"><i></i><span>{message}</span></div>", "");

		/// <summary>
		/// A zero total wins even when filtered is given. With an en-US culture and type "site":
		/// total 1200 with no filter gives "1,200 site(s) found". Filtered 30 gives "30 site(s)
		/// filtered from 1,200 total". Filtered 1200 gives "1,200 site(s) total".
		/// </summary>
		private static string MarkupSearch(string type, int total, int? filtered = null) =>
			total == 0
				? $"No {type}s found"
				: filtered == null
					? $"{total.ToString("N0", CultureInfo.CurrentCulture)} {type}(s) found"
					: filtered != total
						? $"{filtered.Value.ToString("N0", CultureInfo.CurrentCulture)} {type}(s) filtered from {total.ToString("N0", CultureInfo.CurrentCulture)} total"
						: filtered == total
							? $"{total.ToString("N0", CultureInfo.CurrentCulture)} {type}(s) total"
							: string.Empty;

		/// <summary>
		/// Returns empty when either argument is blank. The list is split on semicolons and empty
		/// pieces are dropped, so "a; b;;c" becomes three items: a, b and c. Each item is trimmed
		/// and encoded, and the type becomes an icon-{type} class ahead of the list.
		/// </summary>
		private static string MarkupLabel(string type, string list)
		{
			if (string.IsNullOrWhiteSpace(type) || string.IsNullOrWhiteSpace(list))
				return string.Empty;
			var values = list.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
			var items = string.Empty;
			foreach (var value in values)
				items = $"{items}<li>{Html(value.Trim())}</li>";
			items = $"<ul style=\"display: block;\">{items}</ul>";
			items = $"<div class=\"icon icon-{Html(type)}\"></div>{items}";
			return
				$"<div class=\"marker-list\">" +
				$"{items}" +
				"</div>";
		}

		/// <summary>
		/// The input distance is in metres and shows as both miles and kilometres, each rounded to
		/// one decimal. For example, 1609.344 m shows as 1.0 miles and 1.6 km.
		/// </summary>
		private static string MarkupDistance(Guid guid, double distance) =>
			MarkupContainer(MarkupTabPanel("<tr>" +
					  $"<td class=\"name\">Radius in Miles</td>" +
					  $"<td class=\"number\">{Math.Round(Spherical.ConvertDistance(distance, Spherical.DistanceUnit.Meter, Spherical.DistanceUnit.Mile, 3), 1).ToString("N1", CultureInfo.CurrentCulture)}</td>" +
					  "</tr>" +
					  "<tr>" +
					  $"<td class=\"name\">Radius in Km</td>" +
					  $"<td class=\"number\">{Math.Round(Spherical.ConvertDistance(distance, Spherical.DistanceUnit.Meter, Spherical.DistanceUnit.Kilometer, 3), 1).ToString("N1", CultureInfo.CurrentCulture)}</td>" +
					  "</tr>"), guid.ToString());

		/// <summary>
		/// Coordinates are rounded to two decimals, so 40.7128 shows as 40.71.
		/// </summary>
		private static string MarkupLocation(Guid guid, LatLngLiteral location) =>
			MarkupContainer(MarkupTabPanel($"<tr>" +
					  $"<td class=\"name\">Latitude</td>" +
					  $"<td class=\"number\">{Math.Round(location.Lat, 2).ToString("N2", CultureInfo.CurrentCulture)}</td>" +
					  "</tr>" +
					  "<tr>" +
					  $"<td class=\"name\">Longitude</td>" +
					  $"<td class=\"number\">{Math.Round(location.Lng, 2).ToString("N2", CultureInfo.CurrentCulture)}</td>" +
					  "</tr>"), guid.ToString());

		/// <summary>
		/// Unlike MarkupDistance, this distance is already in miles, with kilometres in brackets.
		/// For example, 10 gives "10.0 miles (16.1 km)".
		/// </summary>
		private static string MarkupProximity(Guid guid, string description, double distance) =>
			MarkupContainer(MarkupTabPanel("<tr>" +
					  $"<td class=\"name\">Relationship</td>" +
					  $"<td class=\"text\">{Html(description)}</td>" +
					  "</tr>" +
					  "<tr>" +
					  $"<td class=\"name\">Distance</td>" +
					  $"<td class=\"number\">{Math.Round(distance, 1).ToString("N1", CultureInfo.CurrentCulture)} miles " +
					  $"({Math.Round(Spherical.ConvertDistance(distance, Spherical.DistanceUnit.Mile, Spherical.DistanceUnit.Kilometer, 3), 1).ToString("N1", CultureInfo.CurrentCulture)} km)</td>" +
					  "</tr>"), guid.ToString());

		private static string MarkupEntity(IEnumerable<Story> stories, string hint)
		{
			// A null or empty sequence gives an empty string.
			if (stories?.Any() != true)
				return string.Empty;
			// If any story is valid, every story is listed, invalid ones included. A story with
			// IsDefined gets a link, and the rest show plain text. Otherwise only the first
			// story's category and attributes are shown.
			if (stories.Any(v => v.IsValid))
			{
				var items = "<thead><tr><th>Date</th><th>Article</th></tr></thead>";
				foreach (var story in stories)
				{
					items = $"{items}<tr>" +
							$"<td class=\"nowrap\">{story.CreatedOn:MMM dd}</td>" +
							$"<td class=\"text\">{(!story.IsDefined ? $"<span>{Html(story.Title)}</span>" : $"<a href=\"#\" title=\"{Html(hint)}\" onclick=\"return WasmUiHelper.openLink('{Js(story.Link)}');\">{Html(story.Title)}</a>")}</td>" +
							"</tr>";
				}
				return
					MarkupTabPanel(items);
			}
			var summary = stories.FirstOrDefault();
			return
				MarkupTabPanel("<tr>" +
						 $"<td class=\"name\">Category</td>" +
						 $"<td class=\"text nowrap\">{Html(summary?.Category)}</td>" +
						 "</tr>" +
						 "<tr>" +
						 $"<td class=\"name\">Name</td>" +
						 $"<td class=\"text nowrap\">{Html(summary?.Attributes)}</td>" +
						 "</tr>");
		}

		private static string MarkupIncident(DisasterDetail incident, string hint)
		{
			// Returns empty for a null incident. The "Sites in Area" column appears only when
			// TotalSites is non-zero. Its cell is opened by closing the disaster cell early, so
			// the shared closing td ends the sites cell instead.
			if (incident == null)
				return string.Empty;
			var reportsSummary =
				"<thead><tr>" +
				"<th>Date</th>" +
				"<th>Disaster</th>" +
				(incident.TotalSites == 0 ? string.Empty : "<th>Sites in Area</th>") +
				"</tr></thead>" +
				"<tr>" +
				$"<td class=\"nowrap\">{Html(incident.CreatedOnLabel)}</td>" +
				"<td class=\"text nowrap\">" +
					(incident.IsDefined ? $"<a href=\"#\" title=\"{Html(hint)}\" onclick=\"return WasmUiHelper.openLink('{Js(incident.Link)}');\">{Html(incident.Title)}</a>" : $"<span>{Html(incident.Title)}</span>") +
					(incident.TotalSites == 0 ? string.Empty : $"</td><td class=\"value nowrap\"><span>{incident.TotalSites}</span>") +
				"</td>" +
				"</tr>";
			// With sites and reports present, the summary table moves into tab 1. The same
			// variable is then rebuilt as the report list for tab 2. Otherwise a single untabbed
			// panel is returned.
			if (incident.TotalSites > 0 && incident.Reports.Any())
			{
				var items =
					$"<ul class=\"tabs\">{MarkupTabItem("Summary", 1)}{MarkupTabItem("Reports", 2)}</ul>" +
					MarkupTabPanel(reportsSummary, 1);
				// The summary must be placed in items before this reset, or tab 1 would lose it.
				reportsSummary = string.Empty;
				foreach (var report in incident.Reports)
					reportsSummary = $"{reportsSummary}<tr><td class=\"text nowrap\">{MarkupReport(report)}</td></tr>";
				return
					items +
					MarkupTabPanel(reportsSummary, 2);
			}
			return
				MarkupTabPanel(reportsSummary);
		}

		private static string MarkupForecast(DisasterDetail forecast, string hint)
		{
			// Returns empty for a null forecast. This mirrors MarkupIncident but has no sites
			// column, and it formats CreatedOn directly rather than a prepared label.
			if (forecast == null)
				return string.Empty;
			var reportsSummary =
				"<thead><tr>" +
				"<th>Date</th>" +
				"<th>Disaster</th>" +
				"</tr></thead>" +
				"<tr>" +
				$"<td class=\"nowrap\">{forecast.CreatedOn:MMM dd}</td>" +
				$"<td class=\"text nowrap\">{(forecast.IsDefined ? $"<a href=\"#\" title=\"{Html(hint)}\" onclick=\"return WasmUiHelper.openLink('{Js(forecast.Link)}');\">{Html(forecast.Title)}</a>" : $"<span>{Html(forecast.Title)}</span>")}</td>" +
				"</tr>";
			if (forecast.TotalSites > 0 && forecast.Reports.Any())
			{
				var items =
					$"<ul class=\"tabs\">{MarkupTabItem("Summary", 1)}{MarkupTabItem("Reports", 2)}</ul>" +
					MarkupTabPanel(reportsSummary, 1);
				reportsSummary = string.Empty;
				foreach (var report in forecast.Reports)
					reportsSummary = $"{reportsSummary}<tr><td class=\"text nowrap\">{MarkupReport(report)}</td></tr>";
				return
					items +
					MarkupTabPanel(reportsSummary, 2);
			}
			return
				MarkupTabPanel(reportsSummary);
		}

		private static string MarkupArea(IEnumerable<AreaSummary> items)
		{
			// The format "#,#;;0" prints 12345 as "12,345". The empty middle section lets
			// negatives reuse the first section. The last section makes zero print "0" instead of
			// nothing. A null value prints nothing.
			if (items?.Any() != true)
				return string.Empty;
			var itemsBody = string.Empty;
			// Valid rows sort first, then rows are ordered by Id.
			foreach (var item in items.OrderByDescending(v => v.IsValid).ThenBy(v => v.Id))
				itemsBody = $"{itemsBody}<tr>" + $"<td class=\"name\">{Html(item.Name)}</td>" +
					$"<td class=\"number nowrap\">{item.Value1:#,#;;0} {Html(item.Value1Title)}{(item.Value2 != null ? $", {item.Value2:#,#;;0} {Html(item.Value2Title)}" : string.Empty)}</td>" + "</tr>";
			// Grouping on a constant key folds all items into one group. Groups counts distinct
			// codes, with null counted as empty. The sums treat nulls as zero. Min picks the
			// alphabetically first title.
			var summary = items
				.GroupBy(v => string.Empty)
				.Select(g => new
				{
					Groups = g.Select(v => v.Code ?? string.Empty).Distinct().Count(),
					Value1 = g.Sum(v => v.Value1 ?? 0),
					Value2 = g.Sum(v => v.Value2 ?? 0),
					Value1Title = g.Min(v => v.Value1Title) ?? string.Empty,
					Value2Title = g.Min(v => v.Value2Title ?? string.Empty) ?? string.Empty,
				})
				.FirstOrDefault();
			// A Total footer appears only for more than one distinct code and a positive Value1
			// sum. For example, codes A and B with values 10 and 5 give a total of 15. Value2 is
			// shown only when its title is non-blank.
			if (summary is { Groups: > 1, Value1: > 0 })
				itemsBody = $"{itemsBody}<tfoot>" + "<tr>" + $"<td class=\"name\">Total</td>" +
					$"<td class=\"number nowrap\">{summary.Value1:#,#;;0} {Html(summary.Value1Title)}{(!string.IsNullOrWhiteSpace(summary.Value2Title) ? $", {summary.Value2:#,#;;0} {Html(summary.Value2Title)}" : string.Empty)}</td>" + "</tr>" + "</tfoot>";
			return
				MarkupTabPanel(itemsBody);
		}

		private static string MarkupSite(UserProfile profile, SiteDetail site, IEnumerable<string> palette)
		{
			if (site == null)
				return string.Empty;
			// Both flags need shared risk. The first also needs the prevent feature, and the
			// second needs the BCM survey. profile must be non-null.
			var isSubtierRisk = profile.IsPreventFeatureAvailable && site.IsRiskShared;
			var isSiteRisk = profile.IsBcmSurveyAvailable && site.IsRiskShared;
			// Tab indices are fixed at 1 to 5 even when Categories or Reports are left out. This
			// keeps each item's href matching its panel id, so omitted tabs leave gaps in the
			// numbering.
			var items =
				"<ul class=\"tabs\">" +
				MarkupTabItem("Summary", 1) +
				(site.IsSubtier || !site.Attributes.Any() ? string.Empty : MarkupTabItem("Categories", 2)) +
				MarkupTabItem("Address", 3) +
				MarkupTabItem("Contact", 4) +
				(site.Reports.Any() ? MarkupTabItem("Reports", 5) : string.Empty) +
				"</ul>";
			// Weeks to Recover sits inside the Risk Rating branch. It appears only for sites that
			// are neither subtier nor internal and that satisfy both risk flags.
			var itemsBody =
				(site.IsInternal ? string.Empty : $"<tr><td class=\"name\">{Html(profile.PrimaryEntity)}</td><td class=\"text\">{Html(site.CompanyName)}</td></tr>") +
				(!site.IsSubtier ? string.Empty : $"<tr><td class=\"name\">Subtier</td><td class=\"text\">{Html(site.SubtierName)}</td></tr>") +
				$"<tr><td class=\"name\">Site Name</td><td class=\"text\">{Html(site.Name)}</td></tr>" +
				(site.IsInternal || !profile.IsPreventFeatureAvailable ? string.Empty : $"<tr><td class=\"name\">Subcontractor</td><td class=\"text\">{Html(site.SubtierName)}</td></tr>") +
				(site.IsInternal || !profile.IsCrisesImpactAvailable ? string.Empty : $"<tr><td class=\"name\">Incident Impact</td><td class=\"text\"><span style=\"color:{Metrics.GetRankColor(site.ImpactRank, palette)}\">{Html(site.ImpactLabel)}</span></td></tr>") +
				((site.IsSubtier || site.IsInternal) || !isSubtierRisk ? string.Empty :
					$"<tr><td class=\"name\">Risk Rating</td><td class=\"text\"><span style=\"color:{Metrics.GetRankColor(site.RatingRank, palette)}\">{Html(site.RatingLabel) + (Metrics.IsRankDefined(site.RatingRank) ? $" Risk, Score: {site.RatingScore:##0}" : string.Empty)}</span></td></tr>" +
					(!isSiteRisk ? string.Empty : $"<tr><td class=\"name\">Weeks to Recover</td><td class=\"text\"><span style=\"color:{Metrics.GetRankColor(site.RecoveryRank, palette)}\">{site.RecoveryTime:###0} weeks</span></td></tr>")
				) +
				$"<tr><td class=\"name\">Disaster Exposure</td><td class=\"text\"><span style=\"color:{Metrics.GetRankColor(site.ExposureRank, palette)}\">{Html(site.ExposureLabel)} Exposure, {site.EventsRank:#,0} percentile</span></td></tr>" +
				$"<tr><td class=\"name\"># Events/100 Years</td><td class=\"text\">{site.EventsCount:#,0}</td></tr>" +
				(site.IsSubtier || !isSiteRisk ? string.Empty : $"<tr><td class=\"name\">Outage Probability</td><td class=\"text\"><span style=\"color:{Metrics.GetRankColor(site.OutageRank, palette)}\">{Html(site.OutageLabel) + (Metrics.IsRankDefined(site.OutageRank) ? $" Risk, {site.OutageScore:#,0}%" : string.Empty)}</span></td></tr>");
			items +=
				MarkupTabPanel(itemsBody, 1);
			// This must match the Categories tab condition above, or a tab would point at no panel
			// or a panel would have no tab.
			if (!site.IsSubtier && site.Attributes.Any())
			{
				itemsBody = string.Empty;
				foreach (var item in site.Attributes)
					itemsBody = $"{itemsBody}" +
						$"<tr><td class=\"name\">{Html(item.Type)}</td><td class=\"text ellipsis\">{Html(item.Value)}</td></tr>";
				items +=
					MarkupTabPanel(itemsBody, 2);
			}
			items +=
				MarkupTabPanel($"<tr><td class=\"name\">Address</td><td class=\"text\">{Html(site.AddressLine)}</td></tr>" +
					$"<tr><td class=\"name\">City</td><td class=\"text\">{Html(site.City)}</td></tr>" +
					$"<tr><td class=\"name\">State/Province</td><td class=\"text\">{Html(site.StateProvince)}</td></tr>" +
					$"<tr><td class=\"name\">Country</td><td class=\"text\">{Html(site.Country)}</td></tr>", 3) +
				MarkupTabPanel($"<tr><td class=\"name\">Name</td><td class=\"text\">{Html(site.Emergency.FullName)}</td></tr>" +
					$"<tr><td class=\"name\">Email</td><td class=\"text\"><a href=\"#\"{(string.IsNullOrWhiteSpace(site.Emergency.EmailAddress) ? string.Empty : $" onclick=\"return WasmUiHelper.openLink('mailto:{Js(site.Emergency.EmailAddress)}');\"")}>{Html(site.Emergency.EmailAddress)}</a></td></tr>" +
					$"<tr><td class=\"name\">Phone</td><td class=\"text\">{Html(site.Emergency.PhoneNumberExtension)}</td></tr>" +
					$"<tr><td class=\"name\">Job Title</td><td class=\"text\">{Html(site.Emergency.JobTitle)}</td></tr>", 4);
			// Must match the Reports tab condition above.
			if (site.Reports.Any())
			{
				itemsBody = string.Empty;
				foreach (var report in site.Reports)
					itemsBody = $"{itemsBody}<tr><td class=\"text nowrap\">{MarkupReport(report)}</td></tr>";
				items +=
					MarkupTabPanel(itemsBody, 5);
			}
			return items;
		}

		/// <summary>
		/// Only index 1 starts active. The label is inserted unencoded, and the callers here pass
		/// fixed words.
		/// </summary>
		private static string MarkupTabItem(string label, int index) =>
			$"<li><div class=\"tab-item{(index == 1 ? " active" : string.Empty)}\">" +
			$"<a id=\"tabMarker{index}\" href=\"#marker-tabs-{index}\" target=\"_self\" onclick=\"return WasmUiHelper.clickTab(this);\">" +
			"<p><span>" +
			$"{label}" +
			"</span></p></a>" +
			"</div></li>";

		/// <summary>
		/// Index 0 gives an untabbed panel with no id that is always active. Index 1 gets an id and
		/// starts active. Higher indices start hidden, so index 2 gives id marker-tabs-2 with the
		/// plain tab-panel class.
		/// </summary>
		private static string MarkupTabPanel(string content, int index = 0) =>
			$"<div{(index == 0 ? string.Empty : $" id=\"marker-tabs-{index}\"")} class=\"tab-panel{(index <= 1 ? " active" : string.Empty)}\">" +
			"<table class=\"marker-table\"><tbody>" +
			$"{content}" +
			"</tbody></table>" +
			"</div>";

		/// <summary>
		/// The click stores InteractiveParameters in localStorage under "action" before opening the
		/// report URL. Both values are Js-encoded because they sit in single-quoted script strings.
		/// </summary>
		private static string MarkupReport(Report report)
		{
			return
				$"<a href=\"#\" title=\"{Html(report.Description)}\" onclick=\"localStorage.setItem('action', '{Js(report.InteractiveParameters)}');return WasmUiHelper.openLink('{Js(report.InteractiveUrl)}');\">{Html(report.Title)}</a>";
		}

		/// <summary>
		/// WebUtility.HtmlEncode returns null for null input, which interpolates as empty text.
		/// </summary>
		private static string Html(object value) =>
			WebUtility.HtmlEncode(value?.ToString());

		/// <summary>
		/// JavaScript escaping runs first and HTML encoding second. The browser decodes the onclick
		/// attribute before parsing its script, so reversing the order would break the escaping.
		/// Null becomes an empty string.
		/// </summary>
		private static string Js(object value) =>
			WebUtility.HtmlEncode(JavaScriptEncoder.Default.Encode(value?.ToString() ?? string.Empty));

		#endregion

		#endregion
	}
}
