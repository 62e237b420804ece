/// <summary>
/// Lets an object report its version number as a string.
/// </summary>
public interface IVersionable
{
    string GetVersionNumber();
}
