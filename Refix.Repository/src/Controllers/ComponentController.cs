/*
 * Serves the HTTP API for component archives. Revision numbers and version zips are read through
 * RepositoryModel. PUT bodies are handed to RepositoryModel.ProcessZipData to be stored or queued.
 * Upload pushes a local version to the configured remote repository. The Refix.Upload.Mode app
 * setting gates the PUT actions: Synchronize needs exactly "Direct", while AcceptUpload refuses
 * only "Deny".
 */
using System.Text;
using System.Web;
using System.Configuration;
using System.Web.Mvc;
using System.IO;
using Refix.Core;
using Refix.Repository.Models;
using Refix.Core.Repository;

namespace Refix.Repository.Controllers
{
    [HandleError]
    public class ComponentController : Controller
    {
        #region Constructors

        public ComponentController()
        {
        }

        #endregion Constructors

        #region Methods

        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult GetRevision(string component)
        {
            return Content(_repositoryModel.GetRevision(component).ToString());
        }

        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult Get(string component, string version)
        {
            // A null result from the repository is turned into a 404.
            byte[] data = _repositoryModel.GetZipFile(component, version);
            if (data == null)
            {
                throw new HttpException(404, "Not found");
            }
            else
            {
                return new FileContentResult(data, "application/zip");
            }
        }

        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult Upload(string component, string version)
        {
            // Without a configured remote repository, the action answers as if it did not exist.
            if (string.IsNullOrEmpty(Refix.Core.Configuration.RemoteRepository))
            {
                throw new HttpException(404, "Not found");
            }

            Core.Repository.LocalRepository repository = new Core.Repository.LocalRepository();
            StringBuilder outputBuilder = new StringBuilder();
            // Redirects OutputWriter into outputBuilder, so messages produced during the upload
            // can be returned as the response text when the upload fails.
            OutputWriter.Writer = new StringWriter(outputBuilder);
            if (repository.UploadToRemoteRepository(component, version))
            {
                return Content("Upload successful.");
            }
            else
            {
                return Content(outputBuilder.ToString());
            }
        }

        [AcceptVerbs(HttpVerbs.Put)]
        public ActionResult Synchronize(string component, string email)
        {
            // The whole request body is read into a buffer sized from the stream length before the
            // mode is checked.
            byte[] data = new byte[Request.InputStream.Length];
            Request.InputStream.Read(data, 0, (int)Request.InputStream.Length);

            if (ConfigurationManager.AppSettings["Refix.Upload.Mode"] != "Direct")
            {
                throw new HttpException(401, "This repository does not support synchronizing.");
            }

            // No version is passed here, so the zip is stored under the component name alone. In
            // Direct mode ProcessZipData merges it at once.
            _repositoryModel.ProcessZipData(data, component, null, email);

            return new EmptyResult();
        }

        [AcceptVerbs(HttpVerbs.Put)]
        public ActionResult AcceptUpload(string component, string version, string email)
        {
            byte[] data = new byte[Request.InputStream.Length];
            Request.InputStream.Read(data, 0, (int)Request.InputStream.Length);

            // Any mode other than "Deny" accepts the upload, including an unset one.
            // ProcessZipData decides whether it is merged at once or queued for moderation.
            if (ConfigurationManager.AppSettings["Refix.Upload.Mode"] == "Deny")
            {
                throw new HttpException(401, "This repository does not support uploading.");
            }

            _repositoryModel.ProcessZipData(data, component, version, email);

            return new EmptyResult();
        }

        #endregion Methods

        #region Fields

        /// <summary>
        /// Each controller instance gets its own RepositoryModel, which holds its own
        /// LocalRepository.
        /// </summary>
        private RepositoryModel _repositoryModel = new RepositoryModel();

        #endregion Fields
    }
}
