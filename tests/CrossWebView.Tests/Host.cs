using AndroidHost;
using Xamarin.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace CrossWebView.Tests;

/// <summary>
/// The stand-in Android host shared by all tests, its main loop running on a thread of its own.
/// </summary>
static class Host
{
    static readonly HostPlatform Platform = Start();

    static HostPlatform Start()
    {
        var platform = HostPlatform.Install();
        new Thread(platform.Run) { IsBackground = true }.Start();
        return platform;
    }

    public static Task<T> OnMain<T>(Func<T> function)
    {
        var result = new TaskCompletionSource<T>();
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

    public static async Task<byte[]> ReadAsync(ImageSource image)
    {
        var bytes = new MemoryStream();
        await (await ((StreamImageSource)image).Stream(CancellationToken.None)).CopyToAsync(bytes);
        return bytes.ToArray();
    }
}
