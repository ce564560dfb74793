/*
 * Checks LineHelper's host choice against local servers: a refusing port and a wrong ping answer
 * are skipped, the earliest healthy host in list order wins, and no healthy host gives null.
 */
using CrossWebView.Core;
using Xunit;

namespace CrossWebView.Tests;

public class LineHelperTests
{
    [Fact]
    public async Task PicksTheEarliestHealthyHostInListOrderOrNone()
    {
        using var noPong = new TestServer(_ => TestServer.Text("application/json", "{\"data\":{\"ping\":\"nope\"}}"));
        using var pong = new TestServer(_ => TestServer.Pong);
        // Slower, so that the earlier healthy host is the first to pass and cancels it.
        using var laterPong = new TestServer(_ =>
        {
            Thread.Sleep(2000);
            return TestServer.Pong;
        });
        var refusing = TestServer.Unused();

        // The 5 is the ping timeout in seconds, as App passes it.
        Assert.Equal(pong.Url, await new LineHelper(new[] { refusing, noPong.Url, pong.Url, laterPong.Url }, 5).PickHostAsync());
        Assert.Null(await new LineHelper(new[] { refusing, noPong.Url }, 5).PickHostAsync());
    }
}
