/*
 * Registers settings embedded in the CrossWebView.ProfileResources assembly as a configuration
 * source and returns the builder, so calls can be chained.
 */
using System.Reflection;
using Microsoft.Extensions.Configuration;
using Xamarinme;

namespace CrossWebView.ProfileResources
{
    public static class AppConfigurationExtension
    {
        public static IConfigurationBuilder AddEmbeddedAppSettings(this IConfigurationBuilder builder)
        {
            // Assembly.Load throws if no assembly with this name can be found.
            var configOptions = new EmbeddedResourceConfigurationOptions
            {
                Assembly = Assembly.Load("CrossWebView.ProfileResources"),
                Prefix = "CrossWebView.ProfileResources"
            };

            // The environment name is fixed to Production rather than chosen at run time.
            return builder.AddEmbeddedResource(configOptions, "Production");
        }
    }
}
