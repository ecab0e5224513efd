/*
 * Declares a MonoBehaviour with no members, so it adds nothing but its presence on a GameObject.
 */
using UnityEngine;

public class ClearingObject : MonoBehaviour
{
}
