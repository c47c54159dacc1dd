/*
 * Stand-in for the three servers that the launcher talks to and that can't be had here: the cloud
 * storage that holds its entry file, each listed domain's GraphQL API, and the report server.
 * It serves HTTPS on 127.0.0.1 at the port it is given, with a certificate for localhost and
 * 127.0.0.1 that it makes itself. Once it listens it writes the certificate out as PEM, and its
 * key beside it with the extension .key, so that a run trusts it through SSL_CERT_FILE.
 *   GET  /{platform}.json   the entry file {platform}.json from this folder, {port} replaced
 *   POST /APIV2/GraphQL     answers the { Ping } query with PONG
 *   POST /report            keeps and prints a report; GET /report lists those kept
 * Usage: ServerStub <port> <certificate.pem>
 */
using System.Collections.Concurrent;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json.Nodes;

var port = int.Parse(args[0]);
var certificatePath = args[1];

using var key = RSA.Create(2048);
var request = new CertificateRequest("CN=localhost", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
var names = new SubjectAlternativeNameBuilder();
names.AddDnsName("localhost");
names.AddIpAddress(IPAddress.Loopback);
request.CertificateExtensions.Add(names.Build());
request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
using var certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(30));

var builder = WebApplication.CreateBuilder();
builder.WebHost.ConfigureKestrel(kestrel => kestrel.Listen(IPAddress.Loopback, port, listen => listen.UseHttps(certificate)));
var app = builder.Build();
var reports = new ConcurrentQueue<JsonNode>();

app.MapGet("/{platform}.json", (string platform) => {
    var path = Path.Combine(AppContext.BaseDirectory, $"{platform}.json");
    return File.Exists(path)
        ? Results.Text(File.ReadAllText(path).Replace("{port}", port.ToString()), "application/json")
        : Results.NotFound();
});

app.MapPost("/APIV2/GraphQL", async (HttpRequest http) => {
    var query = (await JsonNode.ParseAsync(http.Body))?["query"]?.GetValue<string>() ?? string.Empty;
    return string.Concat(query.Where(c => !char.IsWhiteSpace(c))) == "{Ping}"
        ? Results.Text("""{"data":{"Ping":"PONG"}}""", "application/json")
        : Results.BadRequest(new { errors = new[] { new { message = $"unknown query: {query}" } } });
});

app.MapPost("/report", async (HttpRequest http) => {
    var report = await JsonNode.ParseAsync(http.Body);
    if (report == null) return Results.BadRequest();
    reports.Enqueue(report);
    Console.WriteLine($"report: {report.ToJsonString()}");
    return Results.Ok();
});
app.MapGet("/report", () => Results.Text(new JsonArray(reports.Select(r => r.DeepClone()).ToArray()).ToJsonString(), "application/json"));

await app.StartAsync();
File.WriteAllText(Path.ChangeExtension(certificatePath, ".key"), key.ExportPkcs8PrivateKeyPem());
File.WriteAllText(certificatePath, certificate.ExportCertificatePem());
await app.WaitForShutdownAsync();
