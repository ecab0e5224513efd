/*
 * Declares a listener that registers a parameterless Action callback.
 */
using System;

namespace Uniject 
{
	public interface ILevelLoadListener
	{
		void registerListener(Action action);
  	}
}
