/*
 * Sends error messages to trace and to a remote log endpoint as JSON posts, building each body
 * from the stored project name and the device info provider.
 */
using System.Diagnostics;
using CrossWebView.Core.Extensions;
using CrossWebView.Core.LogFormat;
using RestSharp;

namespace CrossWebView.Core;

public class LogHelper
{
    private readonly string _logUrl;
    private readonly string _logProject;
    private readonly IAppAndDeviceInfoProvider _provider;
    public LogHelper(string url, string project, IAppAndDeviceInfoProvider provider)
    {
        _logUrl = url;
        _logProject = project;
        _provider = provider;
    }

    /// <summary>
    /// Writes to trace, then posts the error report without awaiting it, so the caller never waits
    /// and send failures go unobserved.
    /// </summary>
    public void Log(string message)
    {
        Trace.WriteLine(message);
        var req = new RestRequest(string.Empty, Method.Post)
        {
            RequestFormat = DataFormat.Json,
        };
        var content = new LogContent(_provider, message);
        // The tag joins the project and the provider's Client with a hyphen, so "shop" and
        // "android" give "shop-android".
        var body = new LogBody
        {
            projectName = _logProject,
            tag = _logProject + "-" + _provider.Client,
            level = "error",
            msg = content.ToJson()
        };
        req.AddBody(body);
        // Each call gets its own client; the continuation disposes it once the request finishes,
        // whether it succeeded or faulted.
        var client = new RestClient(_logUrl);
        client.ExecuteAsync(req).ContinueWith(_ => client.Dispose());
    }
}
