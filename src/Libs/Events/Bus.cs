/*
 * Dispatches events by their static type. A Hashtable maps each type T to a list of Action<T>
 * listeners, and that list is created on the first Register, Unregister, Post or Clear for T. Post
 * reaches only the listeners registered for exactly T, so a listener for a base type does not
 * receive events posted as a derived type.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace jalriNor.Legion.Events
{
    public class Bus : IBus
    {
        private Hashtable eventsTable;
        public Bus()
        {
            eventsTable = new Hashtable();
        }
        public void Register<T>(Action<T> eventListener)
        {
            List<Action<T>> eventListeners = GetEventListeners<T>();
            this.Register<T>(eventListener, eventListeners);
        }
        public void Unregister<T>(Action<T> eventListener)
        {
            List<Action<T>> eventListeners = GetEventListeners<T>();
            this.Unregister<T>(eventListener, eventListeners);
        }
        private void Register<T>(Action<T> eventListener, List<Action<T>> eventListeners)
        {
            // The same delegate registered twice is stored once, so a single Unregister removes
            // it.
            if (!eventListeners.Contains(eventListener))
            {
                eventListeners.Add(eventListener);
            }
        }
        private void Unregister<T>(Action<T> eventListener, List<Action<T>> eventListeners)
        {
            if (eventListeners.Contains(eventListener))
            {
                eventListeners.Remove(eventListener);
            }
        }
        public void Post<T>(T theEvent)
        {
            List<Action<T>> eventListeners = GetEventListeners<T>();
            // Runs newest-first. Walking backwards lets a listener unregister itself during the
            // call without the loop skipping the next one, and listeners added during the post are
            // not called until the next one.
            for (int i = eventListeners.Count - 1; i >= 0; i--)
            {
                try
                {
                    Action<T> action = eventListeners[i];
                    action(theEvent);
                }
                catch (Exception e)
                {
                    // Each listener's exception is caught on its own, so the remaining listeners
                    // still run.
                    jalriNor.Devs.Logger.E(e);
                }
            }
        }
        private List<Action<T>> GetEventListeners<T>()
        {
            if (eventsTable[typeof(T)] == null)
            {
                var eventListeners = new List<Action<T>>();
                eventsTable[typeof(T)] = eventListeners;
                return eventListeners;
            }
            return (List<Action<T>>)eventsTable[typeof(T)];
        }
        public void Clear<T>()
        {
            List<Action<T>> eventListeners = GetEventListeners<T>();
            // Empties the list but keeps the table entry for T.
            eventListeners.Clear();
        }
        public void ClearAll()
        {
            eventsTable.Clear();
        }
    }
}
