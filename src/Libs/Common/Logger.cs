using UnityEngine;
using System;

namespace jalriNor.Devs
{
    public class Logger
    {
        private const bool ERROR = false;
        private const bool DEBUG = false;

        private static Action<object> logAction = Debug.Log;
        public static void E(object message)
        {
        }

        public static void D(object message)
        {
            try
            {
#if (DEBUG)
                logAction(message);
#endif
            }
            catch (Exception e)
            {
                logAction(message);
                logAction(e);
            }
        }



        public static void D(Func<string> func)
        {
            try
            {
#if (DEBUG)
                logAction(func());
#endif
            }
            catch (Exception e)
            {
                logAction(e);
            }
        }
    }
}
