/*
 * Checks the rules the jobs rest on, one branch at a time. These cover how a ping answer is
 * classified, how PingResult derives status, speed and sort order, and that a cipher decrypts only
 * with its own secret. They also cover the hijack flag with its change notice, SetDNS argument
 * checks, recursive folder copy, and the Logger keeping its file when given a bad name.
 */
using System.ComponentModel;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text.Json;
using AlriRia;
using Xunit;

namespace AlriRia.Tests;

/// <summary>
/// The rules, branches and error paths that the jobs rest on.
/// </summary>
public class RuleTests
{
    [Fact]
    public async Task PingClassifiesEachKindOfAnswer()
    {
        // A 200 answer that holds errors and no data counts as an Error with the message 访问受限.
        using (var noData = new OneAnswerServer(200, """{"errors":[{"message":"denied"}]}"""))
        {
            var result = await KrGraphQLHelper.Ping("no data", noData.DomainName);
            Assert.Equal(PingResult.PingStatus.Error, result.Status);
            Assert.Equal("访问受限", result.PostResult.ErrorMessage);
        }

        // A 503 is a Warning, and its status code is kept on the result.
        using (var unavailable = new OneAnswerServer(503, "{}"))
        {
            var result = await KrGraphQLHelper.Ping("unavailable", unavailable.DomainName);
            Assert.Equal(PingResult.PingStatus.Warning, result.Status);
            Assert.Equal(HttpStatusCode.ServiceUnavailable, result.StatusCode);
        }

        // Nothing listens on port 1, so the post throws and the result keeps the
        // HttpRequestException.
        var nothing = await KrGraphQLHelper.Ping("nothing", "127.0.0.1:1");
        Assert.Equal(PingResult.PingStatus.Error, nothing.Status);
        Assert.IsType<HttpRequestException>(nothing.Exception);
    }

    /// <summary>
    /// Builds a result that got a response with the given status, success flag, elapsed time and
    /// start time.
    /// </summary>
    private static PingResult Answered(HttpStatusCode statusCode, bool success, long elapsed, long start = 0) => new()
    {
        Success = success,
        ElapsedTime = elapsed,
        StartTime = start,
        PostResult = new HttpPostResult { Complete = true, ResponseMessage = new HttpResponseMessage(statusCode) },
    };

    [Fact]
    public void PingResultStatusSpeedAndOrder()
    {
        // With no PostResult, the result is an Error even though it has an elapsed time.
        var none = new PingResult { ElapsedTime = 5 };
        // A 200 answer still counts as an Error when Success is false.
        var ok = Answered(HttpStatusCode.OK, false, 5);
        var warning = Answered(HttpStatusCode.BadGateway, false, 5, DateTime.Now.Ticks);
        // Speed bounds are inclusive: SPEED_FAST is Fast, SPEED_FAST + 1 and SPEED_NORMAL are
        // Normal, and SPEED_NORMAL + 1 is Slow.
        var fast = Answered(HttpStatusCode.OK, true, PingResult.SPEED_FAST);
        var normal = Answered(HttpStatusCode.OK, true, PingResult.SPEED_FAST + 1);
        var normalEdge = Answered(HttpStatusCode.OK, true, PingResult.SPEED_NORMAL);
        var slow = Answered(HttpStatusCode.OK, true, PingResult.SPEED_NORMAL + 1);

        Assert.Equal(PingResult.PingStatus.Error, none.Status);
        Assert.Equal(PingResult.PingStatus.Error, ok.Status);
        Assert.Equal(PingResult.PingStatus.Warning, warning.Status);
        Assert.Equal(PingResult.PingStatus.Normal, fast.Status);

        // Only a successful ping gets a speed.
        Assert.Equal(PingResult.PingSpeed.None, warning.Speed);
        Assert.Equal(PingResult.PingSpeed.Fast, fast.Speed);
        Assert.Equal(PingResult.PingSpeed.Normal, normal.Speed);
        Assert.Equal(PingResult.PingSpeed.Normal, normalEdge.Speed);
        Assert.Equal(PingResult.PingSpeed.Slow, slow.Speed);

        // Sorting by SortValue puts successful pings first by speed, then warnings, then errors.
        var sorted = new List<PingResult> { none, warning, slow, fast }.OrderBy(r => r.SortValue).ToList();
        Assert.Equal(new[] { fast, slow, warning, none }, sorted);
    }

    [Fact]
    public void CryptRoundTripsOnlyWithItsSecret()
    {
        var cipher = CryptHelper.EncryptString("first secret", "storage.example:8443");
        Assert.Equal("storage.example:8443", CryptHelper.DecryptString("first secret", cipher));

        // A wrong secret may throw or may yield other text; either way the plaintext must not come
        // back.
        string? wrong = null;
        try
        {
            wrong = CryptHelper.DecryptString("other secret", cipher);
        }
        catch (CryptographicException)
        {
        }
        Assert.NotEqual("storage.example:8443", wrong);

        // An index past the list gives an empty string, the value that ends LoadEntryFile's loop.
        Assert.Equal(string.Empty, AppVars.DecryptedDomainName(AppVars.StorageDomainList.Length));
    }

    [Fact]
    public void EntryFileHijackFlagFollowsTheTags()
    {
        var entryFile = JsonSerializer.Deserialize<EntryFile>(File.ReadAllText("krj.json"))!;
        var domains = entryFile.data.domain_list;
        // krj.json must list at least one domain of each kind.
        Assert.Contains(domains, d => d.IsHijack());
        Assert.Contains(domains, d => !d.IsHijack());
        foreach (var domain in domains)
        {
            // HijackOnOff shows 是 exactly when the tags hold anti-hijack, and 否 otherwise.
            Assert.Equal(domain.tag.Contains("anti-hijack") ? "是" : "否", domain.HijackOnOff);
        }

        var normal = domains.First(d => !d.IsHijack());
        var changed = new List<string?>();
        normal.PropertyChanged += (_, e) => changed.Add(e.PropertyName);
        // Setting tag must raise one notice, for HijackOnOff only.
        normal.tag = new[] { "anti-hijack" };
        Assert.Equal(new[] { nameof(normal.HijackOnOff) }, changed);
        Assert.Equal("是", normal.HijackOnOff);
    }

    [Fact]
    public async Task SetDNSRefusesBadArguments()
    {
        TestLog.Start();
        string output = null!, error = null!;
        const string refused = "SetDNS Error:invalid argument";
        // Counts earlier refusals in the shared log, so each wait sees only the new one.
        var before = TestLog.Occurrences(refused);

        Assert.False(OSHelper.SetDNS("eth0", "not-an-ip", ref output, ref error));
        await TestLog.WaitFor(refused, before + 1);
        // An interface name holding a quote is refused as well as an invalid address.
        Assert.False(OSHelper.SetDNS("eth\"0", "127.0.0.1", ref output, ref error));
        await TestLog.WaitFor(refused, before + 2);
        // Refused calls leave both ref outputs untouched.
        Assert.Null(output);
        Assert.Null(error);
    }

    [Fact]
    public void CopyFolderCopiesANestedTree()
    {
        var source = Directory.CreateTempSubdirectory().FullName;
        // The destination does not exist yet, so CopyFolder must create it and its subfolders.
        var dest = Path.Combine(Directory.CreateTempSubdirectory().FullName, "copy");
        Directory.CreateDirectory(Path.Combine(source, "a", "b"));
        File.WriteAllText(Path.Combine(source, "top.txt"), "top");
        File.WriteAllText(Path.Combine(source, "a", "b", "deep.txt"), "deep");

        OSHelper.CopyFolder(source, dest, false);

        Assert.Equal("top", File.ReadAllText(Path.Combine(dest, "top.txt")));
        Assert.Equal("deep", File.ReadAllText(Path.Combine(dest, "a", "b", "deep.txt")));
    }

    [Fact]
    public async Task LoggerKeepsItsFileForAnInvalidName()
    {
        TestLog.Start();
        // The name holds a '/' and so is no valid file name; the Logger keeps writing to the test
        // log, where the marker must appear.
        Logger.SetLogFileName("no/such/name.log");
        var marker = Guid.NewGuid().ToString("N");
        Logger.Info(marker);
        await TestLog.WaitFor(marker);
    }
}
