// Stand-in for DOTween's plugin option structs, which here only name the kind of value a tween moves.
namespace DG.Tweening.Plugins.Options
{
	public struct FloatOptions
	{
	}

	public struct NoOptions
	{
	}

	public struct VectorOptions
	{
	}

	public struct ColorOptions
	{
	}
}
