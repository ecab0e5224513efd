// Stand-in for Thread Ninja's Ninja: the yield value that moves a routine from its thread to the main thread.
namespace CielaSpike
{
	public static class Ninja
	{
		public static readonly object JumpToUnity = new object();
	}
}
