/// <summary>
/// Declares a class with no members besides an empty parameterless constructor.
/// </summary>
internal class EmptyConfig
{
    public EmptyConfig()
    {
    }
}
