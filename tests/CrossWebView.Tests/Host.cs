using System.Collections.Concurrent;
using System.Text.Json;
using AndroidHost;
using CrossWebView.Core;
using CrossWebView.Core.Configuration;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace CrossWebView.Tests;

/// <summary>
/// The stand-in Android host shared by all tests, its main loop running on a thread of its own.
/// </summary>
static class Host
{
    public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);
    static readonly HostPlatform Platform = Start();

    static HostPlatform Start()
    {
        var platform = HostPlatform.Install();
        new Thread(platform.Run) { IsBackground = true }.Start();
        return platform;
    }

    public static Task<T> OnMain<T>(Func<T> function)
    {
        var result = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        Platform.BeginInvokeOnMainThread(() =>
        {
            try
            {
                result.SetResult(function());
            }
            catch (Exception e)
            {
                result.SetException(e);
            }
        });
        return result.Task;
    }

    public static async Task<bool> Until(Func<bool> condition)
    {
        for (var end = DateTime.UtcNow + Timeout; DateTime.UtcNow < end; await Task.Delay(50))
        {
            if (await OnMain(condition))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Opens MainPage as App does, with the line and log helpers registered for these hosts and
    /// this log server, and records the scripts it evaluates and the alerts it shows.
    /// </summary>
    public static Task<Opened> OpenAsync(LaunchOption launch, string logUrl, params string[] hosts) => OnMain(() =>
    {
        DependencyService.RegisterSingleton(new LineHelper(hosts, 3));
        DependencyService.RegisterSingleton(new LogHelper(logUrl, "cwv", DependencyService.Get<IAppAndDeviceInfoProvider>()));
        var app = new Application { MainPage = new MainPage(launch) };
        var opened = new Opened((MainPage)app.MainPage);
        opened.WebView.EvaluateJavaScriptRequested += script =>
        {
            opened.Scripts.Add(script);
            return Task.FromResult("");
        };
        MessagingCenter.Subscribe<Page, AlertArguments>(opened, Page.AlertSignalName, (page, alert) =>
        {
            if (page == opened.Page)
            {
                opened.Alerts.Add(alert);
            }
        });
        HostPlatform.LoadApplication(app);
        return opened;
    });
}

/// <summary>
/// A MainPage opened by the tests, with what it has evaluated and shown.
/// </summary>
class Opened
{
    public MainPage Page { get; }
    public HybridWebView WebView => Page.FindByName<HybridWebView>("MainWebView");
    public AbsoluteLayout Layout => Page.FindByName<AbsoluteLayout>("MainLayout");
    public LaunchView LaunchView => Page.FindByName<LaunchView>("LaunchView");
    public BlockingCollection<string> Scripts { get; } = new();
    public BlockingCollection<AlertArguments> Alerts { get; } = new();

    public Opened(MainPage page) => Page = page;

    public bool ShowsLaunchView => Layout.Children.Contains(LaunchView);

    public Task Send(string message) => Host.OnMain(() =>
    {
        WebView.InvokeAction(message);
        return true;
    });

    /// <summary>
    /// The next script evaluated must call back with this method; returns the data it carries.
    /// </summary>
    public JsonElement NextReply(string method)
    {
        Assert.True(Scripts.TryTake(out var script, Host.Timeout));
        var prefix = $"invokeCallback('{method}', ";
        Assert.StartsWith(prefix, script);
        return JsonDocument.Parse(JsonSerializer.Deserialize<string>(script[prefix.Length..^1])!).RootElement;
    }
}
