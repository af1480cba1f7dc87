/*
 * Lists the kinds of map shape, with Unknown as the default zero value.
 */
using DraveRa.Core;

namespace DraveRa.Core.Models.Insight.Map;

public enum ShapeType { Unknown, Entity, Incident, Site, Forecast, Area }
