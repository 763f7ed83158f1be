/*
 * Abstracts the forms authentication calls AccountController makes, so another implementation can
 * be assigned to its FormsService.
 */
namespace Refix.Repository.Models
{
    public interface IFormsAuthenticationService
    {
        #region Methods

        bool Authenticate(string userName, string password);

        void SignIn(string userName, bool createPersistentCookie);

        void SignOut();

        #endregion Methods
    }
}
