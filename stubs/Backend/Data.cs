// Stand-in for the Azure Mobile Apps data store: schema-less rows from data.json kept in memory, and the $filter parser.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO;

namespace Backend;

/// <summary>One clause of a $filter: "Field eq value" (Op "eq") or "substringof('x', Field)" (Op "substringof").</summary>
public sealed record Clause(string Field, string Op, JsonNode? Value);

/// <summary>Every table of data.json (name -> rows), held in memory. Callers lock the store while they use it.</summary>
public sealed class Store
{
    private readonly Dictionary<string, List<JsonObject>> tables = new(StringComparer.OrdinalIgnoreCase);

    public Store(string path)
    {
        var root = JsonNode.Parse(File.ReadAllText(path), null,
            new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip })!.AsObject();
        foreach (var (name, rows) in root)
        {
            tables[name] = rows!.AsArray().Select(r => (JsonObject)r!.DeepClone()).ToList();
        }

        // A date written "today-N" is N days before the day the store loads, at noon UTC, so the
        // rows stay as recent as the feeds they stand for.
        foreach (var row in tables.Values.SelectMany(v => v))
        {
            foreach (var (field, value) in row.ToList())
            {
                if (Json.Text(value) is { } text && Relative.Match(text) is { Success: true } match)
                {
                    row[field] = new DateTimeOffset(DateTime.UtcNow.Date.AddHours(12).AddDays(int.Parse(match.Groups[1].Value)), TimeSpan.Zero).ToString("O");
                }
            }
        }
    }

    private static readonly Regex Relative = new(@"^today([+-]\d+)$");

    public bool Has(string table) => tables.ContainsKey(table);

    public List<JsonObject> Rows(string table) =>
        tables.TryGetValue(table, out var rows) ? rows : tables[table] = new List<JsonObject>();

    public JsonObject? Find(string table, string? id) => Rows(table).FirstOrDefault(r => Json.Eq(r["Id"], id));
}

/// <summary>Helpers over JsonObject rows: case-insensitive fields, loose comparison, and geometry.</summary>
public static class Json
{
    public static bool TryGet(JsonObject row, string field, out JsonNode? value)
    {
        foreach (var (k, v) in row)
        {
            if (string.Equals(k, field, StringComparison.OrdinalIgnoreCase)) { value = v; return true; }
        }
        value = null;
        return false;
    }

    public static JsonNode? Get(JsonObject row, string field) => TryGet(row, field, out var v) ? v : null;

    public static string? Text(JsonNode? n) => n switch
    {
        null => null,
        JsonValue v when v.GetValueKind() == JsonValueKind.String => v.GetValue<string>(),
        _ => n.ToJsonString()
    };

    public static string? Text(JsonObject row, string field) => Text(Get(row, field));

    public static bool Flag(JsonObject row, string field) => Text(row, field) == "true";

    public static double Num(JsonNode? n) => double.Parse(Text(n) ?? "0", CultureInfo.InvariantCulture);

    /// <summary>Equal as numbers when both are numbers, else as text ignoring case.</summary>
    public static bool Eq(JsonNode? a, object? b)
    {
        var x = Text(a);
        var y = b is JsonNode n ? Text(n) : b?.ToString();
        return decimal.TryParse(x, NumberStyles.Float, CultureInfo.InvariantCulture, out var dx) &&
               decimal.TryParse(y, NumberStyles.Float, CultureInfo.InvariantCulture, out var dy)
            ? dx == dy
            : string.Equals(x, y, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>A copy of a request body whose names take the spelling of the row's fields, or PascalCase when new.</summary>
    public static JsonObject Normalize(JsonObject body, JsonObject? like = null)
    {
        var result = new JsonObject();
        foreach (var (k, v) in body)
        {
            var key = like?.Select(p => p.Key).FirstOrDefault(f => string.Equals(f, k, StringComparison.OrdinalIgnoreCase))
                      ?? char.ToUpperInvariant(k[0]) + k[1..];
            result[key] = v?.DeepClone();
        }
        return result;
    }

    /// <summary>Splits "A eq 'x' and substringof('y', B)" into clauses. Throws FormatException on anything else.</summary>
    public static List<Clause> Parse(string? filter)
    {
        var clauses = new List<Clause>();
        if (string.IsNullOrWhiteSpace(filter)) return clauses;
        var parts = new List<string>();
        int start = 0;
        bool quoted = false;
        for (int i = 0; i < filter.Length; i++)
        {
            if (filter[i] == '\'') quoted = !quoted;
            else if (!quoted && string.Compare(filter, i, " and ", 0, 5, StringComparison.OrdinalIgnoreCase) == 0)
            {
                parts.Add(filter[start..i]);
                start = i += 4;
            }
        }
        parts.Add(filter[start..]);
        foreach (var part in parts.Select(p => p.Trim()))
        {
            var m = Regex.Match(part, @"^substringof\(\s*'((?:[^']|'')*)'\s*,\s*(\w+)\s*\)$", RegexOptions.IgnoreCase);
            if (m.Success)
            {
                clauses.Add(new Clause(m.Groups[2].Value, "substringof", m.Groups[1].Value.Replace("''", "'")));
                continue;
            }
            m = Regex.Match(part, @"^(\w+)\s+eq\s+(.+)$", RegexOptions.IgnoreCase);
            if (!m.Success) throw new FormatException($"Unsupported clause: {part}");
            var text = m.Groups[2].Value.Trim();
            JsonNode? value = text.StartsWith('\'') && text.EndsWith('\'') && text.Length > 1 ? text[1..^1].Replace("''", "'")
                : text is "true" or "false" ? bool.Parse(text)
                : text == "null" ? null
                : decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d
                : throw new FormatException($"Unsupported value: {text}");
            clauses.Add(new Clause(m.Groups[1].Value, "eq", value));
        }
        return clauses;
    }

    private static readonly WKTReader Wkt = new();

    public static Geometry ReadWkt(string wkt) => Wkt.Read(wkt);

    /// <summary>The row's shape: its AreaWkt, its From/To line, or its Latitude/Longitude point (X = longitude); null if none.</summary>
    public static Geometry? Shape(JsonObject row)
    {
        var f = GeometryFactory.Default;
        if (Text(row, "AreaWkt") is { Length: > 0 } wkt) return ReadWkt(wkt);
        if (Get(row, "FromLatitude") is not null)
        {
            return f.CreateLineString(new[]
            {
                new Coordinate(Num(Get(row, "FromLongitude")), Num(Get(row, "FromLatitude"))),
                new Coordinate(Num(Get(row, "ToLongitude")), Num(Get(row, "ToLatitude")))
            });
        }
        return Get(row, "Latitude") is null ? null
            : f.CreatePoint(new Coordinate(Num(Get(row, "Longitude")), Num(Get(row, "Latitude"))));
    }

    /// <summary>Great-circle distance between two rows' Latitude/Longitude, in miles.</summary>
    public static double Miles(JsonObject a, JsonObject b)
    {
        static double Rad(JsonObject r, string f) => Num(Get(r, f)) * Math.PI / 180;
        double dLat = Rad(b, "Latitude") - Rad(a, "Latitude"), dLng = Rad(b, "Longitude") - Rad(a, "Longitude");
        var h = Math.Pow(Math.Sin(dLat / 2), 2) +
                Math.Cos(Rad(a, "Latitude")) * Math.Cos(Rad(b, "Latitude")) * Math.Pow(Math.Sin(dLng / 2), 2);
        return 2 * 3958.8 * Math.Asin(Math.Sqrt(h));
    }
}
