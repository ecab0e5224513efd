/*
 * Declares the single hook a poolable object implements, called through OnRecycle.
 */
namespace Core.Utility
{
    public interface IStaticClassPoolObject
    {
        void OnRecycle();
    }
}
