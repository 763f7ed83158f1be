/*
 * Client for a remote component repository reached over HTTP. URLs are built under Url. Zip
 * archives for all versions of a component, or for one version, are downloaded into that
 * component's directory under BaseDirectory, then handed to RepositoryUtilities.MergeZipFile to
 * unpack and merge version metadata. GetComponentRevision reads an integer revision as plain text.
 * Web failures are reported and turned into false or -1 instead of being thrown.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace Refix.Core.Repository
{
    public class RemoteRepository
    {
        string RepositoryUrl { get; set; }

        string BaseDirectory { get; set; }

        /// <summary>
        /// Falls back to the fixed default address when no repository URL was configured (null).
        /// </summary>
        public string Url { get { return RepositoryUrl ?? "http://repo.componenthub.example"; } }

        /// <summary>
        /// Uses the configured remote repository and the current directory as the base for
        /// component folders.
        /// </summary>
        public RemoteRepository()
            : this(Configuration.RemoteRepository, Directory.GetCurrentDirectory())
        {
        }

        public RemoteRepository(string repositoryUrl, string baseDirectory)
        {
            RepositoryUrl = repositoryUrl;
            BaseDirectory = baseDirectory;
        }

        public virtual bool DownloadAllVersions(string assemblyName, string successMessage)
        {
            // For assembly "Foo" the request goes to "<Url>/Get.aspx/Foo". Without a version
            // segment, it asks for every version.
            var url = Url + "/Get.aspx/" + assemblyName;

            return Download(assemblyName, url, successMessage);
        }

        public virtual bool DownloadVersion(string assemblyName, string version, string successMessage)
        {
            OutputWriter.WriteLine(OutputVerbosity.Verbose, string.Format("Downloading from: {0}/Get.aspx/{1}/{2}",Url,assemblyName,version));
            var url = string.Format(
                "{0}/Get.aspx/{1}/{2}", Url, assemblyName, version);

            return Download(assemblyName, url, successMessage);
        }

        /// <summary>
        /// Makes a single Read of at most 100 bytes and parses it as ASCII digits. A WebException
        /// gives -1 after a message. A body that isn't an integer makes int.Parse throw, and that
        /// is not caught here.
        /// </summary>
        public virtual int GetComponentRevision(string assemblyName)
        {
            OutputWriter.WriteLine(OutputVerbosity.Verbose, string.Format("Getting revision from: {0}/GetRevision.aspx/{1}", Url, assemblyName));
            var url = string.Format("{0}/GetRevision.aspx/{1}", Url, assemblyName);
            var request = WebRequest.Create(url);

           
            try
            {
               
                using (var response = request.GetResponse())
                {
                    var buffer = new byte[100];
                    var length = response.GetResponseStream().Read(buffer, 0, 100);
                    var revision = Encoding.ASCII.GetString(buffer, 0, length);
                    return int.Parse(revision);
                }
            }
            catch(WebException)
            {
                 OutputWriter.WriteLine(OutputVerbosity.Quiet, Properties.ResourceDispenser.GetString("WEB_SERVER_NOT_REACHABLE"), url);
            }


            return -1;
        }

        /// <summary>
        /// Only a response with content type "application/zip" is saved and merged. Any other
        /// successful response still returns true without writing anything. Returns false only on a
        /// WebException.
        /// </summary>
        private bool Download(string assemblyName, string requestUrl, string successMessage)
        {
            var request = WebRequest.Create(requestUrl);

            try
            {
                using (var response = request.GetResponse())
                {
                    if (response.ContentType == "application/zip")
                    {
                        // The archive is staged as "remote.zip" inside the component's own
                        // directory, which is created if missing.
                        var componentDirectory = PathUtilities.GetComponentPath(BaseDirectory, assemblyName);
                        var localOutputFile = Path.Combine(componentDirectory, "remote.zip");
                        int c;

                        Directory.CreateDirectory(componentDirectory);

                        // Copies the response byte by byte until ReadByte returns -1.
                        // FileMode.Create overwrites any earlier "remote.zip".
                        using (var inputStream = response.GetResponseStream())
                        using (var outputStream = File.Open(localOutputFile, FileMode.Create))
                            while ((c = inputStream.ReadByte()) >= 0)
                                outputStream.WriteByte((byte) c);
                        
                        // The merge deletes the zip, so nothing staged is left behind on success.
                        RepositoryUtilities.MergeZipFile(BaseDirectory, componentDirectory, localOutputFile, MergeDirection.Download);
                        OutputWriter.WriteLine(OutputVerbosity.Normal, successMessage);
                    }
                    response.Close();
                }

                return true;
            }
            catch (WebException ex)
            {
                // ProtocolError means the server answered with an HTTP error status, which is
                // reported in yellow as not found. Any other status is reported in red as the
                // server being unreachable.
                if (ex.Status == WebExceptionStatus.ProtocolError)
                    using (OutputWriter.Highlight(ConsoleColor.Yellow))
                        OutputWriter.WriteLine(OutputVerbosity.Quiet, Properties.ResourceDispenser.GetString("DOWNLOAD_NOT_FOUND"), requestUrl);
                else
                    using (OutputWriter.Highlight(ConsoleColor.Red))
                        OutputWriter.WriteLine(OutputVerbosity.Quiet, Properties.ResourceDispenser.GetString("WEB_SERVER_NOT_REACHABLE"), requestUrl);
            }

            return false;
        }
    }
}
