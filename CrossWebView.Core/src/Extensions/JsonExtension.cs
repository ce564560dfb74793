/*
 * Adds ToJson to any value, serializing it with System.Text.Json defaults.
 */
using System.Text.Json;

namespace CrossWebView.Core.Extensions;

public static class JsonExtension
{
    public static string ToJson<T>(this T target)
    {
        return JsonSerializer.Serialize(target);
    }
}
