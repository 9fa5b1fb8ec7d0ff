// Stand-in for NGUI (third-party Unity UI asset): EventDelegate, the callback lists of buttons, bars and popup lists.
using System.Collections.Generic;

public class EventDelegate
{
    public delegate void Callback();

    Callback mCallback;

    public EventDelegate(Callback call)
    {
        mCallback = call;
    }

    public void Execute()
    {
        if (mCallback != null)
            mCallback();
    }

    // Null entries are skipped: a copy made by Instantiate holds null for each callback, which Unity does not serialize either.
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null)
            return;
        for (int i = 0; i < list.Count; ++i)
        {
            if (list[i] != null)
                list[i].Execute();
        }
    }

    // Adds the callback unless the list already holds it.
    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        foreach (EventDelegate del in list)
        {
            if (del != null && del.mCallback == callback)
                return del;
        }
        EventDelegate added = new EventDelegate(callback);
        list.Add(added);
        return added;
    }
}
