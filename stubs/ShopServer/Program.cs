// Stand-in for the shop's servers mobile.api.shop.example and shop.example: app setup, request log and endpoints.
using System.Text.Encodings.Web;
using System.Text.Json;

ShopServer.Create(args).Run();

public static class ShopServer
{
    static readonly JsonSerializerOptions JsonOut = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    public static WebApplication Create(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        builder.Services.AddSingleton<Shop>();
        var app = builder.Build();

        app.Use(async (c, next) =>
        {
            await next(c);
            var r = c.Request;
            Console.WriteLine($"{r.Method} {r.Scheme}://{r.Host}{r.Path}{r.QueryString} {c.Response.StatusCode}");
        });

        app.MapPost("/token", async (HttpRequest r, Shop shop) =>
        {
            var form = await Form(r);
            return shop.SignIn(form["login"], form["password"])
                ? Results.Json(new { access_token = Guid.NewGuid().ToString("N"), token_type = "bearer", expires_in = 86400 })
                : Results.Text("invalid_grant: wrong login or password", statusCode: 400);
        });

        app.MapPost("/api/user/register", (Registration reg, Shop shop) =>
            shop.Register(reg) is string error ? Results.Text(error, statusCode: 400) : Results.Text("ok"));

        app.MapPost("/Auth/api/push/adddevice", async (HttpRequest r, Shop shop) =>
        {
            shop.AddDevice((await Form(r))["DeviceId"]);
            return "ok";
        });

        app.MapPost("/Auth/api/push/deletedevice", async (HttpRequest r, Shop shop) =>
        {
            shop.DeleteDevice((await Form(r))["DeviceId"]);
            return "ok";
        });

        app.MapGet("/mobile/get_xml_id.php", (HttpRequest r, Shop shop) =>
            Sql("xml_id", shop.FindByLogin(r.Query["login"])?.XmlId ?? "null"));

        app.MapGet("/mobile/search_user.php", (HttpRequest r, Shop shop) =>
        {
            var q = r.Query;
            if (q.ContainsKey("xml_id"))
                return Sql("xml_id", Json(shop.FindByXmlId(q["xml_id"]) is Member m ? new[] { View(m) } : null));
            if (q["techoffice"] == "Y")
                return Sql("users", Json(shop.FindByLogin("techoffice") is Member t ? View(t) : null));
            var found = shop.Search(q["search_text"].ToString()).Select(View).ToList();
            return Sql("users", Json(found.Count > 0 ? found : null));
        });

        return app;
    }

    static async Task<IFormCollection> Form(HttpRequest r) => r.HasFormContentType ? await r.ReadFormAsync() : FormCollection.Empty;

    static object View(Member m) => new { m.Id, m.Login, m.FirstName, m.LastName, m.MiddleName, m.XmlId, m.Norequest };

    static string Json(object value) => value == null ? "null"
        : JsonSerializer.Serialize(value, JsonOut).Replace("`", "\\u0060").Replace(")", "\\u0029");

    static string Sql(string key, string payload) => $"('`{key}`', '{payload}');";
}
