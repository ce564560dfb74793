// Stand-in for the site's server and its log server: answers the app's GraphQL ping, serves the
// remote launch image and prints each error log posted to it. Start it with --urls.
using System.Text.Json;

var app = WebApplication.Create(args);
app.MapPost("/graphql", async (HttpRequest request) =>
{
    var body = await JsonSerializer.DeserializeAsync<JsonElement>(request.Body);
    return body.TryGetProperty("query", out var query) && query.GetString()?.Contains("ping") == true
        ? Results.Json(new { data = new { ping = "pong" } })
        : Results.BadRequest();
});
app.MapGet("/launch.jpg", () => Results.File(Path.Combine(AppContext.BaseDirectory, "launch.jpg"), "image/jpeg"));
app.MapPost("/log", async (HttpRequest request) =>
{
    Console.WriteLine($"log {await new StreamReader(request.Body).ReadToEndAsync()}");
    return Results.Ok();
});
app.Run();
