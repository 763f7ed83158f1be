using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Xml.Serialization;
using ICSharpCode.SharpZipLib.Zip;
using Refix.Core.Properties;

namespace Refix.Core.Repository
{
    /// <summary>
    /// The repository folder on this machine: each component in the folder PathUtilities gives it,
    /// holding versions.xml and one folder of files per version. What it lacks is fetched from the
    /// remote repository unless Offline is set.
    /// </summary>
    public class LocalRepository : ILocalRepository
    {
        private const string VersionFileName = "versions.xml";

        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(Component));

        /// <summary>
        /// Without a configured folder, uses Refix\Repository under local application data,
        /// creating that folder if it is missing.
        /// </summary>
        public LocalRepository()
            : this(Configuration.LocalRepository ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), Path.Combine("Refix", "Repository")))
        {
        }

        public LocalRepository(string baseDirectory)
        {
            BaseDirectory = baseDirectory;
        }

        public string BaseDirectory { get; private set; }

        public bool Offline { get; set; }

        /// <summary>
        /// A new instance on each use, so the configured URL is read every time.
        /// </summary>
        private RemoteRepository Remote
        {
            get { return new RemoteRepository(Configuration.RemoteRepository, BaseDirectory); }
        }

        /// <summary>
        /// May download the component unless Offline is set.
        /// </summary>
        public bool Contains(string assemblyName)
        {
            return GetComponent(assemblyName) != null;
        }

        public string GetAssemblyVersionFolder(Assembly assembly)
        {
            var name = assembly.GetName();
            return GetVersionFolder(name.Name, name.Version.ToString());
        }

        public Component GetComponent(string assemblyName)
        {
            return GetComponent(assemblyName, !Offline);
        }

        public Component GetComponent(string assemblyName, bool download)
        {
            var component = ReadComponent(assemblyName);
            // System assemblies are never fetched; versions.xml is read again only after a
            // download reports success.
            if (component == null && download && !assemblyName.IsSystemAssemblyName() && Remote.DownloadAllVersions(assemblyName, string.Format(ResourceDispenser.GetString("DOWNLOADED_COMPONENT"), assemblyName)))
                component = ReadComponent(assemblyName);
            return component;
        }

        public ComponentVersion GetComponentVersion(string assemblyName, string version)
        {
            return GetComponentVersion(assemblyName, version, !Offline);
        }

        public ComponentVersion GetComponentVersion(string assemblyName, string version, bool download)
        {
            var componentVersion = FindVersion(ReadComponent(assemblyName), version);
            if (componentVersion == null && download && !assemblyName.IsSystemAssemblyName() && Remote.DownloadVersion(assemblyName, version, string.Format(ResourceDispenser.GetString("DOWNLOADED_VERSION"), assemblyName, version)))
                componentVersion = FindVersion(ReadComponent(assemblyName), version);
            return componentVersion;
        }

        /// <summary>
        /// The version's folder (every version's when version is empty) and _versions.xml, the
        /// component with just those versions; null when the component or version is not here.
        /// </summary>
        public byte[] GetComponentVersionZipFile(string assemblyName, string version)
        {
            var component = ReadComponent(assemblyName);
            if (component == null) return null;
            if (!version.IsNullOrEmpty())
            {
                var componentVersion = FindVersion(component, version);
                if (componentVersion == null) return null;
                // Narrows only this freshly read copy; versions.xml on disk is left unchanged.
                component.Versions = new List<ComponentVersion> { componentVersion };
            }

            var componentPath = PathUtilities.GetComponentPath(BaseDirectory, assemblyName);
            using (var memory = new MemoryStream())
            {
                using (var zip = new ZipOutputStream(memory))
                {
                    foreach (var componentVersion in component.Versions)
                    {
                        var folder = Path.Combine(componentPath, componentVersion.Number);
                        // A version listed without a folder is still described in _versions.xml.
                        if (!Directory.Exists(folder)) continue;
                        foreach (var file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
                            AddZipEntry(zip, PathUtilities.MakeRelativePath(Path.Combine(componentPath, VersionFileName), file).Replace('\\', '/'), File.ReadAllBytes(file));
                    }
                    using (var versions = new MemoryStream())
                    {
                        Serializer.Serialize(versions, component);
                        // The leading underscore keeps it apart from versions.xml once extracted;
                        // MergeVersionFiles looks for this name.
                        AddZipEntry(zip, "_" + VersionFileName, versions.ToArray());
                    }
                }
                // Read after the zip is disposed, which writes its central directory; a closed
                // MemoryStream still allows ToArray.
                return memory.ToArray();
            }
        }

        /// <summary>
        /// Sends a version, or the whole component when version is empty, to the remote repository.
        /// </summary>
        public bool UploadToRemoteRepository(string assemblyName, string version)
        {
            var data = GetComponentVersionZipFile(assemblyName, version);
            if (data == null)
            {
                OutputWriter.WriteLine(OutputVerbosity.Quiet, ResourceDispenser.GetString("UPLOAD_NOT_FOUND"), assemblyName, version);
                return false;
            }

            var url = version.IsNullOrEmpty()
                          ? string.Format("{0}/Synchronize.aspx/{1}", Remote.Url, assemblyName)
                          : string.Format("{0}/AcceptUpload.aspx/{1}/{2}", Remote.Url, assemblyName, version);
            // Empty when no upload email is configured.
            url += "?email=" + Uri.EscapeDataString(ConfigurationManager.AppSettings["Refix.Upload.Email"] ?? string.Empty);
            try
            {
                using (var client = new WebClient())
                {
                    client.Headers[HttpRequestHeader.ContentType] = "application/octet-stream";
                    client.UploadData(url, "PUT", data);
                }
            }
            catch (WebException ex)
            {
                OutputWriter.WriteLine(OutputVerbosity.Quiet, ResourceDispenser.GetString("UPLOAD_FAILED"), url, ex.Message);
                return false;
            }

            // The remote repository now holds the local changes of the whole component.
            if (version.IsNullOrEmpty())
            {
                // Only a whole-component upload marks the revisions as in sync; uploading a single
                // version leaves them as they are.
                var component = ReadComponent(assemblyName);
                component.RemoteRevision = component.LocalRevision;
                // false: recording the sync is not itself a local change.
                PutComponent(component, false);
            }
            OutputWriter.WriteLine(ResourceDispenser.GetString("UPLOADED"), assemblyName, version);
            return true;
        }

        /// <summary>
        /// Copies the version's files, and then its dependencies' (following a binding redirect
        /// that names one), into folder; returns how many files were copied.
        /// </summary>
        public int SaveFiles(IEnumerable<Reference> assemblyBindingRedirects, string assemblyName, string version, string clrVersion, string folder)
        {
            var componentVersion = GetComponentVersion(assemblyName, version);
            // 0 when the version is not here and could not be downloaded.
            if (componentVersion == null) return 0;

            var source = GetVersionFolder(assemblyName, version);
            // A subfolder named after the CLR version, when present, is used in place of the
            // version folder.
            if (!clrVersion.IsNullOrEmpty() && Directory.Exists(Path.Combine(source, clrVersion)))
                source = Path.Combine(source, clrVersion);

            Directory.CreateDirectory(folder);
            var count = 0;
            if (Directory.Exists(source))
            {
                // Only files directly in the chosen folder are copied, overwriting files of the
                // same name.
                foreach (var file in Directory.GetFiles(source))
                {
                    File.Copy(file, Path.Combine(folder, Path.GetFileName(file)), true);
                    count++;
                }
            }

            foreach (var dependency in componentVersion.Dependencies)
            {
                var dependencyName = dependency.Name;
                // Redirects match the dependency name exactly.
                var redirect = assemblyBindingRedirects.FirstOrDefault(r => r.AssemblyName == dependencyName);
                // Each dependency's files go into the same folder, and its count is added to this
                // one.
                count += SaveFiles(assemblyBindingRedirects, dependency.Name, redirect == null ? dependency.Version : redirect.ResolvedVersion, clrVersion, folder);
            }
            return count;
        }

        public void PutComponent(Component component, bool incrementLocalRevision)
        {
            if (incrementLocalRevision)
                component.LocalRevision++;
            var path = PathUtilities.GetComponentPath(BaseDirectory, component.Name);
            Directory.CreateDirectory(path);
            // File.Create truncates, so the whole file is rewritten.
            using (var stream = File.Create(Path.Combine(path, VersionFileName)))
                Serializer.Serialize(stream, component);
        }

        public void BackupVersionFile(Component component)
        {
            var file = GetVersionFile(component.Name);
            if (File.Exists(file))
                File.Copy(file, file + "." + DateTime.Now.ToString("yyyyMMddHHmmss") + FileExtensions.BackupFile, true);
        }

        public void PutComponent(Component component)
        {
            PutComponent(component, true);
        }

        public void RemoveAssembly(Component component, string version)
        {
            // Removes every entry with that number, then its folder, and counts as a local change.
            component.Versions.RemoveAll(v => v.Number == version);
            var folder = GetVersionFolder(component.Name, version);
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            PutComponent(component);
        }

        public void PutExternalReferences(Assembly assembly, string clrVersion, IEnumerable<string> externals)
        {
            var folder = GetFolder(assembly, clrVersion);
            foreach (var external in externals)
                File.Copy(external, Path.Combine(folder, Path.GetFileName(external)), true);
        }

        /// <summary>
        /// Adds the assembly's version to its component, with its references outside the framework
        /// as dependencies; false when that version is there already.
        /// </summary>
        public bool RegisterAssembly(Assembly assembly, string clrVersion)
        {
            var name = assembly.GetName();
            var component = ReadComponent(name.Name) ?? new Component { Name = name.Name };
            var number = name.Version.ToString();
            // Nothing is written when the version is already listed.
            if (FindVersion(component, number) != null)
                return false;

            var token = name.GetPublicKeyToken();
            component.Versions.Add(new ComponentVersion
            {
                Number = number,
                Culture = name.CultureInfo == null || name.CultureInfo.Name.IsNullOrEmpty() ? "neutral" : name.CultureInfo.Name,
                PublicKey = token == null || token.Length == 0 ? "null" : string.Concat(token.Select(b => b.ToString("x2")).ToArray()),
                Dependencies = assembly.GetReferencedAssemblies()
                    .Where(r => !r.Name.IsSystemAssemblyName())
                    .Select(r => new Dependency { Name = r.Name, Version = r.Version.ToString() })
                    .ToList()
            });
            // versions.xml is written, raising LocalRevision, before the assembly file is copied.
            PutComponent(component);
            PutAssembly(assembly, clrVersion);
            return true;
        }

        public void PutAssembly(Assembly assembly, string clrVersion)
        {
            // Overwrites a file of the same name.
            File.Copy(assembly.Location, Path.Combine(GetFolder(assembly, clrVersion), Path.GetFileName(assembly.Location)), true);
        }

        public int GetComponentLocalRevision(string assemblyName)
        {
            var component = ReadComponent(assemblyName);
            // 0 when the component is not here.
            return component == null ? 0 : component.LocalRevision;
        }

        public int GetComponentRemoteRevision(string assemblyName)
        {
            // -1 when the remote repository can't be reached.
            return Remote.GetComponentRevision(assemblyName);
        }

        private string GetVersionFile(string assemblyName)
        {
            return Path.Combine(PathUtilities.GetComponentPath(BaseDirectory, assemblyName), VersionFileName);
        }

        private string GetVersionFolder(string assemblyName, string version)
        {
            return Path.Combine(PathUtilities.GetComponentPath(BaseDirectory, assemblyName), version);
        }

        private string GetFolder(Assembly assembly, string clrVersion)
        {
            var folder = GetAssemblyVersionFolder(assembly);
            if (!clrVersion.IsNullOrEmpty())
                folder = Path.Combine(folder, clrVersion);
            // Created here so callers can copy into it directly.
            Directory.CreateDirectory(folder);
            return folder;
        }

        private Component ReadComponent(string assemblyName)
        {
            var file = GetVersionFile(assemblyName);
            // null when there is no versions.xml; nothing is downloaded here.
            if (!File.Exists(file)) return null;
            using (var stream = File.OpenRead(file))
                return (Component)Serializer.Deserialize(stream);
        }

        private static ComponentVersion FindVersion(Component component, string version)
        {
            return component == null ? null : component.Versions.FirstOrDefault(v => v.Number == version);
        }

        private static void AddZipEntry(ZipOutputStream zip, string name, byte[] data)
        {
            // Size is set before the data is written.
            zip.PutNextEntry(new ZipEntry(name) { DateTime = DateTime.Now, Size = data.Length });
            zip.Write(data, 0, data.Length);
            zip.CloseEntry();
        }
    }
}
