/*
 * Declares a view that is set from one value of type T.
 */
using UnityEngine;

namespace VirtualList
{
	public interface IViewFor<T>
	{
		void Set(T value);
	}
}
