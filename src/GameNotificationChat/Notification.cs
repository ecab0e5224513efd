/*
 * Routes incoming PubnubMessages by their context string to the matching refresh or handler.
 * Messages with a null or unlisted context are ignored. Several handlers parse the message's raw
 * JSON into a NetMsg.Response through ProcessAsResponse, then read typed data out of it.
 * UpdateMonthlyCardNotifications rebuilds the two monthly-card local notifications from
 * server-defined notification definitions and a server request for card time windows. Threat and
 * raid messages carry their ids as numeric string parameters.
 */
using System;
using System.Collections.Generic;
using TalreRia;
using UnityEngine;

namespace GameNotificationChat
{
	public static class Notification
	{
		public const string NoteTypeMailboxUpdate = "MAILBOX.UPDATE";
		public const string NoteTypeCommerceProvision = "COMMERCE.PROVISION";
		public const string NoteTypeThreatUpdate = "THREAT.UPDATE";
		public const string NoteTypeRaidUpdate = "RAID.UPDATE";
		public const string NoteTypeEntitlementUpdate = "ENTITLEMENT.UPDATE";
		public const string NoteTypeAOIUpdate = "AOI.UPDATE";
		public const string NoteTypeGameRewardIssued = "GAME_REWARD.ISSUED";
		public const string NoteTypeObjectiveChainUpdate = "OBJECTIVE_CHAIN.UPDATE";
		public const string NoteTypeMissionProgressUpdate = "MISSION_PROGRESS.UPDATE";
		public const string NoteTypeNodeAttack = "NODE_ATTACK";
		public const string NoteTypeGameUpdate = "GAME.UPDATE";

		public static void ProcessReceived( MonoBehaviour owner, PubnubMessage msg )
		{
			// A message without a context is dropped; otherwise only the first matching branch
			// runs.
			if( msg.context != null )
			{
				if( string.Compare( msg.context, NoteTypeMailboxUpdate ) == 0 )
				{
					// Mailbox counts are refreshed before the individual events in the payload are
					// handled.
					MailboxMessages.RefreshCounts();

					HandleMailboxUpdateMsg( msg.messageFull );
				}
				else if( string.Compare( msg.context, NoteTypeCommerceProvision ) == 0 )
				{
					HandleCommerceProvisionMessage();
				}
				else if( string.Compare( msg.context, NoteTypeEntitlementUpdate ) == 0 )
				{
					EntitlementMessages.RefreshEntitlements();
				}
				else if( string.Compare( msg.context, NoteTypeThreatUpdate ) == 0 )
				{
					ProcessReceivedThreatNotification( msg );
				}
				else if( string.Compare( msg.context, NoteTypeRaidUpdate ) == 0 )
				{
					// The first message parameter must be a numeric raiding party id; a missing or
					// non-numeric one makes int.Parse or the index throw.
					var raidingPartyId = int.Parse( msg.messageParams[ 0 ] );
					var raidingParty = Character.Instance.FindRaidingParty( raidingPartyId );
					// A party the character already knows refreshes itself, while an unknown one
					// is requested by id so it can be fetched.
					if ( raidingParty == null )
					{
						RaidingPartyMessages.RequestStatus( raidingPartyId, null, null, null );
					}
					else
					{
						raidingParty.RequestStatus( null, null );
					}
				}
				else if( string.Compare( msg.context, NoteTypeAOIUpdate ) == 0 )
				{
					SingletonMonoBehaviour<AreaOfInterestManager, CreateOnRequest>.instance.HandleAOINotificationUpdate( msg.messageFull );
				}
				else if( string.Compare( msg.context, NoteTypeGameRewardIssued ) == 0 )
				{
					HandleGameRewardMsg( msg.messageFull );
				}
				else if( string.Compare( msg.context, NoteTypeObjectiveChainUpdate ) == 0 )
				{
					ObjectiveMessages.GetObjectiveChainStatus( null, null );
				}
				else if( string.Compare( msg.context, NoteTypeMissionProgressUpdate ) == 0 )
				{
					HandleMissionProgressMsg( msg.messageFull );
				}
				else if( string.Compare( msg.context, NoteTypeNodeAttack ) == 0 )
				{
					Character.Instance.RefreshVulnerableToAttack();
				}
				else if( string.Compare( msg.context, NoteTypeGameUpdate ) == 0 )
				{
					// Only the side effects of NetMsg.ProcessRawResponse are used here; the
					// returned response is discarded.
					ProcessAsResponse( msg.messageFull );
				}
			}
		}
		public static void HandleGameRewardMsg( string rawJson )
		{
			var response = new NetMsg.Response();
			var json = SmallerJSON.Json.Deserialize( rawJson ) as System.Collections.Generic.Dictionary<string, object>;
			
			NetMsg.ProcessRawResponse( json, response );
			var rewardResponse = new ServerData.Reward.EphemeralResponse();
			
			response.DeserializeInto( rewardResponse );
			// The RewardProvisionedEvent is raised only when the parsed response reports rewards,
			// so empty reward messages raise nothing.
			if( rewardResponse.HasRewards() )
			{
				var rewardProvisionedEvent = new RewardProvisionedEvent{
					Rewards = rewardResponse.rewards,
				};
				Core.Utility.GameEvents.GameEventManager.Raise( rewardProvisionedEvent );
			}
		}
		
		/// <summary>
		/// Handled the same way as a GAME.UPDATE message, through the raw-response processing
		/// alone.
		/// </summary>
		public static void HandleMissionProgressMsg( string rawJson )
		{
			ProcessAsResponse(rawJson);
		}
		
		private static NetMsg.Response ProcessAsResponse( string rawJson )
		{
			var response = new NetMsg.Response();
			var json = SmallerJSON.Json.Deserialize( rawJson ) as Dictionary<string, object>;
			
			NetMsg.ProcessRawResponse( json, response );
			return response;
		}


        public static void HandleMailboxUpdateMsg( string rawJson )
		{
			var response = ProcessAsResponse( rawJson );
			var updateResponse = new Mailbox.UpdateResponse();
			response.DeserializeInto( updateResponse );

			// Only events whose type is "sent", in any letter case, lead to a mail fetch; all
			// other event types are skipped.
			for( int i = 0; i < updateResponse.Events.Length; i++ )
			{
                var message = updateResponse.Events[ i ];
                if ( string.Equals( message.EventType, "sent", StringComparison.OrdinalIgnoreCase ) )
                {
                    // The toast is shown only after MailboxMessages.Get succeeds, so the message
                    // is in the mailbox store by the time ShowMessageToast looks it up. Because
                    // message is declared inside the loop, each callback captures its own event.
                    MailboxMessages.Get( message.MailId, _ => {
                        ShowMessageToast( message );
                    } , null );
                }
			}
		}

        private static void ShowMessageToast(Mailbox.MessageEvent messageEvent)
        {
            // Looks up the message in the category that matches the event; if it is not found, no
            // toast is shown.
            var category = Account.Instance.mailbox.CategoryForStore(messageEvent.Category);
            var messageDetails = category.FindMessageById(messageEvent.MailId);
            if (messageDetails != null)
            {
                messageDetails.ShowToast();
            }
        }

        public static void HandleCommerceProvisionMessage()
        {
            CharacterMessages.RefreshPurchasable( null, null );
        }

		public static void ProcessError( MonoBehaviour owner, string error )
		{
			Debug.Log( "GameChat - Notification Error: " + error );
		}

		public static void UpdateMonthlyCardNotifications()
		{
			//Remove old notes!!!
			TalreRia.NotificationManager.RemoveScheduledLocalNotification( "STT.MONTHLYCARD.EXPIRE" );
			// Both scheduled notifications are removed first, so repeated calls replace the old
			// schedule instead of adding to it.
			TalreRia.NotificationManager.RemoveScheduledLocalNotification( "STT.MONTHLYCARD.AVAIL" );

			TalreRia.NotificationDef noteE = null;
			TalreRia.NotificationDef noteC = null;
			if( ConfigFromServer.Instance.platform.notificationDefs.ContainsKey( "monthlycard_expire_1" ) )
			{
				noteE = ConfigFromServer.Instance.platform.notificationDefs[ "monthlycard_expire_1" ];
			}
			if( ConfigFromServer.Instance.platform.notificationDefs.ContainsKey( "monthlycard_avail_1" ) )
			{
				noteC = ConfigFromServer.Instance.platform.notificationDefs[ "monthlycard_avail_1" ];
			}

			// The server is asked for card info only when at least one of the two definitions
			// exists and is enabled.
			if( ( ( noteE != null ) && noteE.enabled ) || ( ( noteC != null ) && noteC.enabled ) )
			{
				// These counters make only the first still-open entry in each list schedule a
				// notification; later entries are passed over.
				int numRenewals = 0;
				int numCollects = 0;

				NetMsg.Send( "notification/monthly_card_info", false,
					( NetMsg.Response response ) =>
					{
						System.DateTime now = System.DateTime.Now;
						// The server's open and close fields are milliseconds since the Unix epoch
						// in UTC, converted to local time before they are compared with now.
						System.DateTime unixRef = System.DateTime.SpecifyKind( new System.DateTime( 1970, 1, 1 ), System.DateTimeKind.Utc );

						var json = MiniJSON.Json.Deserialize( response.rawRequest.text ) as Dictionary<string, object>;

						//Alternate due timer!!!
						System.DateTime zeroOClock = System.DateTime.Today;
						// Today's date plus 12 hours, which is local noon; tmrwZeroOClock is noon
						// on the following day.
						zeroOClock = zeroOClock.AddHours( 12 );
						System.DateTime tmrwZeroOClock = zeroOClock.AddDays( 1 );

						if( ( noteE != null ) && noteE.enabled )
						{
							// The cast and index throw if the response has no "renewals" list.
							var renewalsList = (List<object>)json[ "renewals" ];
							for( int i = 0; i < renewalsList.Count; i++ )
							{
								if( numRenewals == 0 )
								{
									var renewalsEntry = (Dictionary<string, object>)renewalsList[ i ];

									long closeTime = (long)renewalsEntry[ "close" ];
									System.DateTime unixClose = unixRef.AddMilliseconds( closeTime );
									System.DateTime realClose = unixClose.ToLocalTime();
									// Windows that have already closed are skipped.
									if( System.DateTime.Compare( realClose, now ) > 0 )
									{
										long openTime = (long)renewalsEntry[ "open" ];
										System.DateTime unixOpen = unixRef.AddMilliseconds( openTime );
										System.DateTime realOpen = unixOpen.ToLocalTime();

										// If the window opens in the future, the delay is open
										// minus now. If it is already open, the target is the next
										// noon. For example, at 14:00 the delay is 22 hours, until
										// tomorrow's noon, and at 09:00 it is 3 hours.
										System.TimeSpan when = realOpen - now;
										if( System.DateTime.Compare( realOpen, now ) < 0 ) //We're already open!!!
										{
											if( System.DateTime.Compare( now, zeroOClock ) > 0 )
											{
												when = tmrwZeroOClock - now;
											}
											else
											{
												when = zeroOClock - now;
											}
										}

										noteE.TryNotify( when );

										++numRenewals;
									}
								}
							}
						}

						// The dailies list is handled exactly like renewals, but it schedules the
						// availability notification instead.
						if( ( noteC != null ) && noteC.enabled )
						{
							var dailiesList = (List<object>)json[ "dailies" ];
							for( int i = 0; i < dailiesList.Count; i++ )
							{
								if( numCollects == 0 )
								{
									var dailiesEntry = (Dictionary<string, object>)dailiesList[ i ];

									long closeTime = (long)dailiesEntry[ "close" ];
									System.DateTime unixClose = unixRef.AddMilliseconds( closeTime );
									System.DateTime realClose = unixClose.ToLocalTime();
									if( System.DateTime.Compare( realClose, now ) > 0 )
									{
										long openTime = (long)dailiesEntry[ "open" ];
										System.DateTime unixOpen = unixRef.AddMilliseconds( openTime );
										System.DateTime realOpen = unixOpen.ToLocalTime();

										System.TimeSpan when = realOpen - now;
										if( System.DateTime.Compare( realOpen, now ) < 0 ) //We're already open!!!
										{
											if( System.DateTime.Compare( now, zeroOClock ) > 0 )
											{
												when = tmrwZeroOClock - now;
											}
											else
											{
												when = zeroOClock - now;
											}
										}

										noteC.TryNotify( when );

										++numCollects;
									}
								}
							}
						}
					},
					( NetMsg.Response response ) =>
					{
						// On failure nothing is scheduled, and both old notifications have already
						// been removed.
						Debug.LogError( "ERROR - monthly_card_info" );
					} );
			}
		}

        /// <summary>
        /// The first parameter selects the action and the second is the numeric threat id. "a"
        /// refreshes that threat from the server, "r" removes it from the character locally, and
        /// any other value is ignored.
        /// </summary>
        public static void ProcessReceivedThreatNotification( PubnubMessage msg )
        {
            if (msg.messageParams[0] == "a")
            {
                int id = int.Parse(msg.messageParams[1]);

                ThreatMessages.Refresh(id, null, null);
            }
            else if (msg.messageParams[0] == "r")
            {
                int id = int.Parse(msg.messageParams[1]);

                Character.Instance.RemoveThreat(id);
            }
        }
	}
}
