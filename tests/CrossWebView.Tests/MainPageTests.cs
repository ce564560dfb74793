/*
 * Opens MainPage on the shared host against local servers and checks loading, alerting and
 * logging, bridge replies, the launch view and the launch image. Waits are bounded by
 * Host.Timeout, and page state is read only on the main thread through Host.OnMain.
 */
using System.Text.Json;
using AndroidHost;
using CrossWebView.Core;
using CrossWebView.Core.Configuration;
using Xamarin.Forms;
using Xunit;

namespace CrossWebView.Tests;

public class MainPageTests
{
    [Fact]
    public async Task LoadsTheHealthyHost()
    {
        using var site = new TestServer(_ => TestServer.Pong);

        // The log URL refuses. Source is polled because it is expected to change only after the
        // host check.
        var opened = await Host.OpenAsync(new LaunchOption(), TestServer.Unused(), site.Url);

        Assert.True(await Host.Until(() => (opened.WebView.Source as UrlWebViewSource)?.Url == site.Url));
    }

    [Fact]
    public async Task WithoutAHealthyHostAlertsStopsTheIndicatorAndLogsTheHostsWithTheDevice()
    {
        using var log = new TestServer(_ => TestServer.Text("text/plain", "ok"));
        var refusing = TestServer.Unused();

        // log.Url ends with a slash, so posts reach /log, and the only host refuses.
        var opened = await Host.OpenAsync(new LaunchOption { MinDisplaySeconds = 5 }, log.Url + "log", refusing);

        Assert.True(opened.Alerts.TryTake(out var alert, Host.Timeout));
        Assert.Equal(("Oops", "找不到可用的线路，请联系平台客服"), (alert!.Title, alert.Message));
        // IsIndicatorRunning defaults to true, so false shows the page stopped it.
        Assert.False(await Host.OnMain(() => opened.LaunchView.IsIndicatorRunning));
        Assert.True(log.Requests.TryTake(out var request, Host.Timeout));
        Assert.Equal("/log", request.Path);
        var body = JsonDocument.Parse(request.Body).RootElement;
        Assert.Equal(("cwv", "cwv-app", "error"), (body.GetProperty("projectName").GetString(), body.GetProperty("tag").GetString(), body.GetProperty("level").GetString()));
        // The body's msg is itself JSON text, parsed a second time, and must name the refusing
        // host and each provider property except Client.
        var msg = JsonDocument.Parse(body.GetProperty("msg").GetString()!).RootElement;
        Assert.Contains(refusing, msg.GetProperty("Msg").GetString());
        var provider = DependencyService.Get<IAppAndDeviceInfoProvider>();
        foreach (var property in typeof(IAppAndDeviceInfoProvider).GetProperties().Where(p => p.Name != nameof(provider.Client)))
        {
            Assert.Equal(property.GetValue(provider), msg.GetProperty(property.Name).GetString());
        }
    }

    [Fact]
    public async Task BridgeStoresValuesAcrossRestartsAndIgnoresEmptyAndUnknownMessages()
    {
        var opened = await Host.OpenAsync(new LaunchOption(), TestServer.Unused());
        // Fresh GUID keys, because stored properties go to a file that outlives each test.
        var key = Guid.NewGuid().ToString();
        var unset = Guid.NewGuid().ToString();

        // These two must draw no reply: NextReply takes scripts in order, so the first one must
        // already answer StorageGet.
        await opened.Send("null");
        await opened.Send("{\"method\":\"Unknown\"}");
        await opened.Send($"{{\"method\":\"StorageSet\",\"data\":{{\"key\":\"{key}\",\"value\":\"Ann\"}}}}");
        await opened.Send($"{{\"method\":\"StorageGet\",\"data\":{{\"key\":\"{key}\"}}}}");
        await opened.Send($"{{\"method\":\"StorageGet\",\"data\":{{\"key\":\"{unset}\"}}}}");

        var stored = opened.NextReply("StorageGet");
        Assert.Equal((key, "Ann"), (stored.GetProperty("key").GetString(), stored.GetProperty("value").GetString()));
        var missing = opened.NextReply("StorageGet");
        // An unset key is answered with a JSON null value.
        Assert.Equal((unset, JsonValueKind.Null), (missing.GetProperty("key").GetString(), missing.GetProperty("value").ValueKind));

        // A page on a new Application must read what the first stored.
        var restarted = await Host.OpenAsync(new LaunchOption(), TestServer.Unused());
        await restarted.Send($"{{\"method\":\"StorageGet\",\"data\":{{\"key\":\"{key}\"}}}}");

        Assert.Equal("Ann", restarted.NextReply("StorageGet").GetProperty("value").GetString());
    }

    [Fact]
    public async Task LaunchViewClosesWhenAskedOnlyAfterTheMinimumTimeAndNotAtAllWhenDisabled()
    {
        var opened = await Host.OpenAsync(new LaunchOption { MinDisplaySeconds = 3 }, TestServer.Unused());

        await opened.Send("{\"method\":\"CloseLaunchView\"}");

        // Ready is answered at once with null data, yet the launch view stays until the three
        // seconds pass.
        Assert.Equal(JsonValueKind.Null, opened.NextReply("Ready").ValueKind);
        Assert.True(await Host.OnMain(() => opened.ShowsLaunchView));
        Assert.True(await Host.Until(() => !opened.ShowsLaunchView));

        var disabled = await Host.OpenAsync(new LaunchOption(), TestServer.Unused());

        // A default LaunchOption shows no launch view and sets no image.
        Assert.True(await Host.OnMain(() => !disabled.ShowsLaunchView && disabled.Page.LaunchImage == null));
    }

    [Fact]
    public async Task RemoteLaunchImageReplacesTheLocalOneUnlessTheHostAnswersHtml()
    {
        var image = new byte[] { 0xFF, 0xD8, 1, 2, 3, 0xFF, 0xD9 };
        // Both sites pass the ping; only site serves image/jpeg.
        using var site = new TestServer(path => path == "/graphql" ? TestServer.Pong : ("image/jpeg", image));
        using var htmlSite = new TestServer(path => path == "/graphql" ? TestServer.Pong : TestServer.Text("text/html", "<html></html>"));
        var launch = new LaunchOption { MinDisplaySeconds = 5, RemoteImage = "launch.jpg" };

        var opened = await Host.OpenAsync(launch, TestServer.Unused(), site.Url);
        // Kept to detect the remote image by a change of reference.
        var local = opened.Page.LaunchImage;
        var htmlOpened = await Host.OpenAsync(launch, TestServer.Unused(), htmlSite.Url);
        var htmlLocal = htmlOpened.Page.LaunchImage;

        Assert.True(await Host.Until(() => opened.Page.LaunchImage != local));
        Assert.Equal(image, await HostPlatform.ReadImageAsync(opened.Page.LaunchImage));
        // The HTML site was asked for the image, so the kept local image follows from its answer,
        // and the wait gives a late swap time to show.
        Assert.True(htmlSite.Received("/launch.jpg"));
        await Task.Delay(1000);
        Assert.Same(htmlLocal, await Host.OnMain(() => htmlOpened.Page.LaunchImage));
    }
}
