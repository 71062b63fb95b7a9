/*
 * Holds one combined delegate per event type in a static table. Listeners are chained on and
 * unchained off, and an entry is dropped once it is empty. TriggerEvent calls each listener
 * registered under exactly typeof(T), one after another.
 */
using System;
using System.Collections.Generic;

namespace CommonComponent
{
    /// <summary>
    /// The app's event bus: listeners keyed by the event's type, called in order of registration.
    /// </summary>
    public static class EventBus
    {
        private static readonly Dictionary<Type, Delegate> eventTable = new Dictionary<Type, Delegate>();

        public static void StartListeningEvent<T>(Callback<T> handler)
        {
            Delegate current;
            eventTable.TryGetValue(typeof(T), out current);
            // With no entry, current stays null, and null plus handler is just handler.
            // Registering the same handler twice makes it run twice.
            eventTable[typeof(T)] = (Callback<T>)current + handler;
        }

        public static void StopListeningEvent<T>(Callback<T> handler)
        {
            Delegate current;
            if (!eventTable.TryGetValue(typeof(T), out current))
            {
                return;
            }
            // Subtracting removes the last matching registration; a handler that was never added
            // leaves the list unchanged.
            Callback<T> remaining = (Callback<T>)current - handler;
            if (remaining == null)
            {
                eventTable.Remove(typeof(T));
            }
            else
            {
                eventTable[typeof(T)] = remaining;
            }
        }

        public static void TriggerEvent<T>(T theEvent)
        {
            Delegate current;
            if (!eventTable.TryGetValue(typeof(T), out current))
            {
                return;
            }
            // The invocation list is a copy, so listeners added or removed during a trigger only
            // count from the next trigger.
            foreach (Callback<T> listener in current.GetInvocationList())
            {
                listener(theEvent);
            }
        }
    }
}
