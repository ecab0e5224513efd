/*
 * Ties a pooled object to its HidePool pool and its node in that pool's list.
 */
using UnityEngine;
using System.Collections.Generic;

public class HidePoolObject : MonoBehaviour
{
	public HidePool.Pool owner;
	public LinkedListNode<HidePoolObject> pool;
}
