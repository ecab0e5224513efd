namespace Wenzil.Console
{
    /// <summary>
    /// The action to perform when the command is entered in the Console.
    /// </summary>
    /// <param name="args">Array of string arguments associated with this command.</param>
    /// <returns>Text that should be displayed to the user as part of this command's output.</returns>
    public delegate string ConsoleCommandCallback(params string[] args);
}
