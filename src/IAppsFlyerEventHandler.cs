/// <summary>
/// Contract with a single parameterless Initialize method for setting up a handler.
/// </summary>
public interface IAppsFlyerEventHandler
{
	void Initialize();
}
