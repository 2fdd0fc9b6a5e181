using System;
using System.Collections.Generic;
using Object = UnityEngine.Object;

/// <summary>
/// Static event bus. Listeners run by priority, Highest first, and one returning true stops the
/// dispatch. Adding or removing during a Send is deferred until the outermost Send ends.
/// </summary>
public static class SBJB2TEEventsManager
{
    private static Dictionary<GameEvent, List<Listener>> eventTable = new Dictionary<GameEvent, List<Listener>>();       //Added listeners
    /// <summary>
    /// Pending lists are flushed only when this depth returns to zero.
    /// </summary>
    private static int sendingMessage = 0;      //counter to check if we have an ongoing execution of any callback whilst adding or removing
    //pending objects either removed or added
    private static List<KeyValuePair<Callback, GameEvent>> listenersPendingToBeRemoved = new List<KeyValuePair<Callback, GameEvent>>();
    /// <summary>
    /// Keyed by the Listener instance, so the same callback can be queued more than once.
    /// </summary>
    private static Dictionary<Listener, GameEvent> listenersPendingToBeAdded = new Dictionary<Listener, GameEvent>();

    public delegate bool Callback(GameEvent gameEvent, params object[] param);

    /// <summary>
    /// Declaration order is dispatch order: Send walks Enum.GetValues, which returns members in
    /// ascending value order.
    /// </summary>
    public enum Priority { Highest,High,Medium,Low,Lowest}

    private class Listener//struct for holding callback and priorities
    {
        public Callback callback;
        public Priority priority;
        public bool oneShot;
    }

    public static void AddListener(GameEvent gameEvent, Callback handler, bool oneShot = false)
    {
        AddListener(gameEvent, handler, Priority.Medium, oneShot);
    }

    public static void AddListener(GameEvent gameEvent, Callback handler, Priority priority, bool oneShot = false)
    {
        Listener tempListener = new Listener();
        tempListener.callback = handler;
        tempListener.priority = priority;
        tempListener.oneShot = oneShot;

        // While a Send runs, the add is only queued. The listener sees no event until the
        // outermost Send returns.
        if (sendingMessage > 0)
        {
            listenersPendingToBeAdded[tempListener] = gameEvent;
            return;
        }

        AddListener(gameEvent, tempListener);
    }

    /// <summary>
    /// Differences with the public AddListener is that it provides a difference signature that accepts an object, for internal use only
    /// </summary>
    /// <param name="gameEvent"></param>
    /// <param name="listener"></param>
    private static void AddListener(GameEvent gameEvent, Listener listener)
    {
        if (!eventTable.TryGetValue(gameEvent, out var listOfHandlers))
        {
            eventTable.Add(gameEvent, new List<Listener>());
            listOfHandlers = eventTable[gameEvent];
        }

        // Duplicates are allowed: adding a callback twice makes it run twice per Send.
        listOfHandlers.Add(listener);
    }

    public static void RemoveListener(GameEvent gameEvent, Callback handler)
    {
        if (sendingMessage > 0)
        {
            // a listener added during this dispatch is only dropped from the pending ones
            foreach (var pendingListenerToAdd in listenersPendingToBeAdded)
            {
                if (pendingListenerToAdd.Key.callback == handler && pendingListenerToAdd.Value == gameEvent)
                {
                    // Returning right after Remove keeps the enumerator from advancing over the
                    // modified dictionary.
                    listenersPendingToBeAdded.Remove(pendingListenerToAdd.Key);
                    return;
                }
            }
            listenersPendingToBeRemoved.Add(new KeyValuePair<Callback, GameEvent>(handler, gameEvent));
            return;
        }

        //early out if we don't have a list of the events selected
        if (!eventTable.TryGetValue(gameEvent, out var listeners))
            return;

        // Only the first listener with this callback is removed. A callback added twice needs two
        // calls.
        Listener foundListener = null;
        foreach (var tmpListener in listeners)
        {
            if (tmpListener.callback != handler)
                continue;
            foundListener = tmpListener;
            break;
        }

        if (foundListener != null)
            listeners.Remove(foundListener);
    }

    public static bool Send(GameEvent gameEvent, params object[] param)
    {
        // False when nothing was ever registered for this event.
        if (!eventTable.TryGetValue(gameEvent, out var listOfHandlers))
            return false;

        //we keep a counter because a callback when being executed could trigger the send of another message recursively.
        //when this happens we want no new event to be added or removed as we are still executing callbacks, so we have to pospone the operation
        sendingMessage++;
        var eventConsumed = false;

        try
        {
            foreach (var priority in (Priority[])Enum.GetValues(typeof(Priority)))
            {
                // Each priority pass scans the whole list, so within one priority the order is
                // registration order.
                foreach (var listener in listOfHandlers)
                {
                    if (listener.priority != priority)
                        continue;

                    eventConsumed = listener.callback.Invoke(gameEvent, param);
                    // Inside Send this only queues the removal, so the list being iterated is not
                    // modified.
                    if (listener.oneShot)
                        RemoveListener(gameEvent, listener.callback);

                    // The return value is the last invoked callback's result. True also skips all
                    // lower priorities.
                    if (eventConsumed)
                        break;
                }
                if (eventConsumed)
                    break;
            }
        }
        finally
        {
            // Runs even if a callback throws, so the depth cannot stay raised and block listener
            // changes.
            sendingMessage--;
            ProcessPendingListeners();
        }

        return eventConsumed;
    }

    private static void ProcessPendingListeners()
    {
        // Nested Sends leave pending work to the outermost one.
        if (sendingMessage != 0)
            return;
        // Removals run before additions, so a callback removed and re-added in one dispatch ends
        // up registered once.
        if (listenersPendingToBeRemoved.Count > 0)
        {
            foreach (var pendingHandlerToRemove in listenersPendingToBeRemoved)
            {
                RemoveListener(pendingHandlerToRemove.Value, pendingHandlerToRemove.Key);
            }
            UnityEngine.Debug.Log($"<b>[SBJB2TEEventsManager]</b> Removed {listenersPendingToBeRemoved.Count} pending listeners");
            listenersPendingToBeRemoved.Clear();
        }
        if (listenersPendingToBeAdded.Count > 0)
        {
            foreach (var pendingHandlerToAdd in listenersPendingToBeAdded)
            {
                AddListener(pendingHandlerToAdd.Value, pendingHandlerToAdd.Key);
            }
            UnityEngine.Debug.Log($"<b>[SBJB2TEEventsManager]</b> Added {listenersPendingToBeAdded.Count} pending listeners");
            listenersPendingToBeAdded.Clear();
        }
    }
}
