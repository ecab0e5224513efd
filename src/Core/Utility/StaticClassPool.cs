namespace Core.Utility
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Pools IStaticClassPoolObject instances, one free stack per concrete type, shared across the
    /// whole process.
    /// </summary>
    public static class StaticClassPool
    {
        private static readonly Dictionary<Type, Stack<IStaticClassPoolObject>> pools = new Dictionary<Type, Stack<IStaticClassPoolObject>>();

        /// <summary>
        /// Reuses a recycled T when there is one, otherwise makes a new one.
        /// </summary>
        public static T Spawn<T>() where T : IStaticClassPoolObject, new()
        {
            Stack<IStaticClassPoolObject> pool;
            if (pools.TryGetValue(typeof(T), out pool) && pool.Count > 0)
            {
                return (T)pool.Pop();
            }
            return new T();
        }

        /// <summary>
        /// Calls OnRecycle, then keeps the object for the next Spawn of its type.
        /// </summary>
        public static void Recycle(IStaticClassPoolObject obj)
        {
            obj.OnRecycle();

            Stack<IStaticClassPoolObject> pool;
            if (!pools.TryGetValue(obj.GetType(), out pool))
            {
                pool = new Stack<IStaticClassPoolObject>();
                pools[obj.GetType()] = pool;
            }
            pool.Push(obj);
        }
    }
}
