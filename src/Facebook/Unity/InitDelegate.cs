/*
 * Parameterless callback type used to signal initialization.
 */
namespace Facebook.Unity
{
    public delegate void InitDelegate();
}
