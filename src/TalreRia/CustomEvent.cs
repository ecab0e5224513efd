/*
 * Builds one analytics event as a dictionary of short keys: e for the event name, plus optional
 * v/vi, c, sc and gp. It then either queues the event in CustomEventBatchManager through Send or
 * posts it at once with SendImmediate. Server address, cid, pid, shard and gt are static, so every
 * event and the batch manager share them. SetServer must be called before batching works, because
 * it reactivates the batch manager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TalreRia
{
	public class CustomEvent : PlatformService
	{
		private const string acceptHeader = "application/json";
		private string endpoint;

		private Dictionary<string, object> reportParams;

		public CustomEvent( MonoBehaviour owner, string e ) : this( e ) { }

		public CustomEvent( string e )
		{			
			reportParams = new Dictionary<string, object>();

			reportParams["e"] = e;
			// The shard is read when the event is built, so events created before SetServer sets a
			// shard carry no shard key.
			if ( shard != null )
			{
				reportParams["shard"] = shard;
			}
		}
		
		internal static string server = string.Empty;
		internal static long cid = 0;
		internal static string pid = "NOTSET";
		internal static long gt = 0;
		internal static string shard = null;
		/// <summary>
		/// The order matters: the pending batch is flushed under the old server settings before
		/// they are replaced. The manager is then reactivated with a 60 second delay and a limit of
		/// 100 events.
		/// </summary>
		public static void SetServer( string svr, long cid, string pid, string shard, long gt )
		{
			//Send any pre-stored custom event batches that may exist at the moment that the server is switching!!!
			SingletonMonoBehaviour<CustomEventBatchManager, CreateOnRequest>.instance.SendBatchNow();

			//Switch the server!!!
			CustomEvent.server = svr;
			CustomEvent.cid = cid;
			CustomEvent.pid = pid;
			CustomEvent.shard = shard;
			CustomEvent.gt = gt;

			//Reactivate the batch manager with the appropriate settings!!!
			SingletonMonoBehaviour<CustomEventBatchManager, CreateOnRequest>.instance.Activate( 60, 100 );
		}

		public CustomEvent Value( string v )
		{
			reportParams["v"] = v;
			return this;
		}

		/// <summary>
		/// Stores the number both as text under v and as an int under vi.
		/// </summary>
		public CustomEvent Value( int v )
		{
			reportParams["v"] = v.ToString();
			reportParams["vi"] = v;
			return this;
		}

		public CustomEvent Category( string c )
		{
			reportParams["c"] = c;
			return this;
		}

		public CustomEvent Subcategory( string sc )
		{
			reportParams["sc"] = sc;
			return this;
		}

		public CustomEvent Gameplace( string gp )
		{
			reportParams["gp"] = gp;
			return this;
		}
		
		/// <summary>
		/// Adds the parameters to the shared batch along with gt. If the manager is not active, the
		/// event is not queued.
		/// </summary>
		public void Send()
		{
			SingletonMonoBehaviour<CustomEventBatchManager, CreateOnRequest>.instance.AddCustomEventToBatch( gt, reportParams );
		}

		public void SendImmediate()
		{
			string customData = string.Empty;
			bool first = true;
			foreach( KeyValuePair<string, object> kvp in reportParams )
			{
				// Builds a query string from every parameter, with "?" before the first pair and
				// "&" before the rest; for example, e=x and c=y give "?e=x&c=y".
				customData += string.Format( "{0}{1}={2}", first ? "?" : "&", kvp.Key, kvp.Value );
				first = false;
			}
			endpoint = string.Format( "{0}{1}{2}{3}{4}{5}{6}{7}", server, "report/custom/", cid, "/", pid, "/", gt, customData);

			// CustomEvent is not a MonoBehaviour, so the coroutine is run on the platform response
			// handler.
			PlatformService.GetResponseHandler().StartCoroutine( SendCustomEventImmediate() );
		}
		private IEnumerator SendCustomEventImmediate()
		{
			WWWForm form = new WWWForm();
			// A form with one field gives the request a body, so WWW sends it as a POST. The event
			// data itself travels in the URL.
			form.AddField( "x","y" );
			Dictionary<string, string> headers = form.headers;

			WWW request = new WWW( endpoint, form.data, headers );
			// The response is awaited but not checked.
			yield return request;
		}
	}
}
