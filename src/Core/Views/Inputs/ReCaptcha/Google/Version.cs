/*
 * Enumerates the Google reCAPTCHA versions; V2 has underlying value 0 and V3 has value 1.
 */
namespace DraveRa.Core.Views.Inputs.ReCaptcha.Google
{
    public enum Version
    {
        V2,
        V3
    }
}
