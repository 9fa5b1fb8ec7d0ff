/*
 * Measures elapsed time and the change in managed heap size between Start and End. The result goes
 * into UnityDebugInfo's TimeProfiler table when an instance exists, and to the log otherwise.
 * Pause stops the clock without resetting it, so a later Start resumes adding time but takes a
 * fresh memory baseline. End clears the name and resets the clock for reuse.
 */
using System;
using System.Diagnostics;

public class Profiler
{
    private Stopwatch sw;
    private string name;
    private long beforeMem;

    public Profiler(string name)
    {
        sw = new Stopwatch();
        this.name = name;
    }

    public Profiler()
    {
        sw = new Stopwatch();
    }

    public void Start(string name)
    {
        // A null name keeps the one given earlier, through the constructor or a previous Start.
        if (name != null)
        {
            this.name = name;
        }
        // false asks GC.GetTotalMemory not to force a collection, so the difference also reflects
        // garbage that hasn't been collected yet.
        beforeMem = GC.GetTotalMemory(false);
        sw.Start();
    }

    public void Pause()
    {
        sw.Stop();
    }

    public void End()
    {
        var memUsed = GC.GetTotalMemory(false) - beforeMem;
        sw.Stop();
        if (UnityDebugInfo.Instance != null)
        {
            // The table shows megabytes, so 3,145,728 bytes appears as 3, while the log fallback
            // prints raw bytes.
            UnityDebugInfo.Instance.TimeProfiler[name] = sw.ElapsedMilliseconds + "ms" + " mem:" + (memUsed / 1024.0f / 1024.0f);
        }
        else
        {
            MyDebuger.Debuger.Log(name + ":" + sw.ElapsedMilliseconds + "ms" + " mem:" + memUsed);
        }
        name = null;
        sw.Reset();
    }

    /// <summary>
    /// Resets first, so any time accumulated through Start and Pause is discarded. The result is
    /// keyed by the delegate's method name.
    /// </summary>
    public T TimeIt<T>(Func<T> runable, string name)
    {
        sw.Reset();
        sw.Start();
        var ret = runable();
        sw.Stop();
        if (UnityDebugInfo.Instance != null)
        {
            UnityDebugInfo.Instance.TimeProfiler[runable.Method.GetBaseDefinition().Name] = sw.ElapsedMilliseconds + "ms";
        }
        else
        {
            MyDebuger.Debuger.Log(runable.Method.GetBaseDefinition().Name + ":" + sw.ElapsedMilliseconds + "ms");
        }
        return ret;
    }
}
