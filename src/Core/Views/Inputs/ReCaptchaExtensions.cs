using DraveRa.Core.Views.Inputs.ReCaptcha.Google;
using Microsoft.Extensions.DependencyInjection;

namespace DraveRa.Core.Views.Inputs;

public static class ReCaptchaExtensions
{
    /// <summary>
    /// Registers the reCAPTCHA settings that the input reads as IOptions of Configuration.
    /// </summary>
    public static IServiceCollection AddRazorReCaptcha(this IServiceCollection services, Action<Configuration> configure)
        => services.Configure(configure);
}
