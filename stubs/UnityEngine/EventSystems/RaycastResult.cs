// Stand-in for UnityEngine.EventSystems.RaycastResult: one object a UI raycast found under the pointer.
namespace UnityEngine.EventSystems
{
	public struct RaycastResult
	{
		public GameObject gameObject { get; set; }
	}
}
