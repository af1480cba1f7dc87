// Stand-in for the Azure Mobile Apps data API: tables/{T} read and write, api/rendering, signup/request and signup/postpone.
using System.Text;
using System.Text.Json.Nodes;
using static Backend.Json;

namespace Backend;

/// <summary>What a request knows: the store, the caller (a User row), the caller's profile and the $filter.</summary>
public sealed record Ctx(Store Store, JsonObject User, JsonObject? Profile, List<Clause> Clauses)
{
    public string UserId => Text(User, "Id")!;
    public string? CompanyId => Profile is null ? null : Text(Profile, "CompanyId");
    public JsonNode? Value(string field) => Clauses.FirstOrDefault(c => c.Op == "eq" && string.Equals(c.Field, field, StringComparison.OrdinalIgnoreCase))?.Value;
}

/// <summary>Per-table rules on top of the generic engine; every member is optional.</summary>
public sealed record Hook(
    Func<Ctx, IEnumerable<JsonObject>>? Source = null,                    // the rows a list starts from
    Func<Ctx, string, JsonObject?>? ById = null,                          // the row a GET/PATCH by id finds
    Func<Ctx, Clause, Func<JsonObject, JsonObject?>?>? Where = null,      // a clause the table computes (null: default rule)
    Func<Ctx, List<JsonObject>, IEnumerable<JsonObject>>? Shape = null,   // applied to what is read
    Func<Ctx, JsonObject, IResult?>? Insert = null,                       // before a POST; a result ends it
    Action<Ctx, JsonObject, JsonObject>? Update = null,                   // after a PATCH merged (row, body)
    Action<JsonObject>? Fix = null);                                      // computed fields, on load and on write

public static class Tables
{
    /// <summary>Filter fields that are parameters: ignored when a row does not carry them.</summary>
    private static readonly HashSet<string> Ignored = new(StringComparer.OrdinalIgnoreCase)
        { "DeviceId", "SelectedMode", "IsGrouped", "IsLabeled", "IsCounted", "OnlyLocals" };

    /// <summary>Tables the sign-in and sign-up stand-ins use; the data API does not serve them.</summary>
    private static readonly HashSet<string> Internal = new(StringComparer.OrdinalIgnoreCase)
        { "User", "Invitation", "UserFilterTemplate", "Blob" };

    private static readonly string[] Steps = { "IsAcceptanceReqiured", "IsQuickStartReqiured", "IsUpgradeNoteReqiured", "IsUpgradeTermsReqiured" };
    private static readonly string[] StepIds = { "PreventionTermsId", "QuickStartTermsId", "UpgradeNoteId", "UpgradeTermsId" };

    private static IEnumerable<JsonObject> Incidents(Ctx c, bool history) =>
        c.Store.Rows("Incident").Where(r => Flag(r, "IsHistory") == history);

    private static readonly Dictionary<string, Hook> Hooks = new(StringComparer.OrdinalIgnoreCase)
    {
        ["UserProfile"] = new(
            Source: c => c.Profile is null ? [] : [c.Profile],
            Shape: (c, rows) => rows.Select(r =>
            {
                var copy = (JsonObject)r.DeepClone();
                r["HasFirstLogIn"] = false; // the first sign-in is shown once
                return copy;
            })),
        ["UserLicense"] = new(
            Source: c => c.Store.Rows("UserLicense").Where(r => Eq(r["Id"], c.UserId)),
            ById: (c, _) => c.Store.Find("UserLicense", c.UserId),
            Update: (c, row, body) =>
            {
                // The body still carries the acknowledged step as pending: the step whose resource id the
                // caller logged last (UserLog TypeId 2), else the first pending one, is cleared.
                var log = c.Store.Rows("UserLog").LastOrDefault(l => Eq(l["UserId"], c.UserId));
                var pending = Enumerable.Range(0, Steps.Length).Where(i => Flag(row, Steps[i])).ToList();
                var step = pending.Where(i => log is not null && Eq(log["TypeId"], 2) && Eq(log["Entry"], Text(row, StepIds[i])))
                    .Concat(pending).Cast<int?>().FirstOrDefault();
                if (step is int i) row[Steps[i]] = false;
            }),
        ["UserLog"] = new(Insert: (c, body) => { body["UserId"] = c.UserId; return null; }),
        ["Contact"] = new(
            Source: c => c.Store.Rows("Contact").Where(r => Eq(r["CompanyId"], c.CompanyId)),
            Insert: (c, body) =>
            {
                body["Id"] = Guid.NewGuid().ToString();
                if (string.IsNullOrEmpty(Text(body, "CompanyId"))) body["CompanyId"] = c.CompanyId;
                return null;
            },
            Fix: r =>
            {
                r["FullName"] = $"{Text(r, "FirstName")} {Text(r, "LastName")}".Trim();
                var local = Text(r, "PhoneLocalNumber");
                r["PhoneNumber"] = string.IsNullOrWhiteSpace(local) ? "" :
                    $"{(Text(r, "PhoneCountryCode") is { Length: > 0 } cc ? "+" + cc.TrimStart('+') + " " : "")}{local}" +
                    (Text(r, "PhoneExtension") is { Length: > 0 } ext ? " x" + ext : "");
            }),
        ["UserFilter"] = new(
            Where: (c, clause) =>
            {
                // The first read of a contact's filters seeds them from the template set.
                if (clause.Field.Equals("ContactId", StringComparison.OrdinalIgnoreCase) && clause.Op == "eq" &&
                    !c.Store.Rows("UserFilter").Any(r => Eq(r["ContactId"], clause.Value)))
                {
                    foreach (var t in c.Store.Rows("UserFilterTemplate"))
                    {
                        var row = (JsonObject)t.DeepClone();
                        row["Id"] = Guid.NewGuid().ToString();
                        row["ContactId"] = Text(clause.Value);
                        c.Store.Rows("UserFilter").Add(row);
                    }
                }
                return null;
            },
            Insert: (c, body) =>
            {
                // A filter with no known Id is the select-all of one (ContactId, Group).
                if (c.Store.Find("UserFilter", Text(body, "Id")) is not null) return null;
                foreach (var r in c.Store.Rows("UserFilter").Where(r => Eq(r["ContactId"], body["ContactId"]) && Eq(r["Group"], body["Group"])))
                    r["IsSelected"] = Flag(body, "IsSelected");
                return Results.Ok(body);
            }),
        ["SiteFilter"] = new(Shape: (c, rows) => c.Value("Category") is null ? rows :
            rows.GroupBy(r => Text(r, "Value")).Select(g => new JsonObject
            {
                ["Id"] = g.Key, ["Category"] = Text(g.First(), "Category"), ["Name"] = Text(g.First(), "Name"), ["Value"] = g.First()["Value"]?.DeepClone()
            })),
        // Without a company, a measure's portfolio values (rows with no CompanyId) stand for it; a measure
        // kept only per company lists every company.
        ["MeasureValue"] = new(Shape: (c, rows) => c.Value("CompanyId") is not null || rows.All(r => !string.IsNullOrEmpty(Text(r, "CompanyId")))
            ? rows : rows.Where(r => string.IsNullOrEmpty(Text(r, "CompanyId")))),
        ["Report"] = new(Where: (c, clause) => !clause.Field.Equals("Category", StringComparison.OrdinalIgnoreCase) ? null :
            r => Text(clause.Value)!.Split(',').Any(v => Eq(r["Category"], v.Trim())) ? r : null),
        ["Incident"] = new(Source: c => Incidents(c, false)),
        ["GeoIncident"] = new(Source: c => c.Store.Has("GeoIncident") ? c.Store.Rows("GeoIncident") : Incidents(c, false)),
        ["HistoryIncident"] = new(Source: c => c.Store.Has("HistoryIncident") ? c.Store.Rows("HistoryIncident") : Incidents(c, true)),
        ["GeoSite"] = new(Where: (c, clause) =>
        {
            if (!clause.Field.Equals("EventId", StringComparison.OrdinalIgnoreCase)) return null;
            // Sites linked to an event: those within its radius (0 means 100 miles), unless the row names its events.
            var e = c.Store.Find("Incident", Text(clause.Value)) ?? c.Store.Find("Forecast", Text(clause.Value));
            return r => TryGet(r, "EventId", out var v) ? (Eq(v, clause.Value) ? r : null)
                : e is not null && Miles(e, r) <= Radius(e) ? r : null;
        }),
        ["Story"] = new(Shape: (c, rows) => rows.Select(r =>
        {
            // Relevance from the feedback: the counts of all users, the flags of the caller.
            var copy = (JsonObject)r.DeepClone();
            var feedback = c.Store.Rows("StoryFeedback").Where(f => Eq(f["EventId"], r["Id"])).ToList();
            int good = feedback.Count(f => Flag(f, "IsRelevant")), bad = feedback.Count - good;
            copy["RelevantCount"] = good + (int)Num(Get(r, "RelevantCount"));
            copy["IrrelevantCount"] = bad + (int)Num(Get(r, "IrrelevantCount"));
            if (feedback.LastOrDefault(f => Eq(f["UserId"], c.UserId)) is { } mine)
            {
                copy["IsRelevant"] = Flag(mine, "IsRelevant");
                copy["IsRelevantOrIrrelevant"] = Flag(mine, "IsRelevant");
                copy["HasFeedbacked"] = true;
            }
            return copy;
        })),
        ["StoryFeedback"] = new(Insert: (c, body) =>
        {
            body["UserId"] = c.UserId;
            c.Store.Rows("StoryFeedback").RemoveAll(f => Eq(f["UserId"], c.UserId) && Eq(f["EventId"], body["EventId"]));
            return null;
        }),
        ["SiteProximity"] = new(Where: (c, clause) => !clause.Field.Equals("OnlySubcontractor", StringComparison.OrdinalIgnoreCase) ? null :
            r => Flag(r, "IsSubcontractor") || !Eq(clause.Value, true) ? r : null),
    };

    private static double Radius(JsonObject e) => Num(Get(e, "Radius")) is > 0 and var m ? m : 100;

    /// <summary>Whether monitored sites lie in an incident's radius, or in a forecast's areas.</summary>
    private static bool HasSites(Ctx c, JsonObject row)
    {
        var sites = c.Store.Rows("GeoSite");
        if (Get(row, "Areas") is JsonArray areas)
        {
            var shapes = areas.OfType<JsonObject>().Select(Shape).OfType<NetTopologySuite.Geometries.Geometry>().ToList();
            return sites.Any(s => Shape(s) is { } p && shapes.Any(a => a.Intersects(p)));
        }
        var e = Get(row, "Radius") is null ? c.Store.Find("Incident", Text(row, "Id")) ?? row : row;
        return sites.Any(s => Miles(e, s) <= Radius(e));
    }

    /// <summary>Parameters any table may get: the map boundary, the Only* layer switches, the story date window.</summary>
    private static Func<JsonObject, JsonObject?>? Parameter(Ctx c, Clause clause)
    {
        var on = Eq(clause.Value, true);
        switch (clause.Field.ToLowerInvariant())
        {
            case "boundary":
                if (string.IsNullOrWhiteSpace(Text(clause.Value))) return r => r;
                var polygon = ReadWkt(Text(clause.Value)!);
                return r =>
                {
                    if (Get(r, "Areas") is not JsonArray areas) return Shape(r) is { } g && !polygon.Intersects(g) ? null : r;
                    var kept = new JsonArray(areas.OfType<JsonObject>().Where(a => Shape(a) is { } g && polygon.Intersects(g)).Select(a => a.DeepClone()).ToArray());
                    if (kept.Count == 0) return null;
                    var copy = (JsonObject)r.DeepClone();
                    copy["Areas"] = kept;
                    return copy;
                };
            case "onlyconflicts": return r => on || !Eq(r["Category"], "cnf") ? r : null;
            case "onlyshippings": return r => on || !Eq(r["Category"], "shp") ? r : null;
            case "onlywithsites": return r => on || !HasSites(c, r) ? r : null;
            case "onlynosites": return r => on || HasSites(c, r) ? r : null;
            case "startdate": return r => Day(r) >= int.Parse(Text(clause.Value)!) ? r : null;
            case "enddate": return r => Day(r) <= int.Parse(Text(clause.Value)!) ? r : null;
            default: return null;
        }
    }

    private static int Day(JsonObject r) => int.Parse(DateTimeOffset.Parse(Text(r, "CreatedOn")!).ToString("yyyyMMdd"));

    /// <summary>The default rules: "eq" compares loosely, "substringof" ignores case, a missing parameter is ignored.</summary>
    private static Func<JsonObject, JsonObject?> Default(Clause clause) => r =>
    {
        // A row that lacks the filtered field is dropped, unless the field is in Ignored. Any
        // clause op other than "eq" becomes a case-insensitive substring test. Azure Mobile Apps
        // instead evaluates OData comparisons such as ne, gt and lt on their own terms.
        if (!TryGet(r, clause.Field, out var v)) return Ignored.Contains(clause.Field) ? r : null;
        return clause.Op == "eq" ? (Eq(v, clause.Value) ? r : null)
            : Text(v)?.Contains(Text(clause.Value)!, StringComparison.OrdinalIgnoreCase) == true ? r : null;
    };

    public static List<JsonObject> Query(Ctx c, string table)
    {
        var hook = Hooks.GetValueOrDefault(table) ?? new Hook();
        var steps = c.Clauses.Select(cl => hook.Where?.Invoke(c, cl) ?? Parameter(c, cl) ?? Default(cl)).ToList();
        var rows = (hook.Source?.Invoke(c) ?? c.Store.Rows(table)).ToList()
            .Select(r => steps.Aggregate<Func<JsonObject, JsonObject?>, JsonObject?>(r, (row, step) => row is null ? null : step(row)))
            .OfType<JsonObject>().ToList();
        return hook.Shape is null ? rows : hook.Shape(c, rows).ToList();
    }

    private static JsonObject? ById(Ctx c, string table, string id) =>
        Hooks.GetValueOrDefault(table)?.ById?.Invoke(c, id) ?? c.Store.Find(table, id);

    /// <summary>Loads the computed fields of every row; called once when the server is built.</summary>
    public static void Prepare(Store store)
    {
        foreach (var (table, hook) in Hooks)
            if (hook.Fix is not null) store.Rows(table).ForEach(hook.Fix);
    }

    public static void Map(WebApplication app, Store store)
    {
        IResult Run(HttpRequest q, string table, Func<Ctx, IResult> work)
        {
            if (Internal.Contains(table)) return Results.NotFound();
            lock (store)
            {
                var user = Identity.Caller(store, q);
                if (user is null) return Results.Unauthorized();
                try
                {
                    var ctx = new Ctx(store, user, store.Find("UserProfile", Text(user, "Id")), Json.Parse(q.Query["$filter"]));
                    return work(ctx);
                }
                catch (FormatException e) { return Results.BadRequest(e.Message); }
            }
        }

        // Only $filter, $skip and $top are read here, and rows come back in store order. Azure
        // Mobile Apps also applies $orderby and $select, so a client that sends those gets
        // unsorted, full rows from this stub.
        app.MapGet("tables/{table}", (string table, HttpRequest q) => Run(q, table, c =>
        {
            var rows = Query(c, table).AsEnumerable();
            if (int.TryParse(q.Query["$skip"], out var s)) rows = rows.Skip(s);
            if (int.TryParse(q.Query["$top"], out var t)) rows = rows.Take(t);
            return Results.Json(rows.ToList());
        }));

        app.MapGet("tables/{table}/{id}", (string table, string id, HttpRequest q) => Run(q, table, c =>
        {
            var row = ById(c, table, id);
            if (row is null) return Results.NotFound();
            var hook = Hooks.GetValueOrDefault(table);
            return Results.Json(hook?.Shape is null ? row : hook.Shape(c, [row]).First());
        }));

        app.MapPost("tables/{table}", (string table, HttpRequest q, JsonObject body) => Run(q, table, c =>
        {
            var hook = Hooks.GetValueOrDefault(table);
            var row = Normalize(body, c.Store.Rows(table).FirstOrDefault());
            if (hook?.Insert?.Invoke(c, row) is { } done) return done;
            if (string.IsNullOrEmpty(Text(row, "Id"))) row["Id"] = Guid.NewGuid().ToString();
            if (c.Store.Find(table, Text(row, "Id")) is not null) return Results.Conflict();
            if (Get(row, "CreatedOn") is null) row["CreatedOn"] = DateTimeOffset.UtcNow;
            hook?.Fix?.Invoke(row);
            c.Store.Rows(table).Add(row);
            return Results.Json(row, statusCode: 201);
        }));

        // This stub checks neither If-Match nor a row version, and the last write always wins.
        // Azure Mobile Apps rejects an update whose version no longer matches the stored row.
        app.MapMethods("tables/{table}/{id}", ["PATCH", "PUT"], (string table, string id, HttpRequest q, JsonObject body) => Run(q, table, c =>
        {
            var hook = Hooks.GetValueOrDefault(table);
            var row = ById(c, table, id);
            if (row is null) return Results.NotFound();
            foreach (var (k, v) in Normalize(body, row).Where(p => p.Key != "Id").ToList()) row[k] = v?.DeepClone();
            hook?.Update?.Invoke(c, row, body);
            hook?.Fix?.Invoke(row);
            return Results.Json(row);
        }));

        app.MapDelete("tables/{table}/{id}", (string table, string id, HttpRequest q) => Run(q, table, c =>
        {
            var row = ById(c, table, id);
            if (row is null) return Results.NotFound();
            c.Store.Rows(table).Remove(row);
            return Results.Json(row);
        }));

        app.MapPost("api/rendering", (HttpRequest q, JsonObject body) => Run(q, "", c => Render(c, q, body)));

        app.MapPost("signup/request", (HttpRequest q, JsonObject body) => { lock (store) return SignUp(store, q, body); });

        app.MapPost("signup/postpone", (HttpRequest q, JsonObject body) =>
        {
            lock (store)
            {
                var row = Normalize(body);
                row["Id"] = Guid.NewGuid().ToString();
                row["ApiToken"] = q.Headers["api-token"].ToString();
                row["CreatedOn"] = DateTimeOffset.UtcNow;
                store.Rows("ContactRequest").Add(row);
            }
            return Results.Ok();
        });
    }

    /// <summary>Builds the file: a blob's text, or a report as CSV of the rows of its Table that its parameters select.</summary>
    private static IResult Render(Ctx c, HttpRequest q, JsonObject body)
    {
        string? Field(string f) => Text(body, f) is { Length: > 0 } v ? v : null;
        string content, type, file;
        if (Field("Container") is { } container)
        {
            var blob = c.Store.Rows("Blob").FirstOrDefault(b => Eq(b["Container"], container) && Eq(b["Name"], Field("Name")));
            if (blob is null) return Results.NotFound();
            content = Text(blob, "Content") ?? "";
            type = Text(blob, "MediaType") ?? "text/plain";
            file = Field("FileName") ?? Field("Name")!;
        }
        else
        {
            var key = Field("Name") ?? Field("FileName");
            var report = c.Store.Rows("Report").FirstOrDefault(r =>
                new[] { "Id", "Name", "Title", "FileName" }.Any(f => key is not null && Eq(r[f], key)));
            if (report is null || Text(report, "Table") is not { } table || !c.Store.Has(table)) return Results.NotFound();
            var parameters = (Get(body, "Parameters") as JsonArray ?? []).OfType<JsonObject>()
                .Select(p => (Name: Text(p, "Name") ?? "", Value: Text(p, "Value") ?? "")).ToList();
            var rows = c.Store.Rows(table).Where(r => parameters.All(p => !TryGet(r, p.Name, out var v) || Eq(v, p.Value))).ToList();
            var columns = rows.SelectMany(r => r.Select(p => p.Key)).Where(k => rows.All(r => Get(r, k) is not JsonArray and not JsonObject)).Distinct().ToList();
            static string Cell(string? s) => s is not null && s.IndexOfAny([',', '"', '\n']) >= 0 ? $"\"{s.Replace("\"", "\"\"")}\"" : s ?? "";
            var csv = new StringBuilder().AppendLine(Cell(Text(report, "Title") ?? key));
            parameters.ForEach(p => csv.AppendLine($"{Cell(p.Name)},{Cell(p.Value)}"));
            csv.AppendLine().AppendLine(string.Join(",", columns.Select(Cell)));
            rows.ForEach(r => csv.AppendLine(string.Join(",", columns.Select(k => Cell(Text(r, k))))));
            content = csv.ToString();
            type = "text/csv";
            file = Path.GetFileNameWithoutExtension(Field("FileName") ?? Text(report, "FileName") ?? key) + (Field("FileNameSuffix") is { } suffix ? " " + suffix : "") + ".csv";
        }
        q.HttpContext.Response.Headers.ContentLocation = $"{q.Scheme}://{q.Host}/files/{Uri.EscapeDataString(file)}";
        return Results.Bytes(Encoding.UTF8.GetBytes(content), type);
    }

    /// <summary>A known invitation (token and data) creates the user, profile, licence and contact; answers the e-mail.</summary>
    private static IResult SignUp(Store store, HttpRequest q, JsonObject body)
    {
        var tokens = q.Headers["api-token"].SelectMany(v => v!.Split(',')).Select(t => t.Trim()).ToList();
        string data;
        try { data = Encoding.UTF8.GetString(Convert.FromBase64String(Text(body, "Version") ?? "")); }
        catch (FormatException) { return Results.Ok(); }
        var invitation = store.Rows("Invitation").FirstOrDefault(i => tokens.Any(t => Eq(i["Token"], t)) && Eq(i["Data"], data));
        if (invitation is null || !Flag(body, "DoCreateUser")) return Results.Ok();
        var email = Text(invitation, "Email")!;
        if (store.Rows("User").Any(u => Eq(u["Email"], email))) return Results.Text(email);

        string id = Guid.NewGuid().ToString(), contactId = Guid.NewGuid().ToString(), inviter = Text(invitation, "InvitedBy") ?? "";
        var profile = (JsonObject)(store.Find("UserProfile", inviter) ?? store.Rows("UserProfile")[0]).DeepClone();
        profile["Id"] = id;
        profile["ContactId"] = contactId;
        profile["HasFirstLogIn"] = true;
        foreach (var f in new[] { "IsAdministrator", "IsProgramManager", "IsSupportAccount" }) profile[f] = false;
        var license = (JsonObject)(store.Find("UserLicense", inviter) ?? store.Rows("UserLicense")[0]).DeepClone();
        license["Id"] = id;
        for (int i = 0; i < Steps.Length; i++) license[Steps[i]] = i < 2; // terms and quick start, no upgrade
        var contact = new JsonObject
        {
            ["Id"] = contactId, ["CreatedOn"] = DateTimeOffset.UtcNow, ["CompanyId"] = Text(profile, "CompanyId"),
            ["CompanyName"] = Text(invitation, "CompanyName"), ["IsInternal"] = true, ["IsActiveUser"] = true, ["IsProgramManager"] = false,
            ["FirstName"] = Text(body, "FirstName"), ["LastName"] = Text(body, "LastName"), ["JobTitle"] = "", ["EmailAddress"] = email,
            ["PhoneCountryCode"] = "", ["PhoneLocalNumber"] = "", ["PhoneExtension"] = ""
        };
        Hooks["Contact"].Fix!(contact);
        store.Rows("User").Add(new JsonObject { ["Id"] = id, ["Email"] = email, ["Name"] = Text(contact, "FullName") });
        store.Rows("UserProfile").Add(profile);
        store.Rows("UserLicense").Add(license);
        store.Rows("Contact").Add(contact);
        invitation["UserId"] = id;
        return Results.Text(email);
    }
}
