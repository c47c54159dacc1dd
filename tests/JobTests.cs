/*
 * Runs each of the launcher's jobs against the local HTTPS server whose host the storage setting
 * names. The jobs are loading the entry file with fallback past a dead domain, pinging every
 * listed domain, checking hosts, posting ping reports and writing log lines. The tests share
 * MainLogic.Instance, the settings and the Logger, so the first test puts the storage setting back
 * in its finally block for the tests after it.
 */
using System.Collections.Concurrent;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Nodes;
using AlriRia;
using Xunit;

namespace AlriRia.Tests;

/// <summary>
/// One test a job, against the stand-in in stubs/ that tests/run.sh starts and the settings
/// point at.
/// </summary>
public class JobTests
{
    /// <summary>
    /// Read once when the class is first used, before any test changes the setting, so it keeps the
    /// server's host for restoring later.
    /// </summary>
    private static readonly string StubDomain = Environment.GetEnvironmentVariable(MainLogic.StorageDomainsSetting)!;

    /// <summary>
    /// A storage domain where nothing listens.
    /// </summary>
    private const string DeadDomain = "127.0.0.1:1";

    [Fact]
    public async Task LoadsTheEntryFileAndListsEveryDomainByItsPing()
    {
        var logic = MainLogic.Instance;
        var results = new ConcurrentDictionary<string, PingResult>();
        var allArrived = new TaskCompletionSource();
        // Results are keyed by domain name, so the wait only ends if the entry file lists each
        // domain name once.
        PingTask.OnPingFinish onFinish = result =>
        {
            results[result.DomainName] = result;
            if (results.Count == logic.EntryFile.data.domain_list.Length) allArrived.TrySetResult();
        };
        try
        {
            // The dead domain comes first, so a true result shows the load failed at index 0 and
            // went on to the server at index 1.
            Environment.SetEnvironmentVariable(MainLogic.StorageDomainsSetting, $"{DeadDomain},{StubDomain}");
            Assert.True(await logic.LoadEntryFile());
            // The same krj.json is read from the test folder; the load must have stored its
            // version in AppVars.DataVersion.
            var expected = JsonSerializer.Deserialize<EntryFile>(File.ReadAllText("krj.json"))!;
            Assert.Equal(expected.data.version, AppVars.DataVersion);

            logic.OnPingDomainFinishEventHandler += onFinish;
            logic.StartPing();
            // Throws a TimeoutException if some listed domain has not reported within 30 seconds.
            await allArrived.Task.WaitAsync(TimeSpan.FromSeconds(30));
            foreach (var domainItem in logic.EntryFile.data.domain_list)
            {
                var result = results[domainItem.domain_name];
                // The result must carry the very item it came from, not a copy.
                Assert.Same(domainItem, result.DomainItem);
                if (domainItem.domain_name == DeadDomain)
                {
                    Assert.Equal(PingResult.PingStatus.Error, result.Status);
                }
                else
                {
                    Assert.Equal(PingResult.PingStatus.Normal, result.Status);
                    // A Normal result sorts by its measured time.
                    Assert.Equal(result.ElapsedTime, result.SortValue);
                }
            }

            // With one entry, index 0 fails and index 1 is past the list, so StorageDomainName
            // returns an empty string and the load gives up.
            Environment.SetEnvironmentVariable(MainLogic.StorageDomainsSetting, DeadDomain);
            Assert.False(await logic.LoadEntryFile());
        }
        finally
        {
            logic.OnPingDomainFinishEventHandler -= onFinish;
            Environment.SetEnvironmentVariable(MainLogic.StorageDomainsSetting, StubDomain);
        }
    }

    [Fact]
    public async Task ChecksADomainAgainstTheEntryFile()
    {
        // Uses the storage setting restored by the previous test's finally block.
        Assert.True(await MainLogic.Instance.LoadEntryFile());
        var data = MainLogic.Instance.EntryFile.data;

        // Assumes the entry file has at least one check_list entry and one domain.
        Assert.True(MainLogic.Instance.IsDomainNameValid(data.check_list[0]));
        Assert.True(MainLogic.Instance.IsDomainNameValid(data.domain_list[0].domain_name));
        Assert.False(MainLogic.Instance.IsDomainNameValid("unknown.example"));
    }

    [Fact]
    public async Task ReportsEachPingOutcome()
    {
        // A fresh tag per run, so reports kept by the server from earlier runs can't match.
        var domain = Guid.NewGuid().ToString("N");
        // Both reports are sent in the background, so the test polls for them.
        ReportAgent.PingSuccess($"{domain}.success", 42);
        ReportAgent.PingError($"{domain}.error", 503, "ServiceUnavailable");

        using var client = new HttpClient();
        var reportUrl = Environment.GetEnvironmentVariable(ReportAgent.ReportUrlSetting)!;
        JsonNode? success = null, error = null;
        // Polls at most 100 times at 50 ms each, about 5 seconds.
        for (var i = 0; i < 100 && (success == null || error == null); i++)
        {
            await Task.Delay(50);
            var reports = (await client.GetFromJsonAsync<JsonArray>(reportUrl))!;
            success = reports.FirstOrDefault(r => (string?)r!["domain"] == $"{domain}.success");
            error = reports.FirstOrDefault(r => (string?)r!["domain"] == $"{domain}.error");
        }

        Assert.Equal(42, (long)success!["elapsed"]!);
        Assert.Equal(503, (int)error!["status_code"]!);
        Assert.Equal("ServiceUnavailable", (string?)error["status_name"]);
    }

    [Fact]
    public async Task WritesLogLinesToTheFile()
    {
        var marker = Guid.NewGuid().ToString("N");
        // Makes sure the Logger writes to the test log file.
        TestLog.Start();
        Logger.Info("info {0}", marker);
        Logger.Notice("notice {0}", marker);
        Logger.Warn("warn {0}", marker);
        Logger.Error("error {0}", marker);

        // Each line is expected in the form [tag]message.
        await TestLog.WaitFor($"[{Logger.TAG_INFO}]info {marker}");
        await TestLog.WaitFor($"[{Logger.TAG_NOTICE}]notice {marker}");
        await TestLog.WaitFor($"[{Logger.TAG_WARN}]warn {marker}");
        await TestLog.WaitFor($"[{Logger.TAG_ERROR}]error {marker}");

        // A log file that cannot be written for a while does not stop the writer.
        using (new FileStream(TestLog.FileName, FileMode.Open, FileAccess.Read, FileShare.None))
        {
            // Written while the file is held open exclusively, so the writer can't append to it
            // for the next 200 ms.
            Logger.Info("while locked {0}", marker);
            await Task.Delay(200);
        }
        // Only this line's arrival is checked; whether the locked-out line is written is not.
        Logger.Info("after the lock {0}", marker);
        await TestLog.WaitFor($"[{Logger.TAG_INFO}]after the lock {marker}");
    }
}
