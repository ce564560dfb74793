// Stand-in for the Xamarinme.Configuration package, which NuGet does not serve here: adds an
// assembly's embedded appsettings JSON to a configuration, handing the parsing on to
// Microsoft.Extensions.Configuration.Json.
using System.Reflection;
using Microsoft.Extensions.Configuration;

namespace Xamarinme
{
    public class EmbeddedResourceConfigurationOptions
    {
        public Assembly Assembly { get; set; }
        public string Prefix { get; set; }
    }

    public static class EmbeddedResourceConfigurationExtensions
    {
        /// <summary>
        /// Adds the resource {Prefix}.appsettings.{environment}.json of the options' assembly.
        /// </summary>
        public static IConfigurationBuilder AddEmbeddedResource(this IConfigurationBuilder builder, EmbeddedResourceConfigurationOptions options, string environment)
        {
            return builder.AddJsonStream(options.Assembly.GetManifestResourceStream($"{options.Prefix}.appsettings.{environment}.json"));
        }
    }
}
