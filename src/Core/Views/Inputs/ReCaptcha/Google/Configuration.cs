/*
 * Settings and event data for a reCAPTCHA input: the site key, version and whether validation is
 * needed, argument types carrying a response or an error message, and the request and result types
 * of a validation call.
 */
namespace DraveRa.Core.Views.Inputs.ReCaptcha.Google;

public class Configuration
{
    public bool IsValidationRequired { get; set; }

    public string SiteKey { get; set; } = string.Empty;

    public Version Version { get; set; }
}

public class SuccessEventArgs : EventArgs
{
    public SuccessEventArgs(string response) => Response = response;

    public string Response { get; }
}

public class FailureEventArgs : EventArgs
{
    public FailureEventArgs(string message) => Message = message;

    public string Message { get; }
}

public class ValidationRequest
{
    public string Response { get; set; } = string.Empty;
}

public class ValidationResult
{
    public bool IsSuccess { get; set; }
}

public class ValidationErrorEventArgs : EventArgs
{
    public string Message { get; set; } = string.Empty;
}
