/*
 * Passes authentication calls to ASP.NET FormsAuthentication. It checks credentials against those
 * in the application configuration and issues or clears the authentication cookie.
 */
using System;
using System.Web;
using System.Web.Security;

namespace Refix.Repository.Models
{
    public class FormsAuthenticationService : IFormsAuthenticationService
    {
        #region Methods

        public bool Authenticate(string userName, string password)
        {
            return FormsAuthentication.Authenticate(userName, password);
        }

        public void SignIn(string userName, bool createPersistentCookie)
        {
            // An empty user name is rejected before any cookie is issued for it.
            if (String.IsNullOrEmpty(userName))
            {
                throw new ArgumentException("Value cannot be null or empty.", "userName");
            }

            FormsAuthentication.SetAuthCookie(userName, createPersistentCookie);
        }

        public void SignOut()
        {
            FormsAuthentication.SignOut();
        }

        #endregion Methods
    }
}
