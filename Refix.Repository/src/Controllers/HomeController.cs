/*
 * Renders two views of the local repository folder. Summary lists every component with its version
 * count and revisions. Index browses one folder level, using "~" as the separator in its path
 * parameter. That path becomes a file path with "/" and a dotted component name with ".".
 * Subfolders whose names match the component's version numbers are shown as downloadable versions
 * instead of folders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Web;
using System.Web.Mvc;
using Refix.Core;
using System.Configuration;
using Refix.Repository.ViewModels;
using Refix.Repository.Models;

namespace Refix.Repository.Controllers
{
    [HandleError]
    public class HomeController : Controller
    {
        #region Methods

        [AcceptVerbs(HttpVerbs.Get | HttpVerbs.Head)]
        public ActionResult Summary()
        {
            RepositoryModel model = new RepositoryModel();
            List<SummaryEntry> entries = model.GetSummary();

            return View(entries);
        }

        [AcceptVerbs(HttpVerbs.Get | HttpVerbs.Head)]
        public ActionResult Index(string path)
        {
            string basePath = Refix.Core.Configuration.LocalRepository;
            if (!string.IsNullOrEmpty(path))
            {
                // The folder shown is kept inside the repository.
                string root = Path.GetFullPath(basePath).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                // Example: path "Foo~Bar" resolves to the Foo/Bar folder under root. A path that
                // resolves outside root fails the prefix test below.
                basePath = Path.GetFullPath(Path.Combine(root, path.Replace("~", "/")));
                // A separator is appended before comparing so that a path resolving to the root
                // itself still matches root, which already ends with one.
                if (!(basePath + Path.DirectorySeparatorChar).StartsWith(root, StringComparison.Ordinal))
                {
                    throw new HttpException(404, "Not found");
                }
            }
            // Upload links are offered only when both a remote repository and an upload email are
            // configured.
            bool uploadEnabled =
                !string.IsNullOrEmpty(Refix.Core.Configuration.RemoteRepository) &&
                    !string.IsNullOrEmpty(ConfigurationManager.AppSettings["Refix.Upload.Email"]);

            DirectoryInfo info = new DirectoryInfo(basePath);
            string componentName = (path ?? "").Replace("~", ".");
            // Example: path "Foo~Bar" is looked up as component "Foo.Bar". If no component is
            // found, versionNumbers stays empty and every subfolder is listed as a folder.
            Core.Repository.Component component = new Core.Repository.LocalRepository().GetComponent(componentName, false);
            string[] versionNumbers = component == null ? new string[] { } : component.Versions.ConvertAll(v => v.Number).ToArray();
            List<BrowseEntry> directories = new List<DirectoryInfo>(info.GetDirectories().Where(d => !versionNumbers.Contains(d.Name))).ConvertAll(d => new BrowseEntry
            {
                Icon = "folder",
                Label = d.Name,
                Url = Url.Action("Index", "Home", new { path = CombinePath(path, d.Name) })
            });
            if (!string.IsNullOrEmpty(path))
            {
                // The ".." entry goes first and points at the parent by dropping the last "~"
                // segment. A single-segment path such as "Foo" goes back to the empty root path.
                directories.Insert(0, new BrowseEntry
                {
                    Icon = "folder",
                    Label = "..",
                    Url = Url.Action("Index", "Home", new { path = (path.Contains("~") ? path.Substring(0, path.LastIndexOf("~")) : "") }),
                });
            }
            List<BrowseEntry> files = new List<DirectoryInfo>(info.GetDirectories().Where(d => versionNumbers.Contains(d.Name))).ConvertAll(d => new BrowseEntry
            {
                Icon = "component",
                Label = d.Name,
                Url = Url.Action("Get", "Component", new { component = componentName, version = d.Name }),
                UploadUrl = Url.Action("Upload", "Component", new { component = componentName, version = d.Name }),
                CanUpload = uploadEnabled,
            });

            // BrowseEntry keeps default reference equality, so Union removes none of these new
            // entries. Folders are listed before versions.
            return View(directories.Union(files));
        }

        /// <summary>
        /// Example: CombinePath(null, "Foo") gives "Foo", and CombinePath("Foo", "Bar") gives
        /// "Foo~Bar".
        /// </summary>
        private static string CombinePath(string path, string name)
        {
            if (string.IsNullOrEmpty(path))
            {
                return name;
            }
            return string.Format("{0}~{1}", path, name);
        }

        #endregion Methods
    }
}
