/*
 * Wraps any T in a remoting transparent proxy that logs each call by name before and after
 * forwarding it to a real instance. As with any RealProxy, T must be an interface or a
 * MarshalByRefObject type.
 */
using System;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

public class DebugProxy<T> : RealProxy
{
    private readonly T _instance;

    private DebugProxy(T instance)
        : base(typeof(T))
    {
        _instance = instance;
    }

    public static T Create(T instance)
    {
        return (T)new DebugProxy<T>(instance).GetTransparentProxy();
    }

    #region Overrides of RealProxy

    public override IMessage Invoke(IMessage msg)
    {
        // Arguments are passed through as given, and the same array is returned so out and ref
        // values reach the caller.
        var methodCall = (IMethodCallMessage)msg;
        var method = (MethodInfo)methodCall.MethodBase;

        try
        {
            Console.WriteLine("Before invoke: " + method.Name);
            var args = methodCall.Args;
            var result = method.Invoke(_instance, args);
            Console.WriteLine("After invoke: " + method.Name);
            return new ReturnMessage(result, args, args.Length, methodCall.LogicalCallContext, methodCall);

        }
        catch (Exception e)
        {
            Console.WriteLine("Exception: " + e);
            // Reflection wraps the target's exception in TargetInvocationException. Unwrapping it
            // lets the caller see the original exception.
            if (e is TargetInvocationException && e.InnerException != null)
            {
                return new ReturnMessage(e.InnerException, msg as IMethodCallMessage);
            }
            return new ReturnMessage(e, msg as IMethodCallMessage);
        }
    }

    #endregion
}
