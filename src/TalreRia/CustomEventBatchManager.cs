using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TalreRia
{
	/// <summary>
	/// Collects events in memory, mirrors them to PlayerPrefs after each add so they survive
	/// restarts, and posts them as one JSON array.
	/// </summary>
	public class CustomEventBatchManager : SingletonMonoBehaviour<CustomEventBatchManager, CreateOnRequest>
	{
		private const string acceptHeader = "application/json";
		private const string storageKey = "stt_customEventBatch";
		private List<Dictionary<string, object>> customEventBatchData;
		private readonly DateTime epoch = new DateTime( 1970, 1, 1, 0, 0, 0, DateTimeKind.Utc );

		private int _batchDelay;
		public int BatchDelay { get { return _batchDelay; } }

		private int _batchLimit;
		public int BatchLimit { get { return _batchLimit; } }

		private bool isActive = false;
		public bool IsActive { get { return isActive; } }

		private bool sendScheduled = false;
		private WaitForSeconds delayYieldInstruction;

		public CustomEventBatchManager() { }

		public void Activate( int batchDelay = 60, int batchLimit = 100 )
		{
			this._batchDelay = batchDelay;
			this._batchLimit = batchLimit;

			// Replaces any in-memory list with what is on disk; SendBatchNow clears and saves
			// before a switch, so nothing is lost here.
			customEventBatchData = LoadBatchFromDisk();

			delayYieldInstruction = new WaitForSeconds( (float)this._batchDelay );

			isActive = true;

			AttemptBatchSendSchedule();
		}

		/// <summary>
		/// While inactive the event is dropped; the serialized string is not used.
		/// </summary>
		public void AddCustomEventToBatch( long gamertag, Dictionary<string, object> customEventData )
		{
			//If this manager isn't active, don't do anything!!!
			if( !isActive )
			{
				//Encode the data to do something with.
				string customEventEncoded = MiniJSON.Json.Serialize( customEventData );

				return;
			}

			//Add some data!!!
			customEventData[ "time" ] = (long)DateTime.UtcNow.Subtract( epoch ).TotalMilliseconds;
			customEventBatchData.Add( customEventData );

			AttemptBatchSendSchedule();

			// Reaching the limit sends at once; SendBatchNow saves the now empty list itself, so
			// the else branch is the only extra save needed.
			if( customEventBatchData.Count >= _batchLimit )
			{
				//Send early!!!
				SendBatchNow();
			}
			else
			{
				SaveBatchToDisk();
			}
		}

		private bool AttemptBatchSendSchedule() //Returns whether or not it scheduled a send.
		{
			//If nothing is currently scheduled to send, and there is something in the queue to send, schedule it!!!
			if( !sendScheduled && ( customEventBatchData.Count >= 0 ) )
			{
				StartCoroutine( DelayedBatchSend() );
				return true;
			}

			return false;
		}

		/// <summary>
		/// Only one delayed send runs at a time; sendScheduled stays true across both waits so adds
		/// in between do not start another.
		/// </summary>
		private IEnumerator DelayedBatchSend()
		{
			sendScheduled = true;

			//Wait!!!
			yield return delayYieldInstruction;

			//Send!!!
			WWW batchRequest = SendBatchNow();

			//Wait!!!
			yield return batchRequest;

			//Enable scheduling more!!!
			sendScheduled = false;

			//Reschedule if there's more in the queue!!!
			if( customEventBatchData.Count > 0 )
			{
				StartCoroutine( DelayedBatchSend() );
			}
		}

		public WWW SendBatchNow()
		{
			if( !isActive )
			{
				return null;
			}

			//Encode the data to send. The list is already good to go!!!
			string customEventBatchEncoded = MiniJSON.Json.Serialize( customEventBatchData );

			//Send this yo' wifi!!!
			Dictionary<string, string> headers = new Dictionary<string, string>();
			headers["Content-Type"] = acceptHeader;
			byte[] data = System.Text.Encoding.ASCII.GetBytes( customEventBatchEncoded.ToCharArray() );

			string endpoint = string.Format( "{0}{1}{2}{3}{4}{5}{6}?blah=blah", CustomEvent.server, "report/custom_batch/", CustomEvent.cid, "/", CustomEvent.pid, "/", CustomEvent.gt );

			//Clear out the list to check for the next sending; a failed send puts its events back!!!
			List<Dictionary<string, object>> sentBatch = new List<Dictionary<string, object>>( customEventBatchData );
			customEventBatchData.Clear();
			SaveBatchToDisk();

			WWW www = new WWW( endpoint, data, headers );
			StartCoroutine( RestoreBatchOnError( www, sentBatch ) );
			return www;
		}

		private IEnumerator RestoreBatchOnError( WWW www, List<Dictionary<string, object>> sentBatch )
		{
			yield return www;

			if( !string.IsNullOrEmpty( www.error ) )
			{
				customEventBatchData.InsertRange( 0, sentBatch );
				SaveBatchToDisk();
				AttemptBatchSendSchedule();
			}
		}

		private void SaveBatchToDisk()
		{
			String encodedData = MiniJSON.Json.Serialize( customEventBatchData );
			PlayerPrefs.SetString( storageKey, encodedData );
			PlayerPrefs.Save();
		}

		private List<Dictionary<string, object>> LoadBatchFromDisk()
		{
			string encodedData = PlayerPrefs.GetString( storageKey, "[]" );
			// A stored value that is not a JSON array makes the cast yield null and this line
			// throw.
			List<Dictionary<string, object>> decodedData = ( MiniJSON.Json.Deserialize( encodedData ) as List<object> ).Cast<Dictionary<string, object>>().ToList();
			return decodedData;
		}
	}
}
