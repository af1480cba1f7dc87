/*
 * Holds the map widget's state: the Google map options, the view toggles and the search and
 * category filters. It also registers marker mouse and drag events and narrows site ids by tag
 * text. Disaster, forecast and site details are loaded through DataService, and each attached
 * report gets a file name suffix and render parameters that refer back to the loaded item. Polygon
 * points are converted into latitude/longitude literals for drawing.
 */
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Notifications;
using DraveRa.Core;
using DraveRa.Core.Models;
using DraveRa.Core.Models.Insight;
using DraveRa.Core.Models.Insight.Map;
using DraveRa.Core.Services.Insight;
using DraveRa.Core.Views.Map;
using DraveRa.Core.Views.Map.Google;
using DraveRa.Core.Views.Map.Google.Controls;
using DraveRa.Core.Views.Map.Google.Coordinates;
using DraveRa.Core.Views.Map.Google.Drawing;
using System.Net.Http;
using Wkx;
using Point = Wkx.Point;

namespace DraveRa.Insight.Wasm.Shared
{
	/// <summary>
	/// MAP
	/// </summary>
	public partial class MapWidget : ComponentBase, IDisposable
	{
		#region :INJECT:

		/// <summary>
		/// FULL FEATURED?
		/// </summary>
		[Parameter]
		public bool IsFullFeatured { get; set; } = true;

		/// <summary>
		/// SHOW AREAS?
		/// </summary>
		public bool IsAreasVisible { get; set; } = true;

		/// <summary>
		/// AREA GROUP LEVEL
		/// </summary>
		public int AreaGroupLevel { get; set; } = 1;

		#endregion

		#region :PROPERTIES:

		/// <summary>
		/// FILTERED SITES
		/// </summary>
		public List<string> FilteredSites { get; set; } = new List<string>();

		/// <summary>
		/// SHOWING ROAD MAP AS DEFAULT TYPE
		/// </summary>
		public bool ShowingRoadMap { get; set; } = true;

		/// <summary>
		/// SHOWING VIEW FILTERS
		/// </summary>
		public bool ShowingViewFilters { get; set; } = true;

		#endregion

		#region :FIELDS:

		private GoogleMap map = new GoogleMap();
		/// <summary>
		/// The map opens centred at latitude 30, longitude 0, at zoom 2, and MinZoom 2 stops
		/// zooming out further. "greedy" gesture handling lets scroll and touch pan or zoom without
		/// a modifier key. The restriction box comes from the LIMIT constants, and StrictBounds is
		/// false.
		/// </summary>
		private readonly MapOptions mapOptions = new MapOptions
		{
			ClickableIcons = false,
			DisableDefaultUI = false,
			GestureHandling = "greedy",
			FullscreenControl = false,
			MapTypeControl = false,
			MapTypeId = MapTypeId.Roadmap,
			RotateControl = false,
			ScaleControl = true,
			StreetViewControl = false,
			Styles = BuildStyle(),
			ZoomControl = true,
			ZoomControlOptions = new ZoomControlOptions
			{
				Position = ControlPosition.RightTop
			},
			Center = new LatLngLiteral(30, 0),
			Restriction = new MapRestriction
			{
				LatLngBounds = new LatLngBoundsLiteral { North = LIMIT_LATITUDE, South = -LIMIT_LATITUDE, East = LIMIT_LONGITUDE, West = -LIMIT_LONGITUDE }, StrictBounds = false
			},
			Zoom = 2,
			MinZoom = 2,
			MaxZoom = 20
		};

		private bool viewSitesWithDisaster = true;
		private bool viewEntityConflicts = true;
		private bool viewEntityShippings = true;
		private string searchPlace = string.Empty;
		private string searchTags = string.Empty;
		private int[] filterCategory1 = Array.Empty<int>();
		private int[] filterCategory2 = Array.Empty<int>();
		private int[] filterCategory3 = Array.Empty<int>();

		private IEnumerable<SiteFilter> filterSites = Enumerable.Empty<SiteFilter>();

		#endregion

		/// <summary>
		/// Static, so every MapWidget instance shares one cache keyed by type and an integer.
		/// </summary>
		private static readonly Dictionary<(Type, int), ShapeStyle[]> shapeStyles = new();

		/// <summary>
		/// SETUP MARKER EVENTS
		/// </summary>
		private async Task SetupMarkerEvents(MarkerListable<SearchMarkerContext>? target)
		{
			// A null marker list returns without registering any listener.
			if (target == null) return;

			// Each handler captures target so it knows which marker list raised the event;
			// "mouseout" carries no event arguments.
			await target.AddListener<MouseEvent>("click", async e => await OnInfoBoxOpened(e, target));
			await target.AddListener<MouseEvent>("mouseover", async e => await OnInfoTipOpened(e, target));
			await target.AddListener("mouseout", async () => await OnInfoTipClosed());
			await target.AddListener<MouseEvent>("drag", async e => await OnPinDragged(e, target));
			await target.AddListener<MouseEvent>("dragend", async e => await OnPinDragEnded(e, target));
		}

		/// <summary>
		/// Keeps only the sites that match every tag, though each tag may match a different filter
		/// row of the same site. Text is compared case-insensitively, and a row with null Text
		/// never matches. With no tags, every distinct SiteId is returned. For example, with rows
		/// (A,"port"), (A,"steel"), (B,"port") and tags "port" and "steel": {A,B} stays {A,B} after
		/// "port" and becomes {A} after "steel".
		/// </summary>
		internal static IEnumerable<string> ApplyTags(IEnumerable<string> tags, IEnumerable<SiteFilter> filters)
		{
			var filtered = filters.Select(v => v.SiteId).Distinct().ToList();

			foreach (var tag in tags)
			{
				filtered = filtered.Intersect(filters.Where(f => f.Text?.Contains(tag, StringComparison.InvariantCultureIgnoreCase) ?? false)
						.Select(v => v.SiteId).Distinct()).ToList();
			}

			return filtered;
		}

		private async Task<DisasterDetail> GetIncidentDetail(string eventId)
		{
			// The service result is mapped to Incident first, then to DisasterDetail.
			var incident = DataService.Mapper.Map<DisasterDetail>(
				DataService.Mapper.Map<Incident>(await DataService.GetIncidentById(eventId))
			);

			// Each "Disasters" report is named "Title near Location" and given one EventId
			// parameter. ToArray runs these mutations once, immediately, instead of again on every
			// enumeration.
			incident.Reports = DataService.Mapper.Map<IEnumerable<Report>>(await DataService.GetReport("Disasters", true))
				.Select(v =>
				{
					v.FileNameSuffix = incident.Title + " near " + incident.Location;
					v.Parameters = new[]
					{
						new RenderNameValue
						{
							Name = RenderParameter.EventId.Name,
							Value = incident.Id
						}
					};

					return v;
				}).ToArray();

			return incident;
		}

		private async Task<DisasterDetail> GetForecastDetail(string eventId)
		{
			// Follows the same steps as GetIncidentDetail, but with Forecast and the "Forecasts"
			// reports.
			var forecast = DataService.Mapper.Map<DisasterDetail>(
				DataService.Mapper.Map<Forecast>(await DataService.GetForecastById(eventId))
			);

			forecast.Reports = DataService.Mapper.Map<IEnumerable<Report>>(await DataService.GetReport("Forecasts", true))
				.Select(v =>
				{
					v.FileNameSuffix = forecast.Title + " near " + forecast.Location;
					v.Parameters = new[]
					{
						new RenderNameValue
						{
							Name = RenderParameter.EventId.Name,
							Value = forecast.Id
						}
					};

					return v;
				}).ToArray();

			return forecast;
		}

		private async Task<SiteDetail> GetSiteDetail(string siteId)
		{
			// Uses only the first mapped detail. If there is none, a new SiteDetail is used, so
			// the code below never sees null.
			var site = DataService.Mapper.Map<IEnumerable<SiteDetail>>(
				await DataService.GetSiteDetail(siteId)).FirstOrDefault() ?? new SiteDetail();

			// Requests the user's PrimaryEntities category and "Crises" together as one
			// comma-joined list, filtered by the site's CompanyId.
			site.Reports = DataService.Mapper.Map<IEnumerable<Report>>(await DataService.GetReport($"{PageContext.UserProfile.PrimaryEntities},Crises", true, site.CompanyId))
				.Select(v =>
				{
					// Reports in the PrimaryEntities category are company-level and carry only
					// SupplierId. Every other report is named "Company (Site)" and carries the
					// supplier, site and tier ids.
					if (PageContext.UserProfile.PrimaryEntities.Equals(v.Category, StringComparison.OrdinalIgnoreCase))
					{
						v.FileNameSuffix = site.CompanyName ?? "";
						v.Parameters = new[]
						{
							new RenderNameValue
							{
								Name = RenderParameter.SupplierId.Name,
								Value = site.CompanyId
							}
						};
					}
					else
					{
						v.FileNameSuffix = $"{site.CompanyName} ({site.Name})";
						v.Parameters = new[]
						{
							new RenderNameValue
							{
								Name = RenderParameter.SupplierId.Name,
								Value = site.CompanyId
							},
							new RenderNameValue
							{
								Name = RenderParameter.SiteId.Name,
								Value = site.Id
							},
							new RenderNameValue
							{
								Name = RenderParameter.TierId.Name,
								Value = site.TierId
							}
						};
					}
					return v;
				}).ToArray();

			return site;
		}

		internal static LatLngLiteral[] PolygonPointsToLatLngLiteral(IEnumerable<Point> points)
		{
			// Points missing X or Y are dropped. Y becomes latitude and X longitude, so
			// Point(X=10, Y=50) becomes LatLngLiteral(50, 10).
			return points
				.Where(p => p.X.HasValue && p.Y.HasValue)
				.Select(p => new LatLngLiteral(p.Y.GetValueOrDefault(), p.X.GetValueOrDefault()))
				.ToArray();
		}
	}
}
