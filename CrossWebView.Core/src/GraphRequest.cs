/*
 * Request body for a GraphQL call: the query text, operation name and variables.
 */
namespace CrossWebView.Core;

public class GraphRequest
{
    public string? query { get; set; }
    public object? operationName;

    public object? variables { get; set; }
}
