/*
 * Holds a contact person for a company and declares the validation rules an edit form applies to
 * it. Data-annotation attributes check names, job title, email and phone parts. Two nested
 * attributes add a job-title check and a check on the email's domain. The domain check reads the
 * static DoValidateDomain and ValidDomains properties. These are shared by every Contact, so they
 * must be set before validation runs.
 */
using DraveRa.Core;
using DraveRa.Core.Models;
using DraveRa.Core.Utility;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using System.Net.Mail;

#nullable enable

namespace DraveRa.Core.Models.Insight
{
    public class Contact : IModelEntity
    {
        private class JobTitleValidation : ValidationAttribute
        {
            private const int MIN_LENGTH = 2;

            /// <summary>
            /// A null, empty or blank job title passes, so the field is optional. A non-blank value
            /// fails if it is shorter than MIN_LENGTH or if it equals, ignoring case, an entry in
            /// ListBlankInvalid. For example, "A" fails on length. The length check counts spaces,
            /// so " A" passes it.
            /// </summary>
            protected override ValidationResult? IsValid(object? value, ValidationContext validationContext)
            {
                if (value is string text && !String.IsNullOrWhiteSpace(text))
                {
                    if (text.Length < MIN_LENGTH)
                    {
                        return new ValidationResult(Strings.TryFormat("{0} must be at least {1} characters in length.", validationContext.DisplayName, MIN_LENGTH));
                    }

                    if (global::DraveRa.Insight.Wasm.Resources.Validations.ListBlankInvalid.Any(v => v.Equals(text, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        return new ValidationResult(Strings.TryFormat("{0} is not valid. Please enter a valid value.", validationContext.DisplayName));
                    }
                }

                return ValidationResult.Success;
            }
        }

        private class EmailAddressValidation : ValidationAttribute
        {
            /// <summary>
            /// Fails only when domain checking is on, the value parses as a MailAddress, and no
            /// entry in ValidDomains matches the host. The host, prefixed with CharacterSet.AT, is
            /// passed to Strings.IsDomainInAddress along with each domain's Id and IsTrusted flag.
            /// If ValidDomains is empty or null, no entry can match, so every parseable address
            /// fails. Values that do not parse pass here and are left to the other email
            /// attributes.
            /// </summary>
            protected override ValidationResult? IsValid(object? value, ValidationContext validationContext)
            {
                if (DoValidateDomain &&
                    value is String text &&
                    MailAddress.TryCreate(text, out MailAddress? mailAddress) &&
                    !(Contact.ValidDomains?.Any(v => Strings.IsDomainInAddress($@"{CharacterSet.AT.Value}{mailAddress.Host}", v.Id, v.IsTrusted)) ?? false))
                {
                    return new ValidationResult(Strings.TryFormat("{0} is not valid. The value does not belong to a valid domain for this company.", validationContext.DisplayName));
                }

                return ValidationResult.Success;
            }
        }

        /// <summary>
        /// Shared by all instances. Setting this to false turns off the domain check for every
        /// Contact.
        /// </summary>
        public static bool DoValidateDomain { get; set; } = true;

        /// <summary>
        /// Domains the email host is checked against. This is static, so a new set of domains
        /// replaces the old one for every instance.
        /// </summary>
        public static IEnumerable<Domain> ValidDomains { get; set; } = Enumerable.Empty<Domain>();

        [Key]
        public string Id { get; set; } = String.Empty;

        [Display(Name = "Created")]
        [DataType(DataType.DateTime)]
        public DateTimeOffset CreatedOn { get; set; } = DateTimeOffset.UtcNow;

        public string CompanyId { get; set; } = String.Empty;

        public string CompanyName { get; set; } = String.Empty;

        public bool IsInternal { get; set; }

        public bool IsActiveUser { get; set; }

        [Display(Name = "Program Manager")]
        public bool IsProgramManager { get; set; }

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

        public string FullName { get; set; } = String.Empty;

        [Display(Name = "Job Title")]
        [JobTitleValidation]
        [MaxLength(100, ErrorMessage = "{0} must not exceed {1} characters in length.")]
        [RegularExpression(@"(\A\z|\A[\u0020-\u007e]+\z)", ErrorMessage = "{0} is not valid. Only Latin characters, numbers and symbols are allowed.")]
        public string JobTitle { get; set; } = String.Empty;

        [Display(Name = "Email Address")]
        [DataType(DataType.EmailAddress)]
        [Required(ErrorMessage = "{0} is required.")]
        [EmailAddress(ErrorMessage = "{0} is not valid. Please enter a valid value.")]
        [RegularExpression(@"\A[a-zA-Z\d_\+-]+(\.[\x27a-zA-Z\d_\+-]+)*@[a-zA-Z\d-]+(\.[a-zA-Z\d-]+)*\.([a-zA-Z]{2,10})\z", ErrorMessage = "{0} is not valid. The value must be a valid email address.")]
        [EmailAddressValidation]
        public string EmailAddress { get; set; } = String.Empty;

        [Display(Name = "Area Code")]
        public string PhoneCountryCode { get; set; } = String.Empty;

        [Display(Name = "Phone Number")]
        [DataType(DataType.PhoneNumber)]
        [RegularExpression(@"\A\d{6,15}\z", ErrorMessage = "{0} is not valid. Please enter a valid value.")]
        public string PhoneLocalNumber { get; set; } = String.Empty;

        public string PhoneNumber { get; set; } = String.Empty;

        [Display(Name = "Extension")]
        [RegularExpression(@"\A\d{1,8}\z", ErrorMessage = "{0} is not valid. Please enter a valid value.")]
        public string PhoneExtension { get; set; } = String.Empty;

        /// <summary>
        /// Built from PhoneNumber and PhoneExtension with the current culture. PhoneLocalNumber and
        /// PhoneCountryCode are not used here.
        /// </summary>
        public string PhoneNumberExtension
        {
            get
            {
                return Strings.FormatPhoneNumber(PhoneNumber, PhoneExtension, CultureInfo.CurrentCulture, null);
            }
        }

        public bool IsValid
        {
            get
            {
                return Identifiers.IsValid(Id);
            }
        }

        /// <summary>
        /// A contact counts as defined once it has a non-blank email address, whatever its Id is.
        /// </summary>
        public bool IsDefined
        {
            get
            {
                return !String.IsNullOrWhiteSpace(EmailAddress);
            }
        }
    }
}
