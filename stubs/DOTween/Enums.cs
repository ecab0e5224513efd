// Stand-in for DOTween's Ease and LoopType enums, with the library's own numbering so serialized values keep their meaning.
namespace DG.Tweening
{
	public enum Ease
	{
		Linear = 1,
		InSine = 2,
		OutSine = 3,
		InQuad = 5,
		OutQuad = 6,
		InOutCubic = 10,
		OutBack = 27,
		InOutBounce = 31
	}

	public enum LoopType
	{
		Restart = 0,
		Yoyo = 1
	}
}
