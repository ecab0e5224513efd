using System.Collections.Generic;

/// <summary>
/// A utility class for performant generic pooling of objects
/// </summary>
public static class GenericObjectPool<T> {
	/// <summary>
	/// One stack per closed type T, shared by all callers. Get and Return lock it for concurrent
	/// use.
	/// </summary>
	private static Stack<T> pool = new Stack<T>();

	/// <summary>
	/// The amount of objects currently in the pool
	/// </summary>
	public static int Count {
		get {
			lock(pool){
				return pool.Count;
			}
		}
	}

	/// <summary>
	/// Fills the pool with the given number of objects. 
	/// Note: The objects in the pool should be returned before this method is called, whether they are obtained from the pool or otherwise (otherwise, just be a defined constructor for T)
	/// </summary>
	/// <param name="count">The number of objects to make available in the pool</param>
	public static void InitPool(int count) {
		for(int i = 0; i < count; ++i) {
			T item = Get();
			Return(item);
		}
	}

	/// <summary>
	/// Get an instance of an object from the pool, instantiating a new instance if there are no instances available
	/// </summary>
	public static T Get() {
		lock(pool) {
			if(pool.Count > 0) {
				return pool.Pop();
			}
		}
		// Created outside the lock. T needs a public parameterless constructor.
		return System.Activator.CreateInstance<T>();
	}

	/// <summary>
	/// Returns the given object instance to the pool
	/// </summary>
	/// <param name="obj">The object instance to return</param>
	public static void Return(T obj) {
		lock(pool) {
			// There is no duplicate check, so returning an object twice stores it twice.
			pool.Push(obj);
		}
	}
}
