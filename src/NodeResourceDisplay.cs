/// <summary>
/// ResourceDisplay subclass whose Start only runs the base Start.
/// </summary>
public class NodeResourceDisplay : ResourceDisplay
{
	protected override void Start()
	{
		base.Start();
	}
}
