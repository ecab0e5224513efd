// Stand-in for Trilleon's driver: finds objects by name in the live object tree, clicks them, types into them and waits on them.
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TrilleonAutomation
{
	public class Driver
	{
		/// <summary>Seconds Click, TryClick and WaitForCondition wait when the test names no timeout.</summary>
		public const float DefaultTimeout = 15f;

		readonly Dictionary<string, GameObject> mFound = new Dictionary<string, GameObject>();
		readonly Dictionary<string, List<GameObject>> mFoundAll = new Dictionary<string, List<GameObject>>();

		/// <summary>The first active object in the scene that matches; with useCache, an earlier match is reused while it lives.</summary>
		public GameObject Find(By by, string value, bool useCache = false)
		{
			string key = by + "|" + value;
			GameObject found;
			if (useCache && mFound.TryGetValue(key, out found) && found != null)
			{
				return found;
			}
			found = null;
			foreach (GameObject candidate in Object.FindObjectsOfType<GameObject>())
			{
				if (Matches(candidate, by, value))
				{
					found = candidate;
					break;
				}
			}
			mFound[key] = found;
			return found;
		}

		/// <summary>The first descendant of parent, active or not, that matches.</summary>
		public GameObject FindIn(GameObject parent, By by, string value, bool useCache = false)
		{
			List<GameObject> all = FindAllIn(parent, by, value, useCache);
			return all.Count > 0 ? all[0] : null;
		}

		public GameObject FindIn(Component parent, By by, string value, bool useCache = false)
		{
			return FindIn(parent != null ? parent.gameObject : null, by, value, useCache);
		}

		/// <summary>Every descendant of parent, active or not, that matches, in hierarchy order; none for a missing parent.</summary>
		public List<GameObject> FindAllIn(GameObject parent, By by, string value, bool useCache = false)
		{
			if (parent == null)
			{
				return new List<GameObject>();
			}
			string key = parent.GetInstanceID() + "|" + by + "|" + value;
			List<GameObject> found;
			if (useCache && mFoundAll.TryGetValue(key, out found) && found.TrueForAll(delegate (GameObject x) { return x != null; }))
			{
				return new List<GameObject>(found);
			}
			found = new List<GameObject>();
			CollectMatches(parent.transform, by, value, found);
			mFoundAll[key] = found;
			return new List<GameObject>(found);
		}

		public List<GameObject> FindAllIn(Component parent, By by, string value, bool useCache = false)
		{
			return FindAllIn(parent != null ? parent.gameObject : null, by, value, useCache);
		}

		public List<GameObject> FindAllIn(List<GameObject> parents, By by, string value, bool useCache = false)
		{
			List<GameObject> found = new List<GameObject>();
			foreach (GameObject parent in parents)
			{
				found.AddRange(FindAllIn(parent, by, value, useCache));
			}
			return found;
		}

		/// <summary>
		/// Active in the hierarchy, every control on it enabled and interactable, no graphic on it
		/// switched off, and no canvas group above it faded out.
		/// </summary>
		public bool IsActiveVisibleAndInteractable(GameObject obj)
		{
			if (obj == null || !obj.activeInHierarchy)
			{
				return false;
			}
			foreach (Selectable selectable in obj.GetComponents<Selectable>())
			{
				if (!selectable.IsActive() || !selectable.IsInteractable())
				{
					return false;
				}
			}
			foreach (Graphic graphic in obj.GetComponents<Graphic>())
			{
				if (!graphic.enabled)
				{
					return false;
				}
			}
			for (Transform t = obj.transform; t != null; t = t.parent)
			{
				foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
				{
					if (group.enabled && group.alpha <= 0f)
					{
						return false;
					}
				}
			}
			return true;
		}

		public bool IsActiveVisibleAndInteractable(Component obj)
		{
			return obj != null && IsActiveVisibleAndInteractable(obj.gameObject);
		}

		/// <summary>Waits up to timeout for the object to become clickable, then clicks it; otherwise the test fails with failMessage.</summary>
		public IEnumerator Click(GameObject obj, string failMessage = "", float timeout = DefaultTimeout)
		{
			float giveUpAt = Time.realtimeSinceStartup + timeout;
			while (!IsActiveVisibleAndInteractable(obj))
			{
				if (obj == null || Time.realtimeSinceStartup >= giveUpAt)
				{
					Q.assert.Fail(string.IsNullOrEmpty(failMessage) ? string.Format("Could not click {0}.", obj != null ? obj.name : "a missing object") : failMessage);
					yield break;
				}
				yield return null;
			}
			SendClick(obj);
			yield return null;
		}

		public IEnumerator Click(Component obj, string failMessage = "", float timeout = DefaultTimeout)
		{
			return Click(obj != null ? obj.gameObject : null, failMessage, timeout);
		}

		/// <summary>As Click, but an object that never becomes clickable is passed over without failing the test.</summary>
		public IEnumerator TryClick(GameObject obj, float timeout = DefaultTimeout)
		{
			float giveUpAt = Time.realtimeSinceStartup + timeout;
			while (!IsActiveVisibleAndInteractable(obj))
			{
				if (obj == null || Time.realtimeSinceStartup >= giveUpAt)
				{
					yield break;
				}
				yield return null;
			}
			SendClick(obj);
			yield return null;
		}

		public IEnumerator TryClick(Component obj, float timeout = DefaultTimeout)
		{
			return TryClick(obj != null ? obj.gameObject : null, timeout);
		}

		/// <summary>
		/// Waits up to timeout for the condition: TextContains (its text holds expected),
		/// IsActiveVisibleAndInteractable or Exists. Otherwise the test fails with failMessage.
		/// </summary>
		public IEnumerator WaitForCondition(GameObject obj, Condition condition, string expected, string failMessage, float timeout = DefaultTimeout)
		{
			float giveUpAt = Time.realtimeSinceStartup + timeout;
			while (!Holds(obj, condition, expected))
			{
				if (Time.realtimeSinceStartup >= giveUpAt)
				{
					Q.assert.Fail(failMessage);
					yield break;
				}
				yield return null;
			}
		}

		public IEnumerator WaitForCondition(Component obj, Condition condition, string expected, string failMessage, float timeout = DefaultTimeout)
		{
			return WaitForCondition(obj != null ? obj.gameObject : null, condition, expected, failMessage, timeout);
		}

		public IEnumerator WaitRealTime(float seconds)
		{
			yield return new WaitForSecondsRealtime(seconds);
		}

		/// <summary>Taps a node of the map: its pointer-click handlers get the tap.</summary>
		public IEnumerator TapNode(GameObject node)
		{
			if (node == null)
			{
				Q.assert.Fail("Could not tap a node that does not exist.");
				yield break;
			}
			SendClick(node);
			yield return null;
		}

		/// <summary>Types the text into the input field on the object, replacing what it held.</summary>
		public void SendKeys(GameObject obj, string text)
		{
			TMP_InputField tmpInput = obj != null ? obj.GetComponent<TMP_InputField>() : null;
			InputField input = obj != null ? obj.GetComponent<InputField>() : null;
			if (tmpInput != null)
			{
				tmpInput.text = text;
			}
			else if (input != null)
			{
				input.text = text;
			}
			else
			{
				Q.assert.Fail(string.Format("Could not send keys to {0}: it has no input field.", obj != null ? obj.name : "a missing object"));
			}
		}

		public void SendKeys(Component obj, string text)
		{
			SendKeys(obj != null ? obj.gameObject : null, text);
		}

		/// <summary>Every pointer-click handler on the object gets the click; a button runs its onClick listeners.</summary>
		void SendClick(GameObject obj)
		{
			PointerEventData click = new PointerEventData(EventSystem.current);
			foreach (IPointerClickHandler handler in obj.GetComponents<IPointerClickHandler>())
			{
				handler.OnPointerClick(click);
			}
		}

		bool Holds(GameObject obj, Condition condition, string expected)
		{
			switch (condition)
			{
				case Condition.TextContains:
					string text = TextOf(obj);
					return text != null && text.Contains(expected);
				case Condition.IsActiveVisibleAndInteractable:
					return IsActiveVisibleAndInteractable(obj);
				case Condition.Exists:
					return obj != null;
				default:
					return false;
			}
		}

		static string TextOf(GameObject obj)
		{
			if (obj == null)
			{
				return null;
			}
			TMP_Text tmpText = obj.GetComponent<TMP_Text>();
			if (tmpText != null)
			{
				return tmpText.text;
			}
			Text text = obj.GetComponent<Text>();
			return text != null ? text.text : null;
		}

		static void CollectMatches(Transform parent, By by, string value, List<GameObject> found)
		{
			foreach (Transform child in parent)
			{
				if (Matches(child.gameObject, by, value))
				{
					found.Add(child.gameObject);
				}
				CollectMatches(child, by, value, found);
			}
		}

		/// <summary>Objects are told apart by their name; the other kinds of By are not used by the game's tests.</summary>
		static bool Matches(GameObject obj, By by, string value)
		{
			if (by != By.Name)
			{
				Q.assert.Fail(string.Format("Finding objects by {0} is not supported.", by));
				return false;
			}
			return obj.name == value;
		}
	}
}
