using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using AlriRia;
using Xunit;

// The tests share static state: the Logger, MainLogic.Instance and the settings.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AlriRia.Tests;

/// <summary>
/// The Logger started once for all tests, writing to a file of their own.
/// </summary>
public static class TestLog
{
    public const string FileName = "AlriRia.Tests.log";

    static TestLog()
    {
        File.Delete(FileName);
        Logger.SetLogFileName(FileName);
        Logger.Start();
    }

    /// <summary>
    /// Starts the Logger on the first call; its work is done by the static constructor.
    /// </summary>
    public static void Start()
    {
    }

    /// <summary>
    /// Waits until the log file holds text at least count times.
    /// </summary>
    public static async Task WaitFor(string text, int count = 1)
    {
        for (var i = 0; i < 200; i++)
        {
            if (Occurrences(text) >= count) return;
            await Task.Delay(50);
        }
        Assert.Fail($"the log never held \"{text}\" {count} time(s)");
    }

    public static int Occurrences(string text) =>
        (File.Exists(FileName) ? File.ReadAllText(FileName) : string.Empty).Split(text).Length - 1;
}

/// <summary>
/// An HTTPS listener on localhost that gives every request the same answer, with the stand-in's
/// certificate (SSL_CERT_FILE) and its key beside it.
/// </summary>
public sealed class OneAnswerServer : IDisposable
{
    private readonly TcpListener listener = new(IPAddress.Loopback, 0);
    private readonly X509Certificate2 certificate;
    private readonly string answer;

    public OneAnswerServer(int statusCode, string body)
    {
        var certificatePath = Environment.GetEnvironmentVariable("SSL_CERT_FILE")!;
        certificate = X509Certificate2.CreateFromPemFile(certificatePath, Path.ChangeExtension(certificatePath, ".key"));
        answer = $"HTTP/1.1 {statusCode} Answer\r\nContent-Type: application/json\r\nContent-Length: {Encoding.UTF8.GetByteCount(body)}\r\nConnection: close\r\n\r\n{body}";
        listener.Start();
        _ = Serve();
    }

    public string DomainName => $"localhost:{((IPEndPoint)listener.LocalEndpoint).Port}";

    private async Task Serve()
    {
        while (true)
        {
            using var client = await listener.AcceptTcpClientAsync();
            using var stream = new SslStream(client.GetStream());
            await stream.AuthenticateAsServerAsync(certificate);
            // Reads the whole request, headers and body, before answering.
            var reader = new StreamReader(stream, Encoding.UTF8, false, 4096, leaveOpen: true);
            var length = 0;
            string? line;
            while (!string.IsNullOrEmpty(line = await reader.ReadLineAsync()))
            {
                if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase)) length = int.Parse(line[15..]);
            }
            await reader.ReadBlockAsync(new char[length]);
            await stream.WriteAsync(Encoding.UTF8.GetBytes(answer));
        }
    }

    public void Dispose() => listener.Stop();
}
