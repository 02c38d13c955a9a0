namespace Installer.Core.Models.Exceptions;

/// <summary>
/// Thrown when a user32 call cannot process a request.
/// </summary>
public class User32Exception : Exception
{
    public User32Exception(string message) : base(message)
    {
    }
}
