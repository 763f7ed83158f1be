/*
 * Carries the log-on form fields. The annotations supply the labels and mark the user name and
 * password as required, which AccountController checks through ModelState.IsValid before
 * authenticating.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Refix.Repository.ViewModels
{
    public class LogOnModel
    {
        #region Properties

        [DisplayName("User name")]
        [Required]
        public string UserName
        {
            get;
            set;
        }

        [Required]
        [DataType(DataType.Password)]
        [DisplayName("Password")]
        public string Password
        {
            get;
            set;
        }

        [DisplayName("Remember me?")]
        public bool RememberMe
        {
            get;
            set;
        }

        #endregion Properties
    }
}
