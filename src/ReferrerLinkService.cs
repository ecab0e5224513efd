/// <summary>
/// Reports who referred the player: the "referrer" parameter of the link the app was opened with,
/// as UnityDeeplinks received it, goes out as an analytics event. Opened without such a link there
/// is nothing to report. Events sent before sign-in are dropped, as all custom events are until
/// CustomEvent.SetServer, so the call after sign-in is the one that reaches the server.
/// </summary>
public class ReferrerLinkService : SingletonMonoBehaviour<ReferrerLinkService, CreateOnRequest>
{
	private const string kReferrerParameter = "referrer";

	public void GetReferrer()
	{
		string referrer = UnityDeeplinks.GetParameter(kReferrerParameter);
		if (!string.IsNullOrEmpty(referrer))
		{
			new TalreRia.CustomEvent(this, "install_referrer")
				.Category(AutoSignInPanel.ANALYTICS_CATEGORY).Value(referrer).Send();
		}
	}
}
