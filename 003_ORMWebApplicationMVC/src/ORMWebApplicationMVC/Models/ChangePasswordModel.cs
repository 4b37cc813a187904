/*
 * Holds and validates the change-password form. The Compare attribute fails validation unless
 * ConfirmPassword equals NewPassword, and the alias picks the MVC Compare attribute over the
 * DataAnnotations one.
 */
using System.Web.Security;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;
using CompareAttribute = System.Web.Mvc.CompareAttribute;

namespace ORMWebApplicationMVC.Models
{
    // Models returned by AccountController actions.

    public class ChangePasswordModel
    {
        [Required]
        [DataType(DataType.Password)]
        [Display(Name = "Current password")]
        public string OldPassword { get; set; }

        /// <summary>
        /// ValidatePasswordLength is applied only to the new password. The current one is only
        /// required.
        /// </summary>
        [Required]
        [ValidatePasswordLength]
        [DataType(DataType.Password)]
        [Display(Name = "New password")]
        public string NewPassword { get; set; }

        [Compare("NewPassword", ErrorMessage = "The new password and confirmation password do not match.")]
        [DataType(DataType.Password)]
        [Display(Name = "Confirm new password")]
        public string ConfirmPassword { get; set; }
    }
}
