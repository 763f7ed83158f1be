/*
 * Lets a moderator list queued uploads, download one by identifier, and approve or reject it.
 * Approve merges the queued zip before emailing and deleting. Both the merge and, when mail is
 * enabled, the email read the queued .txt file that DeleteUploadedFiles removes.
 */
using System;
using System.Web.Mvc;
using Refix.Repository.Models;

namespace Refix.Repository.Controllers
{
    [HandleError]
    public class ModerationController : Controller
    {
        #region Methods

        public ActionResult Index()
        {
            return View(_repositoryModel.GetPendingUploads());
        }

        private const string SUBJECT = "Your Refix upload of {0}, version {1}";
        /// <summary>
        /// The doubled braces survive the first Format. string.Format(BODY, "approved") yields
        /// "...version {1} of {0}.", which SendEmail then fills with the component name and
        /// version.
        /// </summary>
        private const string BODY = "The moderator has {0} your uploaded component, version {{1}} of {{0}}.";

        public ActionResult Approve(Guid identifier)
        {
            _repositoryModel.ProcessZipData(identifier);
            _repositoryModel.SendEmail(SUBJECT, string.Format(BODY, "approved"), identifier);
            _repositoryModel.DeleteUploadedFiles(identifier);
            return RedirectToAction("Index");
        }

        public ActionResult Reject(Guid identifier)
        {
            _repositoryModel.SendEmail(SUBJECT, string.Format(BODY, "rejected"), identifier);
            _repositoryModel.DeleteUploadedFiles(identifier);
            return RedirectToAction("Index");
        }

        public ActionResult Download(Guid identifier)
        {
            return File(_repositoryModel.GetUploadedZipData(identifier), "application/zip", identifier + ".zip");
        }

        #endregion Methods

        #region Fields

        private RepositoryModel _repositoryModel = new RepositoryModel();

        #endregion Fields
    }
}
