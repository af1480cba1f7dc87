/*
 * Holds a closed set of single-character string constants; the private constructor blocks new
 * ones, and each instance renders as its character through the base ToString.
 */
namespace DraveRa.Core;

/// <summary>
/// Single characters used to split and build texts.
/// </summary>
public sealed class CharacterSet : BaseValueOnly
{
    private CharacterSet(string value) : base(value) { }

    public static readonly CharacterSet AT = new("@");
    public static readonly CharacterSet QUOTE = new("\"");
    public static readonly CharacterSet AMPERSAND = new("&");
    public static readonly CharacterSet COLON = new(":");
    public static readonly CharacterSet SPACE = new(" ");
    public static readonly CharacterSet EQUAL = new("=");
}
