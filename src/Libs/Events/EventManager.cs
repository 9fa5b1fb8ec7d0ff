/*
 * Exposes one process-wide bus. The private constructor allows only the lazily created instance
 * returned by Instance, and every IBus call is passed straight to an internal Bus, so all callers
 * share one listener table.
 */
using System;

using jalriNor.Legion.Events;

public class EventManager : IBus
{
    private static EventManager sEventManager;
    private IBus bus;
    private EventManager()
    {
        this.bus = new Bus();
    }

    public static EventManager Instance
    {
        get
        {
            if (EventManager.sEventManager == null)
            {
                EventManager.sEventManager = new EventManager();
            }
            return EventManager.sEventManager;
        }
    }

    public void Register<T>(Action<T> eventListener)
    {
        this.bus.Register<T>(eventListener);
    }
    public void Unregister<T>(Action<T> eventListener)
    {
        this.bus.Unregister<T>(eventListener);
    }

    public void Post<T>(T theEvent)
    {
        this.bus.Post<T>(theEvent);
    }
    public void Clear<T>()
    {
        this.bus.Clear<T>();
    }
    public void ClearAll()
    {
        this.bus.ClearAll();
    }
}
