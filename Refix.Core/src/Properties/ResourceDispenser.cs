/*
 * Looks up texts by key in the assembly's embedded Resources, for the current UI culture. An
 * unknown key gives null, which is how ResourceManager reports it.
 */
using System.Globalization;
using System.Resources;

namespace Refix.Core.Properties
{
    /// <summary>
    /// The texts of Refix.Core, from Resources.resx.
    /// </summary>
    public static class ResourceDispenser
    {
        private static readonly ResourceManager ResourceManager = new ResourceManager("Refix.Core.Properties.Resources", typeof(ResourceDispenser).Assembly);

        public static string GetString(string key)
        {
            return ResourceManager.GetString(key, CultureInfo.CurrentUICulture);
        }
    }
}
