using System.Collections.Generic;

/// <summary>
/// Base of a pooled class, declared as class X : ClassPool&lt;X&gt;. Each type keeps its own list of
/// free instances. While an instance is spawned its poolNode is free for the caller's own
/// LinkedList; take it out of that list again before recycling.
/// </summary>
public class ClassPool<T> where T : ClassPool<T>, new()
{
	private static LinkedList<T> sFree = new LinkedList<T>();

	public LinkedListNode<T> poolNode;

	public ClassPool()
	{
		poolNode = new LinkedListNode<T>((T)this);
	}

	/// <summary>
	/// A free instance, or a new one when none is free.
	/// </summary>
	public static T Spawn()
	{
		LinkedListNode<T> node = sFree.First;
		if (node == null)
		{
			return new T();
		}
		sFree.RemoveFirst();
		return node.Value;
	}

	/// <summary>
	/// Adds count new instances to the free list.
	/// </summary>
	public static void Preallocate(int count)
	{
		for (int i = 0; i < count; i++)
		{
			sFree.AddLast(new T().poolNode);
		}
	}

	/// <summary>
	/// Calls OnRecycle, then puts the instance back on the free list.
	/// </summary>
	public static void Recycle(T obj)
	{
		obj.OnRecycle();
		sFree.AddLast(obj.poolNode);
	}

	public void Recycle()
	{
		Recycle((T)this);
	}

	/// <summary>
	/// Called on return to the pool; clear per-use state here.
	/// </summary>
	public virtual void OnRecycle()
	{
	}
}
