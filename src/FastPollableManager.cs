/*
 * Singleton that calls OnUpdate and OnLateUpdate on registered objects from its own Update and
 * LateUpdate, using two static linked lists. Callers create and keep the LinkedListNode they
 * register and pass that same node to Unregister, which removes it in constant time.
 */
using System.Collections.Generic;

public class FastPollableManager : SingletonMonoBehaviour<FastPollableManager, CreateOnRequest>
{
    public interface IPollableUpdate
    {
        void OnUpdate();
    }

    public interface IPollableLateUpdate
    {
        void OnLateUpdate();
    }

    static LinkedList<IPollableUpdate> updates = new LinkedList<IPollableUpdate>();
    static LinkedList<IPollableLateUpdate> lateUpdates = new LinkedList<IPollableLateUpdate>();

    void Update()
    {
        var node = updates.First;
        while (node != null)
        {
            var p = node.Value;
            // Next is read before the callback, so a listener can unregister its own node during
            // OnUpdate without breaking the walk.
            node = node.Next;
            p.OnUpdate();
        }
    }

    void LateUpdate()
    {
        var node = lateUpdates.First;
        while (node != null)
        {
            var p = node.Value;
            node = node.Next;
            p.OnLateUpdate();
        }
    }

    /// <summary>
    /// EnsureExists creates the singleton if needed so that its Update runs; new nodes go to the
    /// front, and a node already in a list makes AddFirst throw.
    /// </summary>
    public static void Register(LinkedListNode<IPollableUpdate> node)
    {
        EnsureExists();
        updates.AddFirst(node);
    }

    public static void Register(LinkedListNode<IPollableLateUpdate> node)
    {
        EnsureExists();
        lateUpdates.AddFirst(node);
    }

    public static void Unregister(LinkedListNode<IPollableUpdate> n)
    {
        updates.Remove(n);
    }

    public static void Unregister(LinkedListNode<IPollableLateUpdate> n)
    {
        lateUpdates.Remove(n);
    }
}
