using System.Globalization;

namespace DraveRa.Core.Utility;

public static class Strings
{
    /// <summary>
    /// string.Format that never throws: a null format gives "", and a format that does not fit its
    /// arguments is returned unchanged.
    /// </summary>
    public static string TryFormat(this string format, params object?[]? args)
    {
        if (format == null)
        {
            return string.Empty;
        }

        try
        {
            return string.Format(format, args ?? Array.Empty<object?>());
        }
        catch (FormatException)
        {
            return format;
        }
    }

    /// <summary>
    /// The prefix, then "by" the person and "on" the date where known, e.g. "It was submitted by
    /// Ann on 3/1/2025".
    /// </summary>
    public static string FormatWhoWhen(string who, DateTimeOffset? when, string prefix, IFormatProvider culture)
    {
        var by = string.IsNullOrWhiteSpace(who) ? string.Empty : $" by {who}";
        var on = when == null ? string.Empty : string.Format(culture, " on {0:d}", when.Value.LocalDateTime);

        return $"{prefix}{by}{on}";
    }

    /// <summary>
    /// True when "@host" is the domain itself; a trusted domain also takes its sub-domains.
    /// </summary>
    public static bool IsDomainInAddress(string atHost, string domainId, bool isTrusted)
    {
        var domain = domainId.TrimStart('@');

        return atHost.Equals($"@{domain}", StringComparison.OrdinalIgnoreCase) ||
            (isTrusted && atHost.EndsWith($".{domain}", StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// The number as given, or laid out by the format's {0}, with " x" and the extension when set.
    /// </summary>
    public static string FormatPhoneNumber(string number, string extension, CultureInfo culture, string? format)
    {
        var text = string.IsNullOrWhiteSpace(format) ? number : string.Format(culture, format, number);

        return string.IsNullOrWhiteSpace(extension) ? text : $"{text} x{extension}";
    }
}
