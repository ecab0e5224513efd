// Stand-in for Trilleon's helpers: object-tree helpers, and the game's navigation steps, which need the game's views that no scene here holds.
using System.Collections;
using System.Text;
using UnityEngine;

namespace TrilleonAutomation
{
	public class Helpers
	{
		/// <summary>The nearest ancestor of obj with the given name, or null.</summary>
		public GameObject GetDirectParentWithMatchingName(GameObject obj, string name)
		{
			if (obj == null)
			{
				return null;
			}
			for (Transform t = obj.transform.parent; t != null; t = t.parent)
			{
				if (t.name == name)
				{
					return t.gameObject;
				}
			}
			return null;
		}

		/// <summary>True when a mesh renderer on the object or below it is seen by a camera.</summary>
		public bool IsObjectVisibleByCameraUsingMeshRenderer(GameObject obj)
		{
			if (obj == null)
			{
				return false;
			}
			foreach (MeshRenderer renderer in obj.GetComponentsInChildren<MeshRenderer>())
			{
				if (renderer.isVisible)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>Random lower-case letters, the first one upper-case when capitalizeFirst is set.</summary>
		public string RandomTitleString(int length, bool capitalizeFirst)
		{
			StringBuilder title = new StringBuilder(length);
			for (int i = 0; i < length; i++)
			{
				char letter = (char)('a' + Random.Range(0, 26));
				title.Append(i == 0 && capitalizeFirst ? char.ToUpperInvariant(letter) : letter);
			}
			return title.ToString();
		}

		/// <summary>The game's step to the map view; the views are the game's scenes, not written here, so it only yields a frame.</summary>
		public IEnumerator OpenMapViewIfNotAlreadyOpen()
		{
			AutoConsole.PostMessage("OpenMapViewIfNotAlreadyOpen: no map view to open here.");
			yield return null;
		}

		/// <summary>The game's step to the base view; the views are the game's scenes, not written here, so it only yields a frame.</summary>
		public IEnumerator OpenBlueprintBaseViewIfNotAlreadyOpen()
		{
			AutoConsole.PostMessage("OpenBlueprintBaseViewIfNotAlreadyOpen: no base view to open here.");
			yield return null;
		}

		/// <summary>The game's step that fills a march party; the party picker is the game's scene, not written here, so it only yields a frame.</summary>
		public IEnumerator FillSurvivorPartySlotsToMax()
		{
			AutoConsole.PostMessage("FillSurvivorPartySlotsToMax: no party picker here.");
			yield return null;
		}

		/// <summary>The game's step that closes popups and dialogue before a test; none of its scenes is written here, so it only yields a frame.</summary>
		public IEnumerator DismissAnyOpenPopupsOrDialogueOnSetup()
		{
			AutoConsole.PostMessage("DismissAnyOpenPopupsOrDialogueOnSetup: no popups here.");
			yield return null;
		}
	}
}
