/*
 * Holds the fields of a request for access, with the same name and email rules as Contact. It has
 * no domain check and no job title or phone fields. Each text field is Required, so
 * RequiredAttribute rejects empty or blank values before length or pattern rules apply.
 */
using System;
using System.ComponentModel.DataAnnotations;

#nullable enable
namespace DraveRa.Core.Models.Insight
{
    public class ContactRequest
    {
        public bool IsApproved { get; set; }

        [Display(Name = "Organization")]
        [Required(ErrorMessage = "{0} is required.")]
        [MinLength(3, ErrorMessage = "{0} must be at least {1} characters in length.")]
        [MaxLength(100, ErrorMessage = "{0} must not exceed {1} characters in length.")]
        [RegularExpression(@"(\A\z|\A[\u0020-\u007e]+\z)", ErrorMessage = "{0} is not valid. Only Latin characters, numbers and symbols are allowed.")]
        public string CompanyName { get; set; } = String.Empty;

        /// <summary>
        /// The messages for this field say "The value" instead of using {0}, because the display
        /// name is a question and would read oddly inside the message.
        /// </summary>
        [Display(Name = "How did you hear about us?")]
        [Required(ErrorMessage = "The value is required.")]
        [MinLength(3, ErrorMessage = "The value must be at least {1} characters in length.")]
        [MaxLength(100, ErrorMessage = "The value must not exceed {1} characters in length.")]
        [RegularExpression(@"(\A\z|\A[\u0020-\u007e]+\z)", ErrorMessage = "The value is not valid. Only Latin characters, numbers and symbols are allowed.")]
        public string ReferencedBy { get; set; } = String.Empty;

        [Display(Name = "First Name")]
        [Required(ErrorMessage = "{0} is required.")]
        [MinLength(2, ErrorMessage = "{0} must be at least {1} characters in length.")]
        [MaxLength(50, ErrorMessage = "{0} must not exceed {1} characters in length.")]
        [RegularExpression(@"\A[\x20\x27\x2D\x2Ea-zA-Z]+\z", ErrorMessage = "{0} is not valid. Only Latin characters and symbols (' - .) are allowed.")]
        public string FirstName { get; set; } = String.Empty;

        [Display(Name = "Last Name")]
        [Required(ErrorMessage = "{0} is required.")]
        [MinLength(2, ErrorMessage = "{0} must be at least {1} characters in length.")]
        [MaxLength(50, ErrorMessage = "{0} must not exceed {1} characters in length.")]
        [RegularExpression(@"\A[\x20\x27\x2D\x2Ea-zA-Z]+\z", ErrorMessage = "{0} is not valid. Only Latin characters and symbols (' - .) are allowed.")]
        public string LastName { get; set; } = String.Empty;

        [Display(Name = "Email Address")]
        [DataType(DataType.EmailAddress)]
        [Required(ErrorMessage = "{0} is required.")]
        [EmailAddress(ErrorMessage = "{0} is not valid. Please enter a valid value.")]
        [RegularExpression(@"\A[a-zA-Z\d_\+-]+(\.[\x27a-zA-Z\d_\+-]+)*@[a-zA-Z\d-]+(\.[a-zA-Z\d-]+)*\.([a-zA-Z]{2,10})\z", ErrorMessage = "{0} is not valid. The value must be a valid email address.")]
        public string EmailAddress { get; set; } = String.Empty;
    }
}
