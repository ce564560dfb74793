/*
 * Builds App from its embedded settings and checks that MainPage gets the two configured hosts
 * and, as launch image, the bytes of the embedded local launch resource.
 */
using AndroidHost;
using CrossWebView.ProfileResources;
using Xunit;

namespace CrossWebView.Tests;

public class StartTests
{
    [Fact]
    public async Task AppOpensMainPageWithTheSettingsHostsAndTheLocalLaunchImage()
    {
        var page = await Host.OnMain(() => (MainPage)new App().MainPage);

        Assert.Equal(new[] { "http://127.0.0.1:5081/", "http://127.0.0.1:5082/" }, page.LineHelper.Hosts);
        var local = new MemoryStream();
        ResourceFilenameHelper.ResourceAssembly.GetManifestResourceStream("CrossWebView.ProfileResources.launch.mobile.jpg")!.CopyTo(local);
        Assert.Equal(local.ToArray(), await HostPlatform.ReadImageAsync(page.LaunchImage));
    }
}
