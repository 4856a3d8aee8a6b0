// Stand-in for the maker's platform (Cloud.Public): the settings of the service's config file.
// Here a setting is the environment variable of the same name (e.g. FileServerUrl).
using System;

namespace Cloud.Public
{
    /// <summary>
    /// Reads the service's settings.
    /// </summary>
    public static class ConfigHelper
    {
        /// <summary>The setting's value, or "" when it is not set.</summary>
        public static string GetValue(string key)
        {
            return Environment.GetEnvironmentVariable(key) ?? "";
        }
    }
}
