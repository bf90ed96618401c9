// Stand-in replacement of the app's web service (Mobile.svc and PDFService.svc) for local runs and tests.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

GlobalFontSettings.FontResolver = new DejaVuResolver();
var app = WebApplication.CreateBuilder(args).Build();
var refPath = Path.Combine(AppContext.BaseDirectory, "reference.json");
if (!File.Exists(refPath)) refPath = Path.Combine(Directory.GetCurrentDirectory(), "reference.json");
var svc = new Svc(JObject.Parse(File.ReadAllText(refPath)));
app.Map("/{svc}/{op}", (HttpContext ctx, string op) => svc.Handle(ctx, op));
app.Run();

class Q : Dictionary<string, string>
{
    public Q(IQueryCollection q) : base(StringComparer.OrdinalIgnoreCase) { foreach (var kv in q) this[kv.Key] = kv.Value.ToString(); }
    public string S(string k) => TryGetValue(k, out var v) ? v?.Trim() ?? "" : "";
    public long L(string k) => long.TryParse(S(k), out var v) ? v : 0;
}

class Svc
{
    readonly JObject R;
    readonly object gate = new();
    readonly List<JObject> cons = new(), mans = new(), awbs = new(), offloads = new(), logs = new(), devices = new(), messages = new();
    readonly Dictionary<string, JArray> consRows = new(StringComparer.OrdinalIgnoreCase);
    readonly Dictionary<long, JArray> manRows = new(), awbRows = new();
    long seqC, seqM, seqA;
    readonly Dictionary<string, Func<Q, JToken, IResult>> ops;
    static readonly Dictionary<string, string> StatusText = new(StringComparer.OrdinalIgnoreCase)
    {
        ["BI"] = "Booking Initiated", ["BC"] = "Booking Cancelled", ["PU"] = "Picked Up", ["DP"] = "Departed",
        ["RDH"] = "Received at Destination Hub", ["DEL"] = "Delivered", ["RTD"] = "Returned", ["OFF"] = "Offloaded"
    };

    public Svc(JObject reference)
    {
        R = reference;
        ops = new(StringComparer.OrdinalIgnoreCase)
        {
            ["GetUserDetails"] = (q, b) => { var u = Ref("users").FirstOrDefault(x => Eq(x["username"], q.S("username"))); return J(u == null ? JValue.CreateNull() : new JObject { ["userid"] = u["userid"], ["usertype"] = u["usertype"] }); },
            ["GetDropdownValues"] = (q, b) => J(R["dropdowns"]?[q.S("module")] ?? new JArray()),
            ["GetLocations"] = (q, b) => J(SL(Ref("locations"), "name", "id")),
            ["GetLocationsCode"] = (q, b) => J(SL(Ref("locations"), "name", "code")),
            ["GetConsoleDirect"] = (q, b) => J(R["consoleDirect"]),
            ["GetCarrierNames"] = (q, b) => J(SL(Ref("carriers"), "name", "id")),
            ["GetConsignersList"] = (q, b) => J(SL(Ref("consignors"), "name", "id")),
            ["GetAgentList"] = (q, b) => J(SL(Ref("agents"), "name", "id")),
            ["getCarrierNoList"] = (q, b) => J(SL(CarrierNos(q.S("carriernm")).Where(n => Eq(n["origin"], Loc(q.S("origin"))?["code"]) && Eq(n["destination"], Loc(q.S("destination"))?["code"])), "number", "number")),
            ["GetCarrierNumbers"] = (q, b) => J(SL(CarrierNos(q.S("carriernm")), "number", "number")),
            ["GetCarrierDetailsDirect"] = (q, b) => J(new JArray(Ref("directTariffs").Where(t => Eq(t["carrierno"], q.S("carrierno"))))),
            ["GetCarrierDetailsConsole"] = (q, b) => J(new JArray(Ref("consoleTariffs").Where(t => Eq(t["carrierno"], q.S("carrierno")) && (q.S("AgentName") == "" || Eq(t["agent_id"], q.S("AgentName")) || Eq(t["Agent_name"], q.S("AgentName")))))),
            ["GetBasicRateForConsole"] = (q, b) => J(new JValue(ConsoleRate(q))),
            ["GetConsignorContactNo"] = (q, b) => J(new JValue(Consignor(q.S("consignorid"))?["contact"]?.ToString() ?? "")),
            // consignments
            ["SaveConsignment"] = (q, b) => SaveHeader(b, cons, "consignment_id", "consignment_number", () => "CN" + (++seqC).ToString("D6"), () => seqC),
            ["SaveConsignmentChild"] = (q, b) => { foreach (var g in Rows(b).GroupBy(r => (string)r["consignment_no"] ?? "")) consRows[g.Key] = new JArray(g); return RR(1); },
            ["GetConsignmentRecords"] = (q, b) => J(new JArray(cons.Select(Cons))),
            ["GetConsignmentRecordDetails"] = (q, b) => J(Find(cons, "consignment_id", q.L("consigid")) is JObject c ? Cons(c) : null),
            ["GetConsignmentRecordChildDetails"] = (q, b) => J(Find(cons, "consignment_id", q.L("consignmentid")) is JObject c && consRows.TryGetValue((string)c["consignment_number"], out var rows) ? rows : new JArray()),
            ["UpdateConsignmentStatus"] = (q, b) => Find(cons, "consignment_id", q.L("consignid")) is JObject c ? RR(SetStatus(c, q.S("Status"), By(q), "")) : RR(0),
            ["CheckConsignmentNo"] = (q, b) => RR(ByNo(cons, "consignment_number", q.S("consigno")) != null ? 1 : 0),
            ["GetConsignmentList"] = (q, b) => J(SL(cons.Where(c => SameLoc(c["origin"], q.S("origin")) && SameLoc(c["destination"], q.S("destination")) && Code(c) is not ("BC" or "DEL" or "RTD") && c["manifest_id"] == null), "consignment_number", "consignment_id")),
            ["GetConsignmentDetails"] = (q, b) => J(ByNo(cons, "consignment_number", q.S("ConsignmentNumber")) is JObject c ? ConsigGrid(c, null) : null),
            ["GetAllConsignmentNoList"] = (q, b) => J(new JArray(cons.Select(c => Item(c["consignment_number"], c["manifest_number"])))),
            ["UpateConsignementSignature"] = (q, b) => ByNo(cons, "consignment_number", (string)b?["consignment_number"]) is JObject c ? Do(() => c["SignatureStream"] = b["SignatureStream"]) : RR(0),
            ["SendDeliveryStatusSMS"] = (q, b) => Message(q, "SMS"),
            ["GetPickupRecords"] = (q, b) => J(new JArray(cons.Where(c => Code(c) == "BI").Select(Cons))),
            ["GetDeliveryRecords"] = (q, b) => J(new JArray(cons.Where(c => Code(c) == "RDH").Select(Cons))),
            ["GetReceivingRecords"] = (q, b) => J(new JArray(awbs.Where(a => Code(a) == "DP").Select(a => { var o = Awb(a); o["consignments"] = new JArray(AwbConsignments(a).Where(c => Code(c) == "DP").Select(Cons)); return o; }))),
            // manifests
            ["SaveManifest"] = (q, b) => SaveHeader(b, mans, "manifest_id", "manifest_number", () => "MF" + (++seqM).ToString("D6"), () => seqM, "Created"),
            ["SaveManifestChild"] = (q, b) => SaveManifestChild(Rows(b)),
            ["GetManifestRecords"] = (q, b) => J(new JArray(mans.Select(Man))),
            ["GetManifestRecordDetails"] = (q, b) => J(Find(mans, "manifest_id", q.L("manifestid")) is JObject m ? Man(m) : null),
            ["GetManifestRecordChildDetails"] = (q, b) => J(manRows.TryGetValue(q.L("manifestid"), out var r) ? new JArray(r.Select(x => Find(cons, "consignment_id", (long?)x["ConsignmentId"] ?? 0) is JObject c ? ConsigGrid(c, (long?)x["ManifestNumberId"]) : x)) : new JArray()),
            ["Mobile_GetManifestRecordDetails"] = (q, b) => J(ByNo(mans, "manifest_number", q.S("manifestid")) is JObject m ? ManifestGrid(m, 0) : null),
            ["GetManifestNumbers"] = (q, b) => J(SL(mans.Where(m => SameLoc(m["origin"], q.S("origin")) && SameLoc(m["destination"], q.S("dest")) && m["awb_id"] == null), "manifest_number", "manifest_id")),
            ["GetAllManifestNoList"] = (q, b) => J(new JArray(mans.Select(m => Item(m["manifest_number"], m["airwaybill_no"])))),
            // airway bills
            ["SaveAWB"] = (q, b) => SaveAwb(b as JObject),
            ["SaveAWBChild"] = (q, b) => SaveAwbChild(Rows(b)),
            ["GetAWBRecords"] = (q, b) => J(new JArray(awbs.Select(Awb))),
            ["GetAWBRecordDetails"] = (q, b) => J(Find(awbs, "airwaybill_id", q.L("awbid")) is JObject a ? Awb(a) : null),
            ["GeAWBRecordChildDetails"] = (q, b) => J(awbRows.TryGetValue(q.L("awbid"), out var r) ? r : new JArray()),
            ["CheckAWBNoIsvaild"] = (q, b) => Results.Text(ByNo(awbs, "airwaybill_no", q.S("awbno")) != null ? "false" : "true"),
            ["CheckAWBNo"] = (q, b) => RR(ByNo(awbs, "airwaybill_no", q.S("airwaybillno")) != null ? 1 : 0),
            ["GetAllAirwayBillNoList"] = (q, b) => J(new JArray(awbs.Select(a => Item(a["airwaybill_no"], a["airwaybill_id"])))),
            ["UpdateAWBStatus"] = (q, b) => UpdateAwbStatus(q),
            ["SaveOffload"] = (q, b) => SaveOffload(b as JObject),
            // misc
            ["InsertLog"] = (q, b) => { if (b != null) { logs.Add(b as JObject ?? new JObject { ["body"] = b }); if (logs.Count > 1000) logs.RemoveAt(0); } return RR(1); },
            ["InsertOrRemoveDeviceDetails"] = (q, b) => { devices.RemoveAll(d => Eq(d["userid"], q.S("userid"))); if (!Eq(q.S("operation"), "D")) devices.Add(new JObject { ["userid"] = q.S("userid"), ["deviceid"] = q.S("deviceid") }); return RR(1); },
            ["GeneratePDF"] = (q, b) => Pdf(q),
        };
    }

    public async Task<IResult> Handle(HttpContext ctx, string op)
    {
        if (!ops.TryGetValue(op, out var h)) return Results.NotFound();
        JToken body = null;
        if (HttpMethods.IsPost(ctx.Request.Method) || HttpMethods.IsPut(ctx.Request.Method))
        {
            var text = await new StreamReader(ctx.Request.Body).ReadToEndAsync();
            if (!string.IsNullOrWhiteSpace(text))
                try { body = JsonConvert.DeserializeObject<JToken>(text, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None }); }
                catch (JsonException) { return J(RRObj(-1, "Invalid JSON")); }
        }
        lock (gate) return h(new Q(ctx.Request.Query), body);
    }

    // ---- helpers ----
    // Dates go back out in the WCF form "\/Date(ms+offset)\/" they came in with.
    static IResult J(JToken t) => Results.Text((t ?? JValue.CreateNull()).ToString(Formatting.None).Replace("\"/Date(", "\"\\/Date(").Replace(")/\"", ")\\/\""), "application/json");
    static JObject RRObj(int code, string txt = "") => new() { ["code"] = code, ["msg"] = code == 1 ? "Success" : code == -1 ? "Failed" : "", ["responsetxt"] = txt };
    static IResult RR(int code, string txt = "") => J(RRObj(code, txt));
    static IResult Do(Action a) { a(); return RR(1); }
    static bool Eq(JToken t, string s) => t != null && t.Type != JTokenType.Null && string.Equals(t.ToString().Trim(), s?.Trim(), StringComparison.OrdinalIgnoreCase);
    static bool Eq(JToken a, JToken b) => b != null && b.Type != JTokenType.Null && Eq(a, b.ToString());
    IEnumerable<JObject> Ref(string k) => (R[k] as JArray)?.OfType<JObject>() ?? Enumerable.Empty<JObject>();
    static JArray SL(IEnumerable<JToken> src, string text, string value) => new(src.Select(x => Item(x[text], x[value])));
    static JObject Item(JToken text, JToken value) => new() { ["Text"] = text?.ToString() ?? "", ["Value"] = value?.ToString() ?? "" };
    static JObject Find(List<JObject> list, string idField, long id) => list.FirstOrDefault(x => (long?)x[idField] == id && id != 0);
    static JObject ByNo(List<JObject> list, string noField, string no) => string.IsNullOrWhiteSpace(no) ? null : list.FirstOrDefault(x => Eq(x[noField], no));
    static IEnumerable<JObject> Rows(JToken b) => (b as JArray)?.OfType<JObject>() ?? (b is JObject o ? new[] { o } : Enumerable.Empty<JObject>());
    static string Code(JObject r) => (string)r["status_code"] ?? "";
    static string By(Q q) => q.S("updatedby") != "" ? q.S("updatedby") : q.S("updateby");
    static decimal? Dec(JToken t) => decimal.TryParse(t?.ToString(), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out var d) ? d : null;
    static int? Int(JToken t) => Dec(t) is decimal d ? (int)d : null;
    static string Now() => "/Date(" + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + "+0000)/";

    JObject Loc(string v) => string.IsNullOrWhiteSpace(v) ? null : Ref("locations").FirstOrDefault(l => Eq(l["id"], v) || Eq(l["code"], v) || Eq(l["name"], v));
    bool SameLoc(JToken stored, string asked) { var a = Loc(asked); var s = Loc(stored?.ToString()); return a != null && s != null && (int)a["id"] == (int)s["id"]; }
    bool Route(JObject t, string o, string d, Q q) => Eq(t[o], Loc(q.S("origin"))?["code"]) && Eq(t[d], Loc(q.S("destination"))?["code"]);
    JObject Consignor(string id) => Ref("consignors").FirstOrDefault(c => Eq(c["id"], id));
    IEnumerable<JObject> CarrierNos(string name) => Ref("carriers").Where(c => Eq(c["name"], name) || Eq(c["id"], name)).SelectMany(c => (c["numbers"] as JArray ?? new JArray()).OfType<JObject>());
    string DropText(string module, JToken value) => R["dropdowns"]?[module]?.FirstOrDefault(x => Eq(x["Value"], value))?["Text"]?.ToString();
    static void Fill(JObject o, string field, string value) { if (value != null && (o[field] == null || o[field].Type == JTokenType.Null || (string)o[field] == "")) o[field] = value; }

    string ConsoleRate(Q q)
    {
        var r = Ref("consoleRates").FirstOrDefault(t => Eq(t["carrierno"], q.S("carrierno")) && Route(t, "origin", "destination", q) && Eq(t["consignorid"], q.S("consignorid")))?["rate"]
             ?? Ref("consoleTariffs").FirstOrDefault(t => Eq(t["carrierno"], q.S("carrierno")) && Route(t, "Origin", "Destination", q))?["Net_ssp_rate"];
        return r?.ToString() ?? "";
    }

    IResult SaveHeader(JToken b, List<JObject> list, string idF, string noF, Func<string> newNo, Func<long> seq, string newStatus = null)
    {
        if (b is not JObject o) return RR(-1, "");
        var existing = Find(list, idF, (long?)o[idF] ?? 0);
        if (existing != null)
        {
            foreach (var p in o.Properties().Where(p => p.Name != idF && p.Name != noF && p.Name != "status" && p.Name != "status_code")) existing[p.Name] = p.Value;
            existing["updated_at"] = Now();
            return RR((int)(long)existing[idF], (string)existing[noF]);
        }
        var no = newNo();
        o[idF] = seq(); o[noF] = no; o["status_code"] = "BI"; o["status"] = newStatus ?? StatusText["BI"]; o["created_at"] = Now();
        o["history"] = new JArray(new JObject { ["status"] = "BI", ["by"] = o["createby"], ["at"] = o["created_at"] });
        list.Add(o);
        return RR((int)seq(), no);
    }

    int SetStatus(JObject r, string code, string by, string remarks)
    {
        if (!StatusText.TryGetValue(code ?? "", out var text)) return 0;
        r["status_code"] = code.ToUpperInvariant(); r["status"] = text; r["updateby"] = by;
        if (code.Equals("DEL", StringComparison.OrdinalIgnoreCase))
        {
            r["actual_delivery_date"] = Now();
            r["deliverypersondesc"] = Ref("users").FirstOrDefault(u => Eq(u["userid"], by))?["name"]?.ToString() ?? by;
        }
        if (!(r["history"] is JArray h)) r["history"] = h = new JArray();
        h.Add(new JObject { ["status"] = code, ["by"] = by, ["remarks"] = remarks, ["at"] = Now() });
        return 1;
    }

    JObject Cons(JObject c)
    {
        var o = (JObject)c.DeepClone(); o.Remove("SignatureStream"); o["has_signature"] = c["SignatureStream"] != null;
        var cg = Consignor((string)c["consignor_id"]);
        Fill(o, "consignordesc", (string)cg?["name"]); Fill(o, "consignor_contact_no", (string)cg?["contact"]);
        Fill(o, "origindesc", (string)Loc((string)c["origin"])?["name"]); Fill(o, "destinationdesc", (string)Loc((string)c["destination"])?["name"]);
        Fill(o, "originCode", (string)Loc((string)c["origin"])?["code"]); Fill(o, "destinationCode", (string)Loc((string)c["destination"])?["code"]);
        Fill(o, "mode_of_transportdesc", DropText("Mode of Transport", c["mode_of_transport"]));
        Fill(o, "mode_of_paymentdesc", DropText("Mode of Payment", c["mode_of_payment"]));
        Fill(o, "methods_of_packingdesc", DropText("Method of Packaging", c["methods_of_packing"]));
        Fill(o, "typedesc", R["consoleDirect"]?.FirstOrDefault(x => Eq(x["Value"], c["consoleordirect"]))?["Text"]?.ToString());
        return o;
    }

    JObject ConsigGrid(JObject c, long? manifestId) => new()
    {
        ["ConsignmentId"] = c["consignment_id"], ["ConsignmentNumber"] = c["consignment_number"], ["ManifestNumberId"] = manifestId,
        ["ConsignorId"] = c["consignor_id"], ["ConsignorName"] = Consignor((string)c["consignor_id"])?["name"] ?? c["consignordesc"],
        ["ConsigneeName"] = c["consignee_name"], ["NoofPieces"] = Int(c["no_of_pieces"]),
        ["Weight"] = Dec(c["total_weight"]) ?? Dec(c["chargable_weight"]) ?? Dec(c["actual_weight"]),
    };

    JObject Man(JObject m)
    {
        var o = (JObject)m.DeepClone();
        Fill(o, "origindesc", (string)Loc((string)m["origin"])?["name"]); Fill(o, "destinationdesc", (string)Loc((string)m["destination"])?["name"]);
        Fill(o, "mode_of_transportdesc", DropText("Mode of Transport", m["mode_of_transport"]));
        return o;
    }

    static JObject ManifestGrid(JObject m, long awbId) => new()
    {
        ["awb_id"] = awbId, ["manifest_id"] = m["manifest_id"], ["manifest_number"] = m["manifest_number"],
        ["no_of_pieces"] = Int(m["no_of_pieces"]), ["weight"] = m["weight"]?.ToString(),
    };

    IResult SaveManifestChild(IEnumerable<JObject> rows)
    {
        foreach (var g in rows.GroupBy(r => (long?)r["ManifestNumberId"] ?? 0))
        {
            var m = Find(mans, "manifest_id", g.Key);
            if (m == null) return RR(-1, "unknown manifest");
            foreach (var c in cons.Where(c => (long?)c["manifest_id"] == g.Key)) { c.Remove("manifest_id"); c.Remove("manifest_number"); }
            foreach (var r in g)
                if ((ByNo(cons, "consignment_number", (string)r["ConsignmentNumber"]) ?? Find(cons, "consignment_id", (long?)r["ConsignmentId"] ?? 0)) is JObject c)
                { c["manifest_id"] = g.Key; c["manifest_number"] = m["manifest_number"]; }
            manRows[g.Key] = new JArray(g);
        }
        return RR(1);
    }

    IResult SaveAwb(JObject o)
    {
        if (o == null || string.IsNullOrWhiteSpace((string)o["airwaybill_no"])) return RR(-1);
        var existing = Find(awbs, "airwaybill_id", (long?)o["airwaybill_id"] ?? 0);
        var clash = ByNo(awbs, "airwaybill_no", (string)o["airwaybill_no"]);
        if (clash != null && clash != existing) return RR(-1, "AirwayBill No is Already Exists");
        if (existing != null)
        {
            foreach (var p in o.Properties().Where(p => p.Name is not ("airwaybill_id" or "status" or "status_code"))) existing[p.Name] = p.Value;
            return RR((int)(long)existing["airwaybill_id"], (string)existing["airwaybill_no"]);
        }
        o["airwaybill_id"] = ++seqA; o["status_code"] = "BI"; o["status"] = "Created"; o["created_at"] = Now();
        awbs.Add(o);
        return RR((int)seqA, (string)o["airwaybill_no"]);
    }

    IResult SaveAwbChild(IEnumerable<JObject> rows)
    {
        foreach (var g in rows.GroupBy(r => (long?)r["awb_id"] ?? 0))
        {
            var a = Find(awbs, "airwaybill_id", g.Key);
            if (a == null) return RR(-1, "unknown airway bill");
            foreach (var m in mans.Where(m => (long?)m["awb_id"] == g.Key)) { m.Remove("awb_id"); m.Remove("airwaybill_no"); }
            foreach (var r in g)
                if ((ByNo(mans, "manifest_number", (string)r["manifest_number"]) ?? Find(mans, "manifest_id", (long?)r["manifest_id"] ?? 0)) is JObject m)
                { m["awb_id"] = g.Key; m["airwaybill_no"] = a["airwaybill_no"]; }
            awbRows[g.Key] = new JArray(g);
        }
        return RR(1);
    }

    IEnumerable<JObject> AwbConsignments(JObject a) => mans.Where(m => (long?)m["awb_id"] == (long?)a["airwaybill_id"])
        .SelectMany(m => cons.Where(c => (long?)c["manifest_id"] == (long?)m["manifest_id"]));

    JObject Awb(JObject a)
    {
        var o = (JObject)a.DeepClone();
        var agent = Ref("agents").FirstOrDefault(x => Eq(x["id"], a["agent_name"]));
        o["agent_name"] = (long?)Dec(a["agent_name"]) ?? 0;
        o["no_of_pieces"] = Int(a["no_of_pieces"]) ?? 0;
        Fill(o, "agent_namedesc", (string)agent?["name"]); Fill(o, "agent_address", (string)agent?["address"]);
        Fill(o, "origindesc", (string)Loc((string)a["origin_code"])?["name"]); Fill(o, "destinationdesc", (string)Loc((string)a["destination_code"])?["name"]);
        Fill(o, "typedesc", R["consoleDirect"]?.FirstOrDefault(x => Eq(x["Value"], a["typecd"]))?["Text"]?.ToString());
        Fill(o, "modeoftransportdesc", (string)a["mode_of_transportdesc"] ?? DropText("Mode of Transport", a["mode_of_transport"]));
        Fill(o, "manifest_number", string.Join(",", mans.Where(m => (long?)m["awb_id"] == (long?)a["airwaybill_id"]).Select(m => (string)m["manifest_number"])));
        return o;
    }

    IResult UpdateAwbStatus(Q q)
    {
        string key = q.S("AWBID"), code = q.S("Status"), by = By(q), rem = q.S("remarks");
        if (Eq(q.S("Type"), "consignment"))
        {
            var c = ByNo(cons, "consignment_number", key) ?? Find(cons, "consignment_id", q.L("AWBID"));
            return RR(c == null ? 0 : SetStatus(c, code, by, rem));
        }
        var a = ByNo(awbs, "airwaybill_no", key) ?? Find(awbs, "airwaybill_id", q.L("AWBID"));
        if (a == null || SetStatus(a, code, by, rem) != 1) return RR(0);
        if (Eq(code, "RDH")) a["arrival_date"] = Now();
        foreach (var c in AwbConsignments(a).Where(c => Code(c) is not ("BC" or "OFF"))) SetStatus(c, code, by, rem);
        return RR(1);
    }

    IResult SaveOffload(JObject o)
    {
        if (o == null) return RR(-1);
        // The named consignment; without one, the named manifest's consignments; with only a bill, those of its manifests.
        var manifest = ByNo(mans, "manifest_number", (string)o["manifest_number"]);
        var awb = ByNo(awbs, "airwaybill_no", (string)o["airwaybill_no"]);
        var offloaded = !string.IsNullOrWhiteSpace((string)o["consignment_no"]) ? cons.Where(c => Eq(c["consignment_number"], (string)o["consignment_no"])).Take(1).ToList()
            : manifest != null ? cons.Where(c => (long?)c["manifest_id"] == (long?)manifest["manifest_id"]).ToList()
            : awb != null ? AwbConsignments(awb).ToList() : new List<JObject>();
        o["offloaded_at"] = Now(); offloads.Add(o);
        if (offloaded.Count == 0) return RR(0, "consignment not found");
        foreach (var c in offloaded)
        {
            SetStatus(c, "OFF", (string)o["updateby"] ?? "", (string)o["remarks"] ?? "");
            c["offloaded"] = true; c["offload_manifest_number"] = manifest?["manifest_number"] ?? c["manifest_number"]; c["offload_airwaybill_no"] = awb?["airwaybill_no"] ?? o["airwaybill_no"]; c["offload_remarks"] = o["remarks"];
        }
        return RR(1, string.Join(",", offloaded.Select(c => (string)c["consignment_number"])));
    }

    IResult Message(Q q, string kind)
    {
        var c = ByNo(cons, "consignment_number", q.S("consignmentno"));
        if (c == null) return RR(0);
        messages.Add(new JObject { ["kind"] = kind, ["consignment_number"] = c["consignment_number"], ["status"] = c["status"], ["at"] = Now() });
        return RR(1);
    }

    IResult Pdf(Q q)
    {
        var type = q.S("Type"); var id = q.L("InputID");
        JObject rec; string title; string[] fields;
        if (Eq(type, "Manifest")) { rec = Find(mans, "manifest_id", id) is JObject m ? Man(m) : null; title = "Manifest " + rec?["manifest_number"];
            fields = new[] { "manifest_number", "pickup_datetime", "origindesc", "destinationdesc", "mode_of_transportdesc", "no_of_pieces", "weight", "airwaybill_no", "status", "remarks" }; }
        else if (Eq(type, "AWB")) { rec = Find(awbs, "airwaybill_id", id) is JObject a ? Awb(a) : null; title = "Airway Bill " + rec?["airwaybill_no"];
            fields = new[] { "airwaybill_no", "departure_date", "arrival_date", "origindesc", "destinationdesc", "carrier_name", "carrier_number", "typedesc", "agent_namedesc", "shipper_name", "consignee_name", "no_of_pieces", "actual_weight", "chargeable_weight", "rate", "basic_amount", "gst", "total_charge", "manifest_number", "status" }; }
        else { rec = Find(cons, "consignment_id", id) is JObject c ? Cons(c) : null; title = "Consignment " + rec?["consignment_number"];
            fields = new[] { "consignment_number", "booking_date", "consignordesc", "consignee_name", "consignee_contact_no", "consignee_address", "origindesc", "destinationdesc", "carriername", "carriernumber", "mode_of_transportdesc", "mode_of_paymentdesc", "methods_of_packingdesc", "no_of_pieces", "actual_weight", "chargable_weight", "total_weight", "basic_rate", "gst_amount", "total_amount", "manifest_number", "status", "remarks" }; }
        if (rec == null) return Results.NotFound();
        using var doc = new PdfDocument(); doc.Info.Title = title;
        var page = doc.AddPage(); var g = XGraphics.FromPdfPage(page);
        var big = new XFont("DejaVu Sans", 16); var f = new XFont("DejaVu Sans", 10);
        double y = 50; g.DrawString(title, big, XBrushes.Black, 40, y); y += 30;
        foreach (var k in fields)
        {
            var v = rec[k]; if (v == null || v.Type == JTokenType.Null) continue;
            var s = v.ToString(); var dm = System.Text.RegularExpressions.Regex.Match(s, @"^/Date\((-?\d+)");
            if (dm.Success) s = DateTimeOffset.FromUnixTimeMilliseconds(long.Parse(dm.Groups[1].Value)).ToString("yyyy-MM-dd HH:mm") + " UTC";
            g.DrawString(k + ": " + s, f, XBrushes.Black, 40, y); y += 16;
            if (y > page.Height.Point - 40) break;
        }
        g.Dispose();
        return PdfBytes(doc);
    }
    static IResult PdfBytes(PdfDocument doc) { using var ms = new MemoryStream(); doc.Save(ms, false); return Results.Bytes(ms.ToArray(), "application/pdf"); }
}

class DejaVuResolver : IFontResolver
{
    const string Path = "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";
    public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic) => new("DejaVuSans");
    public byte[] GetFont(string faceName) => File.ReadAllBytes(Path);
}
