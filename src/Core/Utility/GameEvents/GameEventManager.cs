/*
 * Static publish/subscribe hub keyed by event type. Listeners for a type are combined into one
 * multicast delegate held in a shared dictionary, and Raise invokes the delegate stored for the
 * type it is called with.
 */
namespace Core.Utility.GameEvents
{
    using System;
    using System.Collections.Generic;

    public class GameEventManager
    {
        public delegate void GameEventDelegate<in T>(T raisedEvent) where T : GameEvent;

        /// <summary>
        /// Holds one combined delegate per event type; a key is removed once its last listener is
        /// removed.
        /// </summary>
        private static readonly Dictionary<Type, Delegate> delegates = new Dictionary<Type, Delegate>();

        public static void AddListener<T>(GameEventDelegate<T> listener) where T : GameEvent
        {
            Delegate d;
            if (delegates.TryGetValue(typeof(T), out d))
            {
                delegates[typeof(T)] = Delegate.Combine(d, listener);
            }
            else
            {
                delegates[typeof(T)] = listener;
            }
        }

        public static void RemoveListener<T>(GameEventDelegate<T> listener) where T : GameEvent
        {
            Delegate d;
            if (delegates.TryGetValue(typeof(T), out d))
            {
                // Delegate.Remove returns null when no listener remains, and the key is then
                // dropped.
                Delegate currentDel = Delegate.Remove(d, listener);

                if (currentDel == null)
                {
                    delegates.Remove(typeof(T));
                }
                else
                {
                    delegates[typeof(T)] = currentDel;
                }
            }
        }

        public static void Raise<T>(T raisedEvent) where T : GameEvent
        {
            if (raisedEvent == null)
                throw new ArgumentNullException("raisedEvent is null");

            Delegate d;
            // Lookup uses typeof(T), the static type at the call site, so a derived event raised
            // through a base-typed variable reaches only base-type listeners.
            if (delegates.TryGetValue(typeof(T), out d))
            {
                var eventDelegate = d as GameEventDelegate<T>;
                if (eventDelegate != null)
                {
                    // Listeners run synchronously in the order they were added; an exception
                    // thrown by one skips the rest.
                    eventDelegate(raisedEvent);
                }
            }
        }
    }
}
