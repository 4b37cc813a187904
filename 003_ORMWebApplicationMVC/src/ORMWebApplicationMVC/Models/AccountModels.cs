/*
 * Account support for the MVC site. LogOnModel and RegisterModel carry form input checked by their
 * validation attributes. AccountMembershipService and FormsAuthenticationService pass calls
 * through to the ASP.NET Membership provider and FormsAuthentication behind small interfaces.
 * AccountValidation turns a failed account creation into a message for the user. The service and
 * the password-length attribute both read Membership.Provider when they are constructed, so the
 * provider configured for the site decides both the password check and the reported minimum.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Web.Security;

namespace ORMWebApplicationMVC.Models
{
    public class LogOnModel
    {
        [Required]
        [Display(Name = "User name")]
        public string UserName { get; set; }

        [Required]
        [DataType(DataType.Password)]
        [Display(Name = "Password")]
        public string Password { get; set; }

        [Display(Name = "Remember me?")]
        public bool RememberMe { get; set; }
    }

    public class RegisterModel
    {
        [Required]
        [Display(Name = "User name")]
        public string UserName { get; set; }

        [Required]
        [DataType(DataType.EmailAddress)]
        [Display(Name = "Email address")]
        public string Email { get; set; }

        [Required]
        [ValidatePasswordLength]
        [DataType(DataType.Password)]
        [Display(Name = "Password")]
        public string Password { get; set; }
    }

    public interface IMembershipService
    {
        int MinPasswordLength { get; }

        bool ValidateUser(string userName, string password);
        MembershipCreateStatus CreateUser(string userName, string password, string email);
        bool ChangePassword(string userName, string oldPassword, string newPassword);
    }

    /// <summary>
    /// Works through the membership provider that the site's config names.
    /// </summary>
    public class AccountMembershipService : IMembershipService
    {
        /// <summary>
        /// Taken from Membership.Provider when the service is constructed; every call on this
        /// instance then goes to that provider.
        /// </summary>
        private MembershipProvider _provider = Membership.Provider;

        public int MinPasswordLength
        {
            get { return _provider.MinRequiredPasswordLength; }
        }

        public bool ValidateUser(string userName, string password)
        {
            return _provider.ValidateUser(userName, password);
        }

        public MembershipCreateStatus CreateUser(string userName, string password, string email)
        {
            MembershipCreateStatus status;
            // Gives no password question or answer, approves the account at once and passes no
            // provider user key; the outcome comes back through status, which is returned as the
            // provider set it.
            _provider.CreateUser(userName, password, email, null, null, true, null, out status);
            return status;
        }

        /// <summary>
        /// The provider throws rather than return false for some invalid passwords; those give
        /// false here.
        /// </summary>
        public bool ChangePassword(string userName, string oldPassword, string newPassword)
        {
            try
            {
                return _provider.ChangePassword(userName, oldPassword, newPassword);
            }
            catch (ArgumentException)
            {
                return false;
            }
            catch (MembershipPasswordException)
            {
                return false;
            }
        }
    }

    public interface IFormsAuthenticationService
    {
        void SignIn(string userName, bool createPersistentCookie);
        void SignOut();
    }

    public class FormsAuthenticationService : IFormsAuthenticationService
    {
        public void SignIn(string userName, bool createPersistentCookie)
        {
            // A persistent cookie survives closing the browser; otherwise it lasts only for the
            // browser session.
            FormsAuthentication.SetAuthCookie(userName, createPersistentCookie);
        }

        public void SignOut()
        {
            FormsAuthentication.SignOut();
        }
    }

    public static class AccountValidation
    {
        /// <summary>
        /// Four statuses get their own wording; any other falls to the default, which names the
        /// status, e.g. ProviderError gives "The account could not be created (ProviderError).
        /// Please try again."
        /// </summary>
        public static string ErrorCodeToString(MembershipCreateStatus createStatus)
        {
            switch (createStatus)
            {
                case MembershipCreateStatus.DuplicateUserName:
                    return "User name already exists. Please enter a different user name.";
                case MembershipCreateStatus.InvalidPassword:
                    return "The password provided is invalid. Please enter a valid password value.";
                case MembershipCreateStatus.InvalidEmail:
                    return "The e-mail address provided is invalid. Please check the value and try again.";
                case MembershipCreateStatus.InvalidUserName:
                    return "The user name provided is invalid. Please check the value and try again.";
                default:
                    return "The account could not be created (" + createStatus + "). Please try again.";
            }
        }
    }

    /// <summary>
    /// Valid when the value has at least the membership provider's minimum password length.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ValidatePasswordLengthAttribute : ValidationAttribute
    {
        /// <summary>
        /// Read once per attribute instance from the provider; the same value feeds both IsValid
        /// and the error message, so the two cannot disagree.
        /// </summary>
        private int _minCharacters = Membership.Provider.MinRequiredPasswordLength;

        public ValidatePasswordLengthAttribute()
            : base("'{0}' must be at least {1} characters long.")
        {
        }

        public override string FormatErrorMessage(string name)
        {
            // ErrorMessageString is the constructor's format unless ErrorMessage was set; with the
            // name Password and a minimum of 6 it reads 'Password' must be at least 6 characters
            // long.
            return String.Format(CultureInfo.CurrentCulture, ErrorMessageString, name, _minCharacters);
        }

        public override bool IsValid(object value)
        {
            string password = value as string;
            // Null or a non-string value is invalid; with a minimum of 6, "abc" fails and "abcdef"
            // passes.
            return password != null && password.Length >= _minCharacters;
        }
    }
}
