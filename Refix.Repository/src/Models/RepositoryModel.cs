/*
 * Wraps the local repository and an upload folder for the controllers. Reads of the summary,
 * revisions and version zips go to LocalRepository. A PUT upload is first written to the upload
 * folder as a zip named by a random GUID. In Direct mode it is merged at once; otherwise it is
 * kept beside a .txt holding the component name, version and email. That GUID is the identifier
 * the moderation calls use to find the pair of files.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Refix.Repository.ViewModels;
using Refix.Core.Repository;
using System.IO;
using Refix.Core;
using System.Configuration;

namespace Refix.Repository.Models
{
    public class RepositoryModel
    {
        #region Methods

        public List<SummaryEntry> GetSummary()
        {
            List<SummaryEntry> entries = new List<SummaryEntry>();

            DirectoryInfo info = new DirectoryInfo(Refix.Core.Configuration.LocalRepository);
            // Component names are taken relative to the "root" subfolder, while the walk starts at
            // the repository folder itself.
            string rootPath = Path.Combine(Refix.Core.Configuration.LocalRepository, "root");

            RecurseDirectory(info, rootPath, entries);

            return entries;
        }

        private void RecurseDirectory(DirectoryInfo directoryInfo, string root, List<SummaryEntry> results)
        {
            foreach (DirectoryInfo info in directoryInfo.GetDirectories())
            {
                // A folder holding versions.xml counts as a component. The recursion below still
                // descends into it, so nested components are found too.
                if (info.GetFiles("versions.xml").Count() != 0)
                {
                    // Replacing backslashes with dots turns a relative path such as Foo\Bar into
                    // the component name "Foo.Bar".
                    string component = PathUtilities.MakeRelativePath(root, info.FullName).Replace("\\", ".");
                    Component repoComponent = _localRepository.GetComponent(component);
                    if (repoComponent != null)
                    {
                        // MaximumVersion sorts with VersionNumberComparer rather than as plain
                        // text, and Last needs at least one version.
                        results.Add(new SummaryEntry
                        {
                            Component = component,
                            VersionCount = repoComponent.Versions.Count,
                            MaximumVersion = repoComponent.Versions.OrderBy(v => v.Number, _versionNumberComparer).Last().Number,
                            LocalRevision = repoComponent.LocalRevision,
                            RemoteRevision = repoComponent.RemoteRevision,
                        });
                    }
                }

                RecurseDirectory(info, root, results);
            }
        }

        private readonly VersionNumberComparer _versionNumberComparer = new VersionNumberComparer();

        private readonly LocalRepository _localRepository = new LocalRepository();

        public int GetRevision(string assemblyName)
        {
            return _localRepository.GetComponentLocalRevision(assemblyName);
        }

        public byte[] GetZipFile(string component, string version)
        {
            return _localRepository.GetComponentVersionZipFile(component, version);
        }

        /// <summary>
        /// Each *.zip must be named by a GUID and have a matching .txt whose first three lines are
        /// the component name, version and uploader email. A name that is not a GUID makes the Guid
        /// constructor throw.
        /// </summary>
        public IEnumerable<PendingUpload> GetPendingUploads()
        {
            string uploadFolder = GetUploadFolder();
            DirectoryInfo directoryInfo = new DirectoryInfo(uploadFolder);
            List<PendingUpload> result = new List<PendingUpload>();
            foreach (FileInfo info in directoryInfo.GetFiles("*.zip"))
            {
                var item = new PendingUpload();
                item.Identifier = new Guid(Path.GetFileNameWithoutExtension(info.Name));

                using (StreamReader reader = File.OpenText(Path.ChangeExtension(info.FullName, "txt")))
                {
                    item.ComponentName = reader.ReadLine();
                    item.Version = reader.ReadLine();
                    item.Uploader = reader.ReadLine();
                }

                result.Add(item);
            }
            return result;
        }

        public byte[] GetUploadedZipData(Guid identifier)
        {
            string uploadFolder = GetUploadFolder();
            // The "N" format gives 32 hex digits without hyphens, the same form ProcessZipData
            // uses when it names the files.
            string identifierString = identifier.ToString("N");
            string filename = Path.Combine(uploadFolder, identifierString + ".zip");
            return File.ReadAllBytes(filename);
        }

        public void DeleteUploadedFiles(Guid identifier)
        {
            string uploadFolder = GetUploadFolder();
            string identifierString = identifier.ToString("N");
            string filename = Path.Combine(uploadFolder, identifierString + ".zip");
            // File.Delete does nothing when the file is already gone, so this can run after a
            // Direct-mode merge or twice.
            File.Delete(filename);
            filename = Path.ChangeExtension(filename, ".txt");
            File.Delete(filename);
        }

        public void SendEmail(string subject, string body, Guid identifier)
        {
            bool enabled;
            // A missing or unparsable Refix.Email.Enabled leaves enabled false, so nothing is sent
            // and the .txt is not read.
            Boolean.TryParse(ConfigurationManager.AppSettings["Refix.Email.Enabled"] ?? "false", out enabled);
            if (!enabled)
            {
                return;
            }

            string uploadFolder = GetUploadFolder();
            string identifierString = identifier.ToString("N");
            string filename = Path.Combine(uploadFolder, identifierString + ".zip");

            string componentName, version, email;
            using (StreamReader reader = File.OpenText(Path.ChangeExtension(filename, "txt")))
            {
                componentName = reader.ReadLine();
                version = reader.ReadLine();
                email = reader.ReadLine();
            }

            // Subject and body are format strings taking {0} as the component name and {1} as the
            // version, as ModerationController builds them.
            subject = string.Format(subject, componentName, version);
            body = string.Format(body, componentName, version);
            var message = new System.Net.Mail.MailMessage(ConfigurationManager.AppSettings["Refix.Email.FromAddress"], email, subject, body);
            int port;
            // A missing port setting means 25, and an unparsable one also falls back to 25.
            if (!Int32.TryParse(ConfigurationManager.AppSettings["Refix.Email.Port"] ?? "25", out port))
            {
                port = 25;
            }
            using (message)
            using (System.Net.Mail.SmtpClient sender = new System.Net.Mail.SmtpClient(ConfigurationManager.AppSettings["Refix.Email.Host"], port))
            {
                sender.Send(message);
            }
        }

        /// <summary>
        /// Merges a queued upload once a moderator approves it. Only the first line of its .txt,
        /// the component name, is needed here. The zip and .txt are left in place for
        /// DeleteUploadedFiles.
        /// </summary>
        public void ProcessZipData(Guid identifier)
        {
            string uploadFolder = GetUploadFolder();
            string identifierString = identifier.ToString("N");
            string filename = Path.Combine(uploadFolder, identifierString + ".zip");
            string componentName;
            using (StreamReader reader = File.OpenText(Path.ChangeExtension(filename, "txt")))
            {
                componentName = reader.ReadLine();
            }
            RepositoryUtilities.MergeZipFile(
                Refix.Core.Configuration.LocalRepository,
                PathUtilities.GetComponentPath(Refix.Core.Configuration.LocalRepository, componentName),
                filename,
                MergeDirection.Upload);
        }

        public void ProcessZipData(byte[] zip, string component, string version, string email)
        {
            // A version already present in the local repository is refused with HTTP 409 before
            // anything is written.
            if (!version.IsNullOrEmpty() && _localRepository.GetComponentVersion(component, version, false) != null)
            {
                throw new HttpException(409, "Conflict");
            }

            // Create a filename based on a random GUID.
            string uploadFolder = GetUploadFolder();
            string identifierString = Guid.NewGuid().ToString("N");
            string filename = Path.Combine(uploadFolder, identifierString + ".zip");
            // The zip is written to disk in both modes because MergeZipFile takes a file name.
            File.WriteAllBytes(filename, zip);
            if (ConfigurationManager.AppSettings["Refix.Upload.Mode"] == "Direct")
            {
                RepositoryUtilities.MergeZipFile(
                    Refix.Core.Configuration.LocalRepository,
                    PathUtilities.GetComponentPath(Refix.Core.Configuration.LocalRepository, component),
                    filename,
                    MergeDirection.Upload);
                // In Direct mode the zip is removed right after merging and no .txt is written, so
                // it never appears as pending.
                File.Delete(filename);
            }
            else
            {
                // The three lines are written in the order GetPendingUploads, SendEmail and
                // ProcessZipData(Guid) read them back. A null version is written as an empty line.
                string propertiesFilename = Path.Combine(uploadFolder, identifierString + ".txt");
                using (StreamWriter writer = File.CreateText(propertiesFilename))
                {
                    writer.WriteLine(component);
                    writer.WriteLine(version);
                    writer.WriteLine(email);
                }
            }
        }

        private string GetUploadFolder()
        {
            string uploadFolder = ConfigurationManager.AppSettings["Refix.Upload.Folder"];
            // A "~" path is mapped through the current request, so this needs an active
            // HttpContext.
            if (uploadFolder.StartsWith("~"))
            {
                uploadFolder = HttpContext.Current.Server.MapPath(uploadFolder);
            }
            return uploadFolder;
        }

        #endregion Methods
    }
}
