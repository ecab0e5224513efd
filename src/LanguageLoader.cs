/*
 * Empty MonoBehaviour that gives LanguageManager a GameObject on which to run its download
 * coroutine.
 */
using UnityEngine;
using UnityEngine.Assertions;

public class LanguageLoader : MonoBehaviour {
}
