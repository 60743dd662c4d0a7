// Stand-in for the compliance backend that the Compliance Monitor talks to through
// RestComplianceMonitorCommunicator. It checks each request's HMAC the way AddHmac makes it, issues
// short-lived JWTs, serves the benchmarks of a folder and takes scan results, printing them.
// Start: dotnet ComplianceBackend.dll <listen URL on 127.0.0.1> <plain shared key> <benchmark folder>
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

if (args.Length < 3)
{
    Console.Error.WriteLine("usage: ComplianceBackend <listen URL> <shared key> <benchmark folder>");
    return 2;
}
string url = args[0];
byte[] key = Encoding.UTF8.GetBytes(args[1]);
string folder = args[2];

var builder = WebApplication.CreateSlimBuilder();
builder.Logging.ClearProviders();
var app = builder.Build();
app.Urls.Add(url);

// Every request is signed: HMAC-SHA256 over timestamp + method + decoded https URL + body.
app.Use(async (context, next) =>
{
    var request = context.Request;
    using var reader = new StreamReader(request.Body, Encoding.UTF8);
    string body = await reader.ReadToEndAsync();
    context.Items["body"] = body;
    string timestamp = request.Headers["X-CMo-Timestamp"].ToString();
    string signed = WebUtility.UrlDecode($"https://{request.Host}{request.PathBase}{request.Path}{request.QueryString}");
    string expected = Convert.ToBase64String(HMACSHA256.HashData(key, Encoding.UTF8.GetBytes(timestamp + request.Method.ToUpperInvariant() + signed + body)));
    bool valid = timestamp != "" && CryptographicOperations.FixedTimeEquals(Encoding.UTF8.GetBytes(expected), Encoding.UTF8.GetBytes(request.Headers["X-CMo-Hmac"].ToString()));
    if (!valid || (!request.Path.StartsWithSegments("/api/Authentication") && !TokenValid(request.Headers.Authorization.ToString())))
    {
        Console.WriteLine($"{request.Method} {request.Path} -> 401");
        context.Response.StatusCode = 401;
        return;
    }
    await next();
    Console.WriteLine($"{request.Method} {request.Path} -> {context.Response.StatusCode}");
});

app.MapPost("/api/Authentication", (HttpContext context) =>
{
    var auth = JsonNode.Parse((string)context.Items["body"]!);
    long exp = DateTimeOffset.UtcNow.AddMinutes(5).ToUnixTimeSeconds();
    string header = Base64Url("{\"alg\":\"HS256\",\"typ\":\"JWT\"}");
    string payload = Base64Url(JsonSerializer.Serialize(new { sub = auth?["ApplianceId"]?.GetValue<string>(), exp }));
    return Results.Json(new { token = $"{header}.{payload}.{Sign(header + "." + payload)}" });
});

app.MapGet("/api/CISBenchmark/{benchmarkType}", (string benchmarkType) => ServeBenchmark(null, benchmarkType));
app.MapGet("/api/CISBenchmark/{benchmarkId}/{benchmarkType}", (string benchmarkId, string benchmarkType) => ServeBenchmark(benchmarkId, benchmarkType));

app.MapPost("/api/ComplianceMonitor/ScanResult", (HttpContext context) =>
{
    var scan = JsonNode.Parse((string)context.Items["body"]!)!;
    string benchmarkId = scan["BenchmarkId"]!.GetValue<string>();
    if (!Benchmarks().Any(b => string.Equals((string?)b["Id"], benchmarkId, StringComparison.OrdinalIgnoreCase)))
    {
        return Results.StatusCode(410);
    }
    Console.WriteLine($"scan of {scan["ApplianceId"]} for benchmark {benchmarkId}");
    foreach (var rule in scan["Rules"]!.AsArray())
    {
        Console.WriteLine($"rule {rule!["RuleId"]} = '{rule["Value"]}' at {rule["Timestamp"]}");
    }
    return Results.Ok();
});

app.Lifetime.ApplicationStarted.Register(() => Console.WriteLine("listening"));
app.Run();
return 0;

// The benchmark files are read again on each request, so a try can swap one in.
IEnumerable<JsonNode> Benchmarks() =>
    Directory.GetFiles(folder, "*.json").Select(f => JsonNode.Parse(File.ReadAllText(f))!);

IResult ServeBenchmark(string? currentId, string benchmarkType)
{
    var benchmark = Benchmarks().FirstOrDefault(b => string.Equals((string?)b["Type"], benchmarkType, StringComparison.OrdinalIgnoreCase));
    if (benchmark == null)
    {
        return Results.NoContent();
    }
    if (string.Equals((string?)benchmark["Id"], currentId, StringComparison.OrdinalIgnoreCase))
    {
        return Results.StatusCode(304);
    }
    return Results.Content(benchmark.ToJsonString(), "application/json");
}

bool TokenValid(string authorization)
{
    var parts = authorization.StartsWith("Bearer ") ? authorization.Substring(7).Split('.') : [];
    if (parts.Length != 3 || Sign(parts[0] + "." + parts[1]) != parts[2])
    {
        return false;
    }
    var payload = JsonNode.Parse(Base64UrlDecode(parts[1]))!;
    return payload["exp"]!.GetValue<long>() > DateTimeOffset.UtcNow.ToUnixTimeSeconds();
}

string Sign(string text) => Base64Url(HMACSHA256.HashData(key, Encoding.UTF8.GetBytes(text)));

static string Base64Url(object value) =>
    Convert.ToBase64String(value as byte[] ?? Encoding.UTF8.GetBytes((string)value)).TrimEnd('=').Replace('+', '-').Replace('/', '_');

static string Base64UrlDecode(string text)
{
    text = text.Replace('-', '+').Replace('_', '/');
    return Encoding.UTF8.GetString(Convert.FromBase64String(text.PadRight(text.Length + (4 - text.Length % 4) % 4, '=')));
}
