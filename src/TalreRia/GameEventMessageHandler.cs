/*
 * Passes non-chat PubnubMessages that carry a pid to registered listeners, but only when the pid
 * matches the server realm's pid. Each listener is kept both in a multicast delegate and in a
 * list, so all of them can be unsubscribed together. GameDataUpdates applies the same pattern
 * statically to the item-issued listeners.
 */
using System;

namespace TalreRia
{
    public class GameEventMessageHandler : IMessageHandler<PubnubMessage>
    {
        public delegate void GameEventReceivedDelegate(UnityEngine.MonoBehaviour owner, PubnubMessage msg);

        private GameEventReceivedDelegate gameEventReceivedDelegate;

        /// <summary>
        /// Mirrors the multicast delegate so RemoveAllGameEventReceivedListeners knows what to
        /// subtract.
        /// </summary>
        System.Collections.Generic.List<GameEventReceivedDelegate> gameEventReceivedListeners = new System.Collections.Generic.List<GameEventReceivedDelegate>();

        public GameEventMessageHandler(GameEventReceivedDelegate d)
        {
            AddGameEventReceivedListener(d);
        }

        public void AddGameEventReceivedListener(GameEventReceivedDelegate listener)
        {
            this.gameEventReceivedListeners.Add(listener);
            // Adding the same listener twice makes it run twice per message.
            this.gameEventReceivedDelegate += listener;
        }

        public void RemoveGameEventReceivedListener(GameEventReceivedDelegate listener)
        {
            this.gameEventReceivedListeners.Remove(listener);
            this.gameEventReceivedDelegate -= listener;
        }

        void RemoveAllGameEventReceivedListeners()
        {
            for (int j = 0; j < this.gameEventReceivedListeners.Count; ++j)
            {
                this.gameEventReceivedDelegate -= this.gameEventReceivedListeners[j];
            }
            this.gameEventReceivedListeners.Clear();
        }

        public bool ChannelHistoryIsRequired()
        {
            return false;
        }

        public bool ShouldHandleMessage(PubnubMessage message)
        {
            // A message counts as a game event only if it has a pid and no chatType, which keeps
            // chat traffic out.
            return message.pid != null && message.chatType == null;
        }

        public void OnMessageReceived(UnityEngine.MonoBehaviour owner, PubnubMessage message)
        {
            //This may or may not be a custom thing!?!
            if (string.Equals(message.pid, ConfigFromServer.Instance.platform.realm.pid) && gameEventReceivedDelegate != null)
            {
                 gameEventReceivedDelegate(owner, message);
            }
        }
    }
    public class GameDataUpdates
    {
        public delegate void GameItemIssuedDelegate(string symbol);
        private static GameItemIssuedDelegate gameItemIssued;

        /// <summary>
        /// Static, so these listeners persist across instances until Reset.
        /// </summary>
        static System.Collections.Generic.List<GameItemIssuedDelegate> gameItemIssuedListeners = new System.Collections.Generic.List<GameItemIssuedDelegate>();

        public GameDataUpdates() { }

        public static void GameItemIssued(string symbol)
        {
            // Calling this with no listeners has no effect.
            if (gameItemIssued != null)
            {
                gameItemIssued(symbol);
            }
        }

        public static void AddGameItemIssuedListener(GameItemIssuedDelegate listener)
        {
            gameItemIssuedListeners.Add(listener);
            gameItemIssued += listener;
        }

        public static void RemoveGameItemIssuedListener(GameItemIssuedDelegate listener)
        {
            gameItemIssuedListeners.Remove(listener);
            gameItemIssued -= listener;
        }

        /// <summary>
        /// Subtracts every tracked listener from the delegate, then clears the list.
        /// </summary>
        static void RemoveAllGameItemIssuedListeners()
        {
            for (int j = 0; j < gameItemIssuedListeners.Count; ++j)
            {
                gameItemIssued -= gameItemIssuedListeners[j];
            }
            gameItemIssuedListeners.Clear();
        }

        public static void Reset()
        {
            RemoveAllGameItemIssuedListeners();
        }

    }   
}
