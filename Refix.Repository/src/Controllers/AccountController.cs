/*
 * Handles forms log-on and log-off. GET LogOn shows the form. POST LogOn validates the model,
 * checks the credentials through FormsService, sets the authentication cookie and redirects.
 * LogOff clears the cookie. FormsService is created lazily unless another implementation is
 * assigned first.
 */
using System;
using System.Web.Mvc;
using Refix.Repository.Models;
using Refix.Repository.ViewModels;

namespace Refix.Repository.Controllers
{
    [HandleError]
    public class AccountController : Controller
    {
        private IFormsAuthenticationService _formsService;

        /// <summary>
        /// Assigning this before an action runs replaces the default FormsAuthenticationService,
        /// for example with a stub. Otherwise the first get creates one and caches it in
        /// _formsService.
        /// </summary>
        public IFormsAuthenticationService FormsService
        {
            get
            {
                if (_formsService == null)
                {
                    _formsService = new FormsAuthenticationService();
                }
                return _formsService;
            }
            set
            {
                _formsService = value;
            }
        }

        public ActionResult LogOn()
        {
            return View();
        }

        [HttpPost]
        public ActionResult LogOn(LogOnModel model, string returnUrl)
        {
            if (ModelState.IsValid)
            {
                if (FormsService.Authenticate(model.UserName, model.Password))
                {
                    FormsService.SignIn(model.UserName, model.RememberMe);
                    // Only a local return URL is followed. A returnUrl pointing at another host,
                    // or a missing one, falls back to Home/Index.
                    if (Url.IsLocalUrl(returnUrl))
                    {
                        return Redirect(returnUrl);
                    }
                    return RedirectToAction("Index", "Home");
                }

                // The empty key attaches the error to the model as a whole rather than to the user
                // name or password field.
                ModelState.AddModelError("", "The user name or password provided is incorrect.");
            }

            // If we got this far, something failed, redisplay form
            return View(model);
        }

        public ActionResult LogOff()
        {
            FormsService.SignOut();

            return RedirectToAction("Index", "Home");
        }
    }
}
