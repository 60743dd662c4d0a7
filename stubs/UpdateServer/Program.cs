// Stand-in for the update download server download.updates.example: serves the files of a folder by
// their path over HTTPS (the query string is ignored) and answers 404 for others. It prints each
// request's path and query. setup.sh makes its certificate and points this machine's name at it.
// Start: dotnet UpdateServer.dll <folder> [certificate.pem key.pem] [port]
using System.Net;
using System.Security.Cryptography.X509Certificates;

string folder = Path.GetFullPath(args.Length > 0 ? args[0] : ".");
string certs = Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "certs");
string certFile = args.Length > 2 ? args[1] : Path.Combine(certs, "server.pem");
string keyFile = args.Length > 2 ? args[2] : Path.Combine(certs, "server.key");
int port = args.Length > 3 ? int.Parse(args[3]) : 443;

var builder = WebApplication.CreateSlimBuilder();
builder.Logging.ClearProviders();
builder.WebHost.ConfigureKestrel(kestrel =>
    kestrel.Listen(IPAddress.Loopback, port, listen => listen.UseHttps(X509Certificate2.CreateFromPemFile(certFile, keyFile))));
var app = builder.Build();

app.Run(async context =>
{
    Console.WriteLine($"{context.Request.Method} {context.Request.Path}{context.Request.QueryString}");
    string file = Path.GetFullPath(Path.Combine(folder, context.Request.Path.Value!.TrimStart('/')));
    if (!file.StartsWith(folder + Path.DirectorySeparatorChar) || !File.Exists(file))
    {
        context.Response.StatusCode = 404;
        return;
    }
    context.Response.ContentType = "application/octet-stream";
    await context.Response.SendFileAsync(file);
});

app.Lifetime.ApplicationStarted.Register(() => Console.WriteLine("listening"));
app.Run();
