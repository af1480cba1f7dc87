namespace DraveRa.Core;

/// <summary>
/// A typed string constant: subclasses hold static instances, and the instance prints as its value
/// wherever it is passed as an object or rendered.
/// </summary>
public abstract class BaseValueOnly
{
    protected BaseValueOnly(string value)
    {
        Value = value;
    }

    public string Value { get; }

    public override string ToString() => Value;
}
