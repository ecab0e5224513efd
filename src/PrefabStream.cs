/*
 * Stores prefab instances as prefab and packed transform pairs, in separate lists for low, medium
 * and high detail.
 */
using UnityEngine;
using Validation;

public class PrefabStream : MonoBehaviour 
{
	/// <summary>
	/// Static, so one level is shared by every stream; PerformanceManagerUI displays it.
	/// </summary>
	public static DetailLevel detailLevel = DetailLevel.High;

	[System.Serializable]
	public class InstanceEntry  {
		[Validation.Required(Validation.Required.E_MessageBoxType.EditorWarning, "Prefab stream is missing prefab game object", editModeOnly: true)]
		public GameObject prefab;

		[Validation.Required(Validation.Required.E_MessageBoxType.EditorWarning, "Prefab Stream with instances but no transforms")]
		public PackedTransform[] trans;
	}

	public enum DetailLevel
	{
		Low = 20,
		Medium = 21,
		High = 22,
	}

    public InstanceEntry[] low = new InstanceEntry[0];
    public InstanceEntry[] medium = new InstanceEntry[0];
    public InstanceEntry[] high = new InstanceEntry[0];
}
