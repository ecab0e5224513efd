/*
 * Declares an empty component with no fields or methods.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

public class RaidDetailsPrefab : MonoBehaviour
{
}
