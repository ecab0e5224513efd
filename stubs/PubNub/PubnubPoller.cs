// Stand-in for the PubNub SDK's component on the game object it is given: runs one client's callbacks and polls on the frame pump.
using UnityEngine;

namespace PubNubMessaging.Core
{
	public class PubnubPoller : MonoBehaviour
	{
		internal Pubnub client;

		void Update()
		{
			client.Pump();
		}
	}
}
