/*
 * Base for service classes that lazily builds one shared GameObject with an empty MonoBehaviour
 * handler, kept across scene loads. Reset stops its coroutines and destroys it, so the next
 * GetResponseHandler call builds a new one.
 */
using UnityEngine;

namespace TalreRia {
	public class PlatformService
	{
		protected static PlatformResponseHandler responseHandler = null;

		protected static PlatformResponseHandler GetResponseHandler() {
			if (responseHandler == null)  {
				GameObject responseHandlerObject = new GameObject ();
				responseHandlerObject.name = "Platform Response Handler";
				responseHandler = responseHandlerObject.AddComponent<PlatformResponseHandler> ();

				GameObject.DontDestroyOnLoad(responseHandlerObject);
			}	

			return responseHandler;
		}

		public static void Reset()
		{
			// Calling Reset when no handler exists does nothing.
			if (responseHandler != null) {
				responseHandler.StopAllCoroutines ();
				GameObject.Destroy(responseHandler.gameObject);
				responseHandler = null;
			}
		}

		protected internal sealed class PlatformResponseHandler : MonoBehaviour
		{
		}
	}
}
