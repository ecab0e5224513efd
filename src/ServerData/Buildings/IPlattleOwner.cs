/*
 * Contract for any type that exposes a Plattle through a read-only property.
 */
using ServerData.Buildings;
using UnityEngine;

namespace ServerData.Buildings
{
	public interface IPlattleOwner
	{
		Plattle Plattle { get; }
	}
}
