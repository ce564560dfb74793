// Stand-in for an Android device running the app: starts it on HostPlatform's main loop, prints
// what the screen would show, and hands each line of standard input to the page's script bridge
// as one JSON message, as the web view's script engine would.
using System.Diagnostics;
using AndroidHost;
using CrossWebView;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

var platform = HostPlatform.Install();
Trace.Listeners.Add(new ConsoleTraceListener());
platform.BeginInvokeOnMainThread(() =>
{
    var app = new App();
    var page = (MainPage)app.MainPage;
    var webView = page.FindByName<HybridWebView>("MainWebView");
    webView.PropertyChanged += (_, e) =>
    {
        if (e.PropertyName == WebView.SourceProperty.PropertyName)
        {
            Console.WriteLine($"load {((UrlWebViewSource)webView.Source).Url}");
        }
    };
    webView.EvaluateJavaScriptRequested += script =>
    {
        Console.WriteLine($"eval {script}");
        return Task.FromResult("");
    };
    page.FindByName<AbsoluteLayout>("MainLayout").ChildRemoved += (_, e) =>
    {
        if (e.Element is LaunchView)
        {
            Console.WriteLine("launch view closed");
        }
    };
    page.PropertyChanged += (_, e) =>
    {
        if (e.PropertyName == nameof(MainPage.LaunchImage))
        {
            ShowLaunchImage(page.LaunchImage);
        }
    };
    ShowLaunchImage(page.LaunchImage);
    MessagingCenter.Subscribe<Page, AlertArguments>(platform, Page.AlertSignalName, (_, alert) => Console.WriteLine($"alert: {alert.Title}: {alert.Message}"));
    HostPlatform.LoadApplication(app);
    new Thread(() =>
    {
        string? line;
        while ((line = Console.ReadLine()) != null)
        {
            var message = line;
            platform.BeginInvokeOnMainThread(() => webView.InvokeAction(message));
        }
    }) { IsBackground = true }.Start();
});
platform.Run();

async void ShowLaunchImage(ImageSource? image)
{
    if (image is StreamImageSource streamImage)
    {
        Console.WriteLine($"launch image {(await HostPlatform.ReadImageAsync(streamImage)).Length} bytes");
    }
}
