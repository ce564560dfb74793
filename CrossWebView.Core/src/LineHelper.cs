/*
 * Picks a reachable server by posting a GraphQL ping to each host's graphql path at the same time.
 * A host counts as healthy only when it answers 200 with a body containing "pong". One shared
 * token limits every probe to the configured timeout and is cancelled once any host passes. The
 * first healthy host in list order is returned, or null if no host passes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using RestSharp;

namespace CrossWebView.Core;

public class LineHelper
{
    public IEnumerable<string> Hosts { get; }
    private readonly int _pingPongTestingTimeoutSeconds;
    public LineHelper(IEnumerable<string> hosts, int pingPongTestingTimeoutSeconds)
    {
        _pingPongTestingTimeoutSeconds = pingPongTestingTimeoutSeconds;
        // A null host list becomes empty, so PickHostAsync returns null without probing.
        Hosts = hosts?? Enumerable.Empty<string>();
        
    }
    public async Task<string?> PickHostAsync()
    {
        var cts = new CancellationTokenSource();
        var timeout = TimeSpan.FromSeconds(_pingPongTestingTimeoutSeconds);
        // The token fires after the timeout, for example 5 seconds.
        cts.CancelAfter(timeout);
        var hosts = await Task.WhenAll(Hosts.AsParallel().AsOrdered().Select(async host =>
        {
            var timer = new Stopwatch();
            timer.Start();

            // MaxTimeout is in milliseconds, so 5 seconds becomes 5000.
            using var client = new RestClient(new RestClientOptions(host)
            {
                MaxTimeout = _pingPongTestingTimeoutSeconds * 1000,
                FollowRedirects = false,
                ThrowOnAnyError = false
            });
            
            var req = new RestRequest("graphql", Method.Post)
            {
                RequestFormat = DataFormat.Json,
            };
            req.AddBody(new GraphRequest()
            {
                query = "{\n ping \n}"
            });
            RestResponse? result = null;
            try
            {
                // If the delay wins the race, result is null; a cancelled token throws, and the
                // catch leaves result null.
                result = await TaskWithTimeout(client.ExecuteAsync(req, cts.Token), timeout, cts.Token);
            }
            catch (Exception)
            {
                // ignored
            }

            string? healthyHost = null;
            // Healthy only with status 200 and a body containing "pong"; errors and timeouts leave
            // healthyHost null.
            if (result is {StatusCode: HttpStatusCode.OK, Content: { }} && result.Content.Contains("pong"))
            {
                healthyHost = host;
                // Cancelling signals the probes still running to stop, so they may end without a
                // result.
                cts.Cancel();
            }

            timer.Stop();
            Trace.WriteLine($"check host: {host} - {result?.StatusCode} - {timer.Elapsed}");
            return healthyHost;
        }));
        // WhenAll keeps input order, so when several hosts pass, the one listed first wins.
        return hosts.FirstOrDefault(x => !string.IsNullOrEmpty(x));
    }
    static async Task<T?> DelayedResultTask<T>(TimeSpan delay, CancellationToken cancellationToken)
    {
        await Task.Delay(delay, cancellationToken);

        return default(T);
    }
 
    private static async Task<T?> TaskWithTimeout<T>(Task<T> task, TimeSpan timeout,
        CancellationToken cancellationToken)
    {
        // The outer await yields whichever task finished first; the inner await returns its value
        // or rethrows.
        return await await Task.WhenAny(new[]
        {
            task, DelayedResultTask<T>(timeout, cancellationToken)
        });
    }

}
