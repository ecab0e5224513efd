/*
 * Generic callback that receives a Facebook result, constrained to IResult implementations.
 */
namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;
}
