/*
 * A single level pip whose only job is to take on a given color.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Survivors
{
	public class SurvivorLevelPip : MonoBehaviour
	{
		public Image PipImage;

		public void SetPip (Color color)
		{
			PipImage.color = color;
		}
	}
}
