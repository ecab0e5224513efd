using GooglePlayGames.BasicApi;

namespace GooglePlayGames.BasicApi.Events
{
    /// <summary>
    /// Provides an interface to allow the game to read, load, increment, and fetch event data.
    /// </summary>
    public interface IEventsClient
    {
        /// <summary>
        /// Fetches all events.
        /// </summary>
        /// <param name="source">The source from which to fetch the event.</param>
        /// <param name="callback">The callback to be notified when the events are fetched.</param>
        void FetchAllEvents(DataSource source, System.Action<ResponseStatus, System.Collections.Generic.List<IEvent>> callback);

        /// <summary>
        /// Fetches a specific event.
        /// </summary>
        /// <param name="eventId">The id of the event to fetch.</param>
        /// <param name="callback">The callback to be notified when the events are fetched.</param>
        /// <param name="source">The source from which to fetch the event.</param>
        void FetchEvent(DataSource source, string eventId, System.Action<ResponseStatus, IEvent> callback);

        /// <summary>
        /// Increments an event. Note that the event steps provider might use different logic to increment events.
        /// </summary>
        /// <param name="eventId">The ID of the event to increment.</param>
        /// <param name="stepsToIncrement">The number of steps to increment the event by.</param>
        void IncrementEvent(string eventId, uint stepsToIncrement);
    }
}
