using System.Globalization;
using System.Resources;

namespace Refix.RepositoryBrowser.Properties
{
    /// <summary>
    /// The texts of the browser, from Resources.resx.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// The base name must match the embedded resources' name. Otherwise no text can be found,
        /// and every property below fails when read.
        /// </summary>
        private static readonly ResourceManager ResourceManager = new ResourceManager("Refix.RepositoryBrowser.Properties.Resources", typeof(Resources).Assembly);

        /// <summary>
        /// Each property looks its text up again on every read, so a change of CurrentUICulture
        /// takes effect on the next read.
        /// </summary>
        internal static string COMPONENT_COULD_NOT_BE_UPLOADED
        {
            // Falls back to the neutral resources when the culture has none. A key missing from
            // every resource set yields null.
            get { return ResourceManager.GetString("COMPONENT_COULD_NOT_BE_UPLOADED", CultureInfo.CurrentUICulture); }
        }

        internal static string COMPONENT_SUCCESSFULLY_UPLOADED
        {
            get { return ResourceManager.GetString("COMPONENT_SUCCESSFULLY_UPLOADED", CultureInfo.CurrentUICulture); }
        }

        internal static string ERROR_ENCOUNTERED
        {
            get { return ResourceManager.GetString("ERROR_ENCOUNTERED", CultureInfo.CurrentUICulture); }
        }

        internal static string FILTER_ALL_FILES
        {
            get { return ResourceManager.GetString("FILTER_ALL_FILES", CultureInfo.CurrentUICulture); }
        }

        internal static string FILTER_LIBRARIES_EXECUTABLES
        {
            get { return ResourceManager.GetString("FILTER_LIBRARIES_EXECUTABLES", CultureInfo.CurrentUICulture); }
        }

        internal static string REMOVE_CONFIRMATION_CAPTION
        {
            get { return ResourceManager.GetString("REMOVE_CONFIRMATION_CAPTION", CultureInfo.CurrentUICulture); }
        }

        internal static string REMOVE_FILE_CONFIRMATION_PROMPT
        {
            get { return ResourceManager.GetString("REMOVE_FILE_CONFIRMATION_PROMPT", CultureInfo.CurrentUICulture); }
        }

        internal static string REMOVE_VERSION_CONFIRMATION_PROMPT
        {
            get { return ResourceManager.GetString("REMOVE_VERSION_CONFIRMATION_PROMPT", CultureInfo.CurrentUICulture); }
        }

        internal static string UPLOAD_SUCCESSFUL
        {
            get { return ResourceManager.GetString("UPLOAD_SUCCESSFUL", CultureInfo.CurrentUICulture); }
        }

        internal static string UPLOAD_UNSUCCESSFUL
        {
            get { return ResourceManager.GetString("UPLOAD_UNSUCCESSFUL", CultureInfo.CurrentUICulture); }
        }
    }
}
