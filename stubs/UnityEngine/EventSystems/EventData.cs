// Stand-in for UnityEngine.EventSystems event data: what a UI event hands its handlers.
namespace UnityEngine.EventSystems
{
	public abstract class AbstractEventData
	{
	}

	public class BaseEventData : AbstractEventData
	{
		public BaseEventData(EventSystem eventSystem)
		{
		}
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
		}

		public Vector2 position { get; set; }
	}
}
