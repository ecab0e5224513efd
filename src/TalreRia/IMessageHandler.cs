/*
 * Generic message handler that declares whether it needs channel history, can filter a message,
 * and handles it with an owning MonoBehaviour.
 */
using UnityEngine;


namespace TalreRia
{
    public interface IMessageHandler<T>
    {
        bool ChannelHistoryIsRequired();
        bool ShouldHandleMessage(T message);
        void OnMessageReceived(MonoBehaviour owner, T message);
    }
}
