// Replacement for the merchant platform's HTTP API that PelviNix reports to; it is not the real
// service. It serves only the calls WebTransaction makes, reading the orders and the current
// version from the JSON file named by --data at each request and writing every change back to it.
// The application's authorisation check and its activation are a licence check: both always refuse.
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Mvc;

var app = WebApplication.Create(args);
var file = app.Configuration["data"] ?? "sample.json";
var gate = new object();
const string orders = "/dealer/app/pos/orders/{token}";

JsonObject Load() => JsonNode.Parse(File.ReadAllText(file))!.AsObject();
void Save(JsonObject data) => File.WriteAllText(file, data.ToJsonString(new JsonSerializerOptions {WriteIndented = true}));
IResult Refuse(int status, string message) => Results.Json(new {message}, statusCode: status);
JsonObject Error(JsonObject values) => new() {["ErrorCode"] = values["ErrorCode"]?.DeepClone(), ["ErrorDescription"] = values["ErrorDescription"]?.DeepClone()};

// Reads the order named by token and hands it to act; what act changes is written back.
IResult Order(string token, bool change, Func<JsonObject, IResult> act)
{
    lock (gate)
    {
        var data = Load();
        if (data["orders"]?[token] is not JsonObject order)
            return Refuse(404, "Siparis Bulunamadi: " + token);
        var result = act(order);
        if (change)
            Save(data);
        return result;
    }
}

app.MapGet("/app/pos", () => Results.Json(new {version = (string?) Load()["version"]}));
app.MapGet("/dealer/app/pos", () => Refuse(403, "Uygulama Yetkisi Yok!"));
app.MapPost("/dealer/app/pos", () => Refuse(403, "Uygulama Aktiflestirilemez!"));

app.MapGet(orders, (string token) => Order(token, false, order => Results.Json(new
{
    amount = order["amount"], paymentType = order["paymentType"], insCount = order["insCount"], seqNo = order["seqNo"]
})));

app.MapPost(orders, (string token, JsonObject values) => Order(token, true, order =>
{
    order["payment"] = values;
    order["seqNo"] = values["SeqNo"]?.DeepClone();
    order["status"] = "paid";
    return Results.Ok();
}));

app.MapDelete(orders, (string token, [FromBody] JsonObject values) => Order(token, true, order =>
{
    order["reject"] = Error(values);
    var cancelled = (string?) values["ErrorCode"] == "" && (string?) order["paymentType"] == "30";
    order["status"] = cancelled ? "cancelled" : "rejected";
    return Results.Ok();
}));

app.MapPut(orders, (string token, JsonObject values) => Order(token, true, order =>
{
    order["lastError"] = Error(values);
    return Results.Ok();
}));

app.MapPost("/dealer/app/pos/daylight", (string uid) =>
{
    lock (gate)
    {
        var data = Load();
        if (data["daylight"] is not JsonArray days)
            data["daylight"] = days = new JsonArray();
        days.Add(new JsonObject {["uid"] = uid, ["time"] = DateTime.Now.ToString("s")});
        Save(data);
        return Results.Ok();
    }
});

app.Run();
