/*
 * Gives typed access to this assembly's resource strings through one ResourceManager, created on
 * first use.
 */
using System.Globalization;
using System.Resources;

namespace PosAggregatorSetup.Properties
{
    /// <summary>
    /// The strings of Resources.resx.
    /// </summary>
    internal static class Resources
    {
        private static ResourceManager _resourceManager;

        private static ResourceManager ResourceManager
        {
            get
            {
                if (_resourceManager == null)
                {
                    // The base name is the namespace-qualified name of the resources embedded in
                    // this assembly.
                    _resourceManager = new ResourceManager("PosAggregatorSetup.Properties.Resources", typeof(Resources).Assembly);
                }
                return _resourceManager;
            }
        }

        internal static string TimeoutMustBeGreaterThan0
        {
            // Looked up for CurrentUICulture, falling back to the neutral resources; the result is
            // null if the name is missing.
            get { return ResourceManager.GetString("TimeoutMustBeGreaterThan0", CultureInfo.CurrentUICulture); }
        }
    }
}
