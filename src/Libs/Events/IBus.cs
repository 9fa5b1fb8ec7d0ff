/*
 * Contract for an event bus keyed by event type: register, unregister, post and clear listeners
 * for each type.
 */
using System;

namespace jalriNor.Legion.Events
{
    public interface IBus
    {
        void Register<T>(Action<T> eventListener);
        void Unregister<T>(Action<T> eventListener);

        void Post<T>(T theEvent);

        void Clear<T>();
        void ClearAll();
    }
}
